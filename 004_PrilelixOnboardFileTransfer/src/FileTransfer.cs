using System;
using System.IO;

namespace PrilelixOnboardFileTransfer
{
    /// <summary>
    /// Checks incoming file transfer requests and saves their content
    /// </summary>
    public static class FileTransfer
    {
        public const int RESPONSE_STATUS_SUCCESS = 0;
        public const int RESPONSE_STATUS_VALID = 1;
        public const int RESPONSE_STATUS_ERROR = 2;

        /// <summary>
        /// Returns a response with RESPONSE_STATUS_VALID if the request names a file and holds its content,
        /// else RESPONSE_STATUS_ERROR and the reason in Message
        /// </summary>
        /// <param name="Request"></param>
        /// <returns></returns>
        public static FileTransferResponse CheckFileTransferRequest(FileTransferRequest Request)
        {
            FileTransferResponse response = new FileTransferResponse();
            response.CreateAt = DateTime.Now;
            response.FileName = Request?.FileName;
            response.ResponseStatus = RESPONSE_STATUS_ERROR;

            if (Request == null)
            {
                response.Message = "No file transfer request.";
            }
            else if (string.IsNullOrWhiteSpace(Request.FileName))
            {
                response.Message = "No file name.";
            }
            else if (Request.Content == null)
            {
                response.Message = "No file content.";
            }
            else
            {
                response.Message = "File transfer request is valid.";
                response.ResponseStatus = RESPONSE_STATUS_VALID;
            }

            return response;
        }

        /// <summary>
        /// Writes the stream to the file at FilePath, replacing it if it exists
        /// </summary>
        /// <param name="FilePath"></param>
        /// <param name="Content"></param>
        public static void SaveFileStream(string FilePath, Stream Content)
        {
            using (Content)
            using (var fs = new FileStream(FilePath, FileMode.Create, FileAccess.Write))
            {
                Content.CopyTo(fs);
            }
        }
    }
}
