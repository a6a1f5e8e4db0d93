using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace RaldaVo.Sync.Directory
{
  /// <summary>Directory sync provider that knows how to access a local folder and its files and subfolders</summary>
  class LocalFolderProvider : IDirSyncProvider
  {
    /// <summary>Path of the folder represented by this provider</summary>
    public string BasePath { get; protected set; }


    /// <summary>Constructor</summary>
    public LocalFolderProvider(string basePath)
    {
      BasePath = basePath;
    }


    /// <summary>Paths for all folders within this one</summary>
    public IEnumerable<string> Folders
    {
      get
      {
        // Sorted by full path, which within one directory orders by name; the incremental sync
        // relies on this order to resume.
        return System.IO.Directory.EnumerateDirectories(BasePath).OrderBy(dir => dir)
                        .Select(dir => Path.GetFileName(dir));
      }
    }


    /// <summary>Properties of all files within this directory</summary>
    public IEnumerable<FileProperties> Files
    {
      get
      {
        Func<string, FileProperties> getFileProperties = (string fullPath) =>
        {
          FileInfo fi = new FileInfo(fullPath);

          return new FileProperties()
          {
            Name = Path.GetFileName(fullPath),
            Size = fi.Length,
            ModifiedTime = fi.LastWriteTimeUtc
          };
        };

        // Same ordering rule as Folders; files are read lazily, so a file removed between listing
        // and FileInfo gives a length error.
        return System.IO.Directory.EnumerateFiles(BasePath).OrderBy(fullPath => fullPath)
                        .Select(fullPath => getFileProperties(fullPath));
      }
    }


    /// <summary>Get dir sync provider for the specified folder</summary>
    public IDirSyncProvider GetFolder(string folderName)
    {
      // Stops folder names like ".." from leaving this source's folder.
      return new LocalFolderProvider(CombineWithinBase(BasePath, folderName));
    }


    /// <summary>Combine a name with the base path, requiring the result to lie inside the base path</summary>
    private static string CombineWithinBase(string basePath, string relativePath)
    {
      string fullBase = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
      string fullPath = Path.GetFullPath(Path.Combine(fullBase, relativePath));
      string prefix = fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()) ? fullBase : fullBase + Path.DirectorySeparatorChar;

      // Comparison ignores case, matching Windows path rules.
      if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
      {
        throw new ArgumentException("Invalid path!");
      }

      return Path.Combine(basePath ?? "", relativePath);
    }


    /// <summary>Read the specified chunk from the given file</summary>
    /// <returns>Null if position >= file length</returns>
    public byte[] ReadChunk(string fileName, long position, int maxBytes)
    {
      if (position < 0)
      {
        throw new ArgumentOutOfRangeException("position");
      }

      if (maxBytes <= 0)
      {
        throw new ArgumentOutOfRangeException("maxBytes");
      }

      byte[] result;

      // Throws if the file no longer exists rather than returning null.
      using (FileStream fs = new FileStream(CombineWithinBase(BasePath, fileName), System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      {
        if (position < fs.Length)
        {
          // Seek to  position, then read bytes up to max bytes
          long bytesLeft = fs.Length - position;
          // The cast is safe because bytesLeft is at most maxBytes here, which is an int.
          int bytesToRead = bytesLeft > maxBytes ? maxBytes : (int)bytesLeft;

          fs.Seek(position, SeekOrigin.Begin);
          result = new byte[bytesToRead];

          if (bytesToRead > 0)
          {
            // A single Read may return fewer bytes than requested; the return value is not
            // checked.
            fs.Read(result, 0, bytesToRead);
          }
        }
        else
        {
          // Null tells the caller the file is finished; an empty file at position 0 also yields
          // null.
          result = null;
        }
      }

      return result;
    }
  }
}
