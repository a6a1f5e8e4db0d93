using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using System.Data.OleDb;      // used for connecting to and reading/writing to Access databases

namespace RaldaVo.Sync.Directory
{
  /// <summary>Methods to synchronize to the server (as from RaldaVo server manager program)</summary>
  public class Server
  {
    /// <summary>Name of PRILELIX_Config config variable that holds dir sync sources</summary>
    public const string PRILELIX_CFG_DIR_SYNC_SOURCES = "DirSyncSources";

    /// <summary>Path separators</summary>
    protected static char[] m_PathSeparators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

    /// <summary>Path separator as string: path separator used by the OS for this service</summary>
    protected static string m_PathSeparatorStr = new string(Path.DirectorySeparatorChar, 1);


    /// <summary>Connection string for the RaldaVo main database, which contains config, based roots, etc</summary>
    public string DbConnectionString { get; protected set; }


    /// <summary>Constructor</summary>
    /// <param name="connectionString">Connection string for the RaldaVo main database, which contains config, based roots, etc</param>
    public Server(string connectionString)
    {
      DbConnectionString = connectionString;
    }


    /// <summary>Get list of sync directory sources</summary>
    public virtual DirSource[] GetSyncDirSources()
    {
      string sources;

      using (OleDbConnection conn = new OleDbConnection(DbConnectionString))
      {
        conn.Open();

        using (OleDbCommand cmd = conn.CreateCommand())
        {
          cmd.CommandType = System.Data.CommandType.Text;
          cmd.CommandText = "SELECT ConfigValue FROM PrilelixConfig WHERE Name = ?";
          cmd.Parameters.Add(new OleDbParameter("NameText", PRILELIX_CFG_DIR_SYNC_SOURCES));

          // A missing row and a null value both become "", giving an empty source list.
          sources = cmd.ExecuteScalar() as string ?? "";
        }
      }

      // Each entry is "name;(type) location"; the name must be non-empty and may not contain ';'.
      Func<string, DirSource> parseSingleSource = (string s) =>
      {
        // Split into name and (rest)
        int semicolon = s.IndexOf(';');

        if (semicolon <= 0)
        {
          throw new Exception("Invalid directory sync sources string!");
        }

        return DirSource.Parse(s.Substring(0, semicolon), s.Substring(semicolon + 1));
      };

      if (sources.Any())
      {
        // Entries are '|' separated, so neither names nor locations may contain '|'.
        return sources.Split('|').Select(s => parseSingleSource(s)).ToArray();
      }
      else
      {
        return new DirSource[0];
      }
    }


    /// <summary>Update list of sync directory sources</summary>
    public void SetSyncDirSources(DirSource[] sources)
    {
      // Sorted by name so the root folder order follows alphabetical order, which the incremental
      // sync relies on.
      string value = string.Join("|", from s in sources orderby s.Name select string.Format("{0};{1}", s.Name, s.MakeDescription()));

      using (OleDbConnection conn = new OleDbConnection(DbConnectionString))
      {
        conn.Open();
        object configVariable;

        using (OleDbCommand cmd = conn.CreateCommand())
        {
          cmd.CommandType = System.Data.CommandType.Text;
          cmd.CommandText = "SELECT ConfigValue FROM PrilelixConfig WHERE Name = ?";
          cmd.Parameters.Add(new OleDbParameter("NameText", PRILELIX_CFG_DIR_SYNC_SOURCES));

          configVariable = cmd.ExecuteScalar();
        }

        using (OleDbCommand cmd = conn.CreateCommand())
        {
          cmd.CommandType = System.Data.CommandType.Text;

          // Insert or update decided by a prior read; two concurrent writers could both insert.
          if (configVariable == null)
          {
            cmd.CommandText = "INSERT INTO PrilelixConfig(ConfigValue, Name) VALUES  (?, ?)";
          }
          else
          {
            cmd.CommandText = "UPDATE PrilelixConfig SET ConfigValue = ? WHERE Name = ?";
          }

          // OleDb binds by position, so values are added in the order of the '?' marks.
          cmd.Parameters.Add(new OleDbParameter("ValueText", value));
          cmd.Parameters.Add(new OleDbParameter("NameText", PRILELIX_CFG_DIR_SYNC_SOURCES));

          cmd.ExecuteNonQuery();
        }
      }
    }


    /// <summary>Get the total amount of file bytes in the syncDir which have last write times since the given date</summary>
    /// <param name="lastSuccessfulSyncTime">Time of last successful sync.  Only files with write times >= this time will be counted.</param>
    /// <returns>Total file bytes in syncDir with write times >= lastSuccessfulSyncTime</returns>
    public ulong GetSyncDirFileBytes(DateTime lastSuccessfulSyncTime, string rootPath)
    {
      ulong result = 0;
      Stack<IDirSyncProvider> otherDirectoriesToCheck = new Stack<IDirSyncProvider>();
      var provider = GetRootProvider(rootPath);

      // Widens the window by one minute so files written near the end of the last sync are counted
      // again.
      AdjustSyncTime(ref lastSuccessfulSyncTime);

      for (; ; )
      {
        // Strictly later than the adjusted time; the stack makes traversal depth-first.
        foreach (FileProperties fi in provider.Files.Where(f => f.ModifiedTime.ToUniversalTime() > lastSuccessfulSyncTime))  // only count new files...
        {
          result += (ulong)fi.Size;
        }

        foreach (string folder in provider.Folders)
        {
          otherDirectoriesToCheck.Push(provider.GetFolder(folder));
        }

        if (!otherDirectoriesToCheck.Any())
        {
          break;
        }

        provider = otherDirectoriesToCheck.Pop();
      }

      return result;
    }


    /// <summary>
    /// Get contents of listed files from sync directory.  Includes files with
    /// last write time since provided date.  Implements incremental state machine:
    /// With each call, a single chunk of 0 or more bytes is returned, and fileInProgress
    /// and filePosition are updated with the newly-returned location in the file system.
    /// </summary>
    /// <param name="lastSuccessfulSyncTime">Date of last successful sync; includes files with write times since this date only</param>
    /// <param name="maxChunkSize">Maximum number of bytes to return with each call to this function</param>
    /// <param name="fileInProgress">File currently syncing in chunks.  Initially, should be an empty string.  With each call, current file will be updated.</param>
    /// <param name="filePosition">Position in current file in progress.  Initially, should be a reference to 0.  With each call, this will be updated to value currently processing.</param>
    /// <returns>Byte chunk of up to maxChunkSize bytes.  When null is returned, fileInProgress and filePosition will immediately become next file to send (or an empty string with a file position of 0 when sync is complete).</returns>
    public byte[] IncrementalGetSyncDirFiles(string rootPath, DateTime lastSuccessfulSyncTime, int maxChunkSize, ref string fileInProgress, ref long filePosition)
    {
      // Stays null only when traversal finishes with no further file to send.
      byte[] result = null;

      IDirSyncProvider provider = GetRootProvider(rootPath);

      Stack<ProviderNode> providerStack = new Stack<ProviderNode>();
      AdjustSyncTime(ref lastSuccessfulSyncTime);
      // Resume state is the relative path "folder\sub\file"; an empty string starts from the first
      // file.
      string currentFileName = fileInProgress;

      // Step 1: Convert current file to stack
      for (; ; )
      {
        string baseName, remainder;
        // Rebuilds one stack node per path segment, each recording which child folder is being
        // walked.
        SplitPath(currentFileName, out baseName, out remainder);

        if (remainder == null)
        {
          // The last segment is the file name; this node handles its files before folders.
          providerStack.Push(new ProviderNode() { Provider = provider, CurrentFolder = "" });
          currentFileName = baseName;
          break;
        }

        providerStack.Push(new ProviderNode() { Provider = provider, CurrentFolder = baseName });
        provider = provider.GetFolder(baseName);
        currentFileName = remainder;
      }


      // Step 2: Now start with entry on stack, process certain number of bytes, pop items, process, etc
      while (providerStack.Any())
      {
        provider = providerStack.Peek().Provider;

        if (providerStack.Peek().CurrentFolder.Length == 0)  // not yet in a subfolder, so handle the files here first
        {
          // Handle file (either start, restart, advance, or from last file)
          if (currentFileName.Length > 0)
          {
            // Continues the current file; null means it was fully sent, so move to the next one.
            result = provider.ReadChunk(currentFileName, filePosition, maxChunkSize);

            if (result != null)
            {
              break;
            }
          }

          // A new file always starts at zero.
          filePosition = 0;
          // Next file after the current name by ordinal-like comparison, relying on providers
          // listing files in sorted order.
          FileProperties fileProperties = provider.Files
                                                  .Where(f => string.Compare(f.Name, currentFileName) > 0)  // only files which are greater than the current file (alphabetical sort)
                                                  .Where(f => f.ModifiedTime.ToUniversalTime() > lastSuccessfulSyncTime)
                                                  .FirstOrDefault();  // ...and modified since the last sync

          // FileProperties is a struct, so no match is a default value with a null Name.
          if (fileProperties.Name != null)
          {
            currentFileName = fileProperties.Name;
            // A new empty file returns an empty array rather than null, so the caller still
            // creates it.
            result = provider.ReadChunk(currentFileName, filePosition, maxChunkSize) ?? new byte[0];
            break;
          }
        }

        // Step 3: Advance to the next folder, or pop to the last one
        currentFileName = "";
        // Files in this folder are done; the next subfolder is found by name after the last
        // visited.
        string nextFolder = provider.Folders
                                .Where(name => string.Compare(name, providerStack.Peek().CurrentFolder) > 0)  // only folders greater than the last one (alphabetical)
                                .FirstOrDefault();

        if (nextFolder != null)
        {
          providerStack.Peek().CurrentFolder = nextFolder;
          providerStack.Push(new ProviderNode() { Provider = provider.GetFolder(nextFolder), CurrentFolder = "" });
        }
        else
        {
          // Folder exhausted; the parent node resumes after the folder it had recorded.
          providerStack.Pop();
        }
      }

      // Joins each node's folder, and the file name for the deepest node, back into the resume
      // path; empty when the stack is empty.
      fileInProgress = string.Join(m_PathSeparatorStr, providerStack.Reverse().Select(p => p.CurrentFolder.Length > 0 ? p.CurrentFolder : currentFileName));
      Trace.WriteLine(string.Format("IncrementalGetSyncDirFiles returning {0} bytes for file \"{1}\"", result == null ? 0 : result.Length, fileInProgress));
      return result;
    }


    /// <summary>Provider node for stack traversal</summary>
    private class ProviderNode
    {
      /// <summary>Provider at this node</summary>
      public IDirSyncProvider Provider { get; set; }

      /// <summary>Current folder within the provider; if "" or null then we're working on a file in this provider, next step is to dot to the next folder</summary>
      public string CurrentFolder { get; set; }
    }


    /// <summary>Get root provider, given possible specific root path</summary>
    private IDirSyncProvider GetRootProvider(string rootPath)
    {
      // Sources are reread from the database on every call.
      IDirSyncProvider provider = new RootProvider(GetSyncDirSources());

      while (rootPath != null)
      {
        string baseName, remainder;
        SplitPath(rootPath, out baseName, out remainder);

        // A leading or trailing separator yields an empty segment, which ends the walk.
        if (baseName.Length == 0)
        {
          break;
        }

        provider = provider.GetFolder(baseName);
        rootPath = remainder;
      }

      return provider;
    }


    /// <summary>Split off the first portion of a relative path and set basename and remainder accordingly</summary>
    /// <remarks>If there was no different between the (possible rooted) path and the base name, remainder == null</remarks>
    protected static void SplitPath(string path, out string baseName, out string remainder)
    {
      // Only one leading separator is removed; "\\a" leaves an empty base name.
      if (path.Length > 0 && m_PathSeparators.Contains(path[0]))
      {
        path = path.Substring(1);
      }

      int nextSlash = path.IndexOfAny(m_PathSeparators);
      if (nextSlash < 0)
      {
        baseName = path;
        remainder = null;
      }
      else
      {
        baseName = path.Substring(0, nextSlash);
        remainder = path.Substring(nextSlash + 1);
      }
    }


    /// <summary>Check lastSuccessfulSyncTime for validity, and adjust it slightly if we're more than a minute away from the minimum time possible</summary>
    /// <remarks>We subtract a small amount from the last successful sync time to ensure that the operating system file time
    /// plus the code timer both match with no lost files.  By subtracting a small amount, this can't happen.  Subtracting 0
    /// can't guarantee this so we just use a slightly early time.  We can't subtract in cases where this goes below DateTime.MinValue, thus the reason for this function.</remarks>
    private void AdjustSyncTime(ref DateTime lastSuccessfulSyncTime)
    {
      var almostOneMinute = new TimeSpan(0, 1, 0);

      // Skips the shift near DateTime.MinValue, where subtracting would throw.
      if (lastSuccessfulSyncTime > DateTime.MinValue + almostOneMinute)
      {
        lastSuccessfulSyncTime -= almostOneMinute;
      }
    }
  }
}
