using System.Runtime.Serialization;

namespace PrilelixOnboardFileTransfer
{
    /// <summary>
    /// A file sent by Push, or returned by Pull (Content is null and Message tells why when it failed)
    /// </summary>
    [DataContract]
    public class FileTransferRequest
    {
        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public byte[] Content { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
