using System;
using System.Runtime.Serialization;

namespace PrilelixOnboardFileTransfer
{
    /// <summary>
    /// A file in the remote side's working directory, as GetFileList returns it
    /// </summary>
    [DataContract]
    public class RemoteFileInfo
    {
        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public DateTime LastWriteTime { get; set; }
    }
}
