using System.Linq;
using System.Collections.Generic;

namespace RaldaVo.Sync.Directory
{
  /// <summary>Interface that files, directories, MS Graph remote OneDrive folders, etc, must implement in order to be used by the directory synchronizer</summary>
  interface IDirSyncProvider
  {
    /// <summary>Enumerator listing folders present in this one</summary>
    /// <remarks>Should be ordered alphabetically by Name</remarks>
    IEnumerable<string> Folders { get; }


    /// <summary>Enumerator listing files present in this one</summary>
    /// <remarks>Should be ordered alphabetically by Name</remarks>
    IEnumerable<FileProperties> Files { get; }


    /// <summary>Get directory sync provider for the folder specified by name in this folder</summary>
    IDirSyncProvider GetFolder(string folderName);


    /// <summary>Read a chunk of up to maxBytes from the file specified by fileName starting at position position</summary>
    /// <returns>Null if fileName doesn't exist in this directory, or position is greater than the file length</returns>
    byte[] ReadChunk(string fileName, long position, int maxBytes);
  }
}
