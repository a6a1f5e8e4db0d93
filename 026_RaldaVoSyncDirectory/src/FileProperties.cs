using System;
using System.IO;

namespace RaldaVo.Sync.Directory
{
  /// <summary>Properties of a single file</summary>
  struct FileProperties
  {
    /// <summary>Basename (not including directory) of the file</summary>
    public string Name;
    
    /// <summary>Number of bytes in the file</summary>
    public long Size;
    
    /// <summary>Time last modified (always UTC)</summary>
    public DateTime ModifiedTime;
  }
}
