using System;
using System.Runtime.Serialization;

namespace PrilelixOnboardFileTransfer
{
    /// <summary>
    /// Result of a Push; ResponseStatus is one of the FileTransfer.RESPONSE_STATUS_ values
    /// </summary>
    [DataContract]
    public class FileTransferResponse
    {
        [DataMember]
        public DateTime CreateAt { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public int ResponseStatus { get; set; }
    }
}
