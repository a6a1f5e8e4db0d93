/*
 * Gives the local and remote file lists one row type, built either from a local FileInfo or from a
 * RemoteFileInfo; neither constructor sets IsSelected or IsDuplicate, so both start false.
 */
using System;
using System.IO;

namespace PrilelixOnboardFileTransfer
{
    /// <summary>
    /// A row of the local or remote file list
    /// </summary>
    public class OnboardFileInfo
    {
        public OnboardFileInfo(FileInfo file)
        {
            Name = file.Name;
            FullName = file.FullName;
            LastWriteTime = file.LastWriteTime;
        }

        public OnboardFileInfo(RemoteFileInfo file)
        {
            Name = file.FileName;
            // A RemoteFileInfo carries only a name, so a remote row's FullName is that bare name,
            // not a path.
            FullName = file.FileName;
            LastWriteTime = file.LastWriteTime;
        }

        public string Name { get; set; }
        public string FullName { get; set; }
        public DateTime LastWriteTime { get; set; }
        public bool IsSelected { get; set; }
        public bool IsDuplicate { get; set; }
    }
}
