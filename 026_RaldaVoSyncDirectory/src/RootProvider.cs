using System;
using System.Linq;
using System.Collections.Generic;

namespace RaldaVo.Sync.Directory
{
  /// <summary>Represents the "root" provider, which yields access to all sync directory sources</summary>
  class RootProvider : IDirSyncProvider
  {
    /// <summary>List of directory sync sources</summary>
    protected IEnumerable<DirSource> m_Sources;

    /// <summary>
    /// Shared empty array; the root never holds files itself.
    /// </summary>
    protected static FileProperties[] m_EmptyFileList = new FileProperties[0];


    /// <summary>Constructor</summary>
    public RootProvider(IEnumerable<DirSource> sources)
    {
      m_Sources = sources;
    }


    /// <summary>List of sources for synchronization</summary>
    public IEnumerable<string> Folders
    {
      get
      {
        // Sources are top-level folders in the order given, not sorted here.
        return m_Sources.Select(s => s.Name);
      }
    }

   

    /// <summary>Root has no files, so returns empty list</summary>
    public IEnumerable<FileProperties> Files
    {
      get { return m_EmptyFileList; }
    }


    /// <summary>Get dir sync provider for the specified folder</summary>
    public IDirSyncProvider GetFolder(string folderName)
    {
      // Single throws if no source or more than one source has this name.
      DirSource dirSource = m_Sources.Where(s => s.Name.Equals(folderName)).Single();
      IDirSyncProvider result;

      if (dirSource.SourceType == DirSource.TYPE.LOCAL_FOLDER)
      {
        result = new LocalFolderProvider(dirSource.Location);
      }
      else
      {
        // Reachable only if TYPE gains members without a branch here.
        throw new Exception(string.Format("Unrecognized source type ({0})!", (int)dirSource.SourceType));
      }

      return result;
    }


    /// <summary>The root isn't a file so this method is unsupported!</summary>
    public byte[] ReadChunk(string fileName, long position, int maxBytes)
    {
      throw new NotSupportedException();
    }
  }
}
