using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Data.OleDb;      // used for connecting to and reading/writing to Access databases

namespace RaldaVo.Sync.Directory
{
  /// <summary>
  /// Methods to synchronize with client data (Directory client)
  /// </summary>
  public class Client
  {
    /// <summary>Name of the file which is stored in the base folder.  Contains a timestamp of the last successful sync.</summary>
    public const string LAST_SYNC_TIME_FILE_NAME = "LastSyncTime.txt";


    /// <summary>Path where this client's sync data is stored</summary>
    public string BasePath { get; protected set; }


    /// <summary>Constructor</summary>
    public Client(string basePath)
    {
      BasePath = basePath;
    }

    /// <summary>Get the time when sync with this base path was last completed successfully</summary>
    public DateTime GetLastSyncTime()
    {
      // Fallback when the file is missing, empty or unreadable, so the first sync counts every
      // file written since then.
      DateTime defaultTime = new DateTime(2000, 1, 1);

      try
      {
        string lastSyncTimeFileName = Path.Combine(BasePath, LAST_SYNC_TIME_FILE_NAME);
        if (File.Exists(lastSyncTimeFileName))
        {
          string[] fileLines = File.ReadAllLines(lastSyncTimeFileName, Encoding.UTF8);
          if (fileLines != null && fileLines.Any())
          {
            // The text was written from DateTime.UtcNow, so it is re-tagged as UTC rather than
            // converted; the parse uses the current culture.
            return new DateTime(DateTime.Parse(fileLines[0]).Ticks, DateTimeKind.Utc);
          }
        }
      }
      catch (Exception)
      {
      }

      return defaultTime;
    }


    /// <summary>Update the time when the last full sync was completed successfully</summary>
    public void UpdateLastSyncTime()
    {
      // Written with the current culture's default format, which GetLastSyncTime parses back; only
      // the first line is ever read.
      File.WriteAllText(Path.Combine(BasePath, LAST_SYNC_TIME_FILE_NAME), DateTime.UtcNow.ToString() + "\r\n", Encoding.UTF8);
    }


    /// <summary>Save a chunk of a file sent up by the client</summary>
    public void SaveChunk(string fileInProgress, ref long filePosition, byte[] data)
    {
      // Rejects null and empty names before they reach path combining.
      if (fileInProgress == null || !fileInProgress.Any())
      {
        throw new ArgumentException("Invalid file path!");
      }

      if (filePosition < 0)
      {
        throw new ArgumentOutOfRangeException("filePosition");
      }

      if (data == null)
      {
        throw new ArgumentNullException("data");
      }

      // Throws for names such as "..\x" that would resolve outside BasePath.
      string filePath = CombineWithinBase(BasePath, fileInProgress);
      System.IO.Directory.CreateDirectory(Path.GetDirectoryName(filePath));

      using (FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate))
      {
        // A chunk may overwrite or extend the file but never leave a gap: position 10 on a 6-byte
        // file is rejected.
        if (filePosition > fs.Length)
        {
          throw new ArgumentOutOfRangeException("filePosition");
        }

        fs.Seek(filePosition, SeekOrigin.Begin);
        fs.Write(data, 0, data.Length);

        // Truncates leftovers from an older, longer copy, so a resumed write ends the file exactly
        // where this chunk ends.
        if (fs.Length > fs.Position)
        {
          fs.SetLength(fs.Position);
        }
      }

      // Advanced only after a successful write, so the caller can resend the same chunk on
      // failure.
      filePosition += data.Length;
    }


    /// <summary>Combine a relative path with the base path, requiring the result to lie inside the base path</summary>
    private static string CombineWithinBase(string basePath, string relativePath)
    {
      // Both sides are made absolute so "." and ".." segments are resolved before the prefix test.
      string fullBase = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
      string fullPath = Path.GetFullPath(Path.Combine(fullBase, relativePath));
      // The trailing separator stops "C:\base2" from passing as inside "C:\base".
      string prefix = fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()) ? fullBase : fullBase + Path.DirectorySeparatorChar;

      if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
      {
        throw new ArgumentException("Invalid file path!");
      }

      // Returns the unnormalised combination, which stays relative when BasePath is relative.
      return Path.Combine(basePath ?? "", relativePath);
    }
  }
}
