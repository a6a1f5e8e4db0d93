using System;
using System.IO;
using RaldaVo.Sync.Directory;

namespace Examples
{
    /// <summary>
    /// A sync host's part: sync one local folder into another, in resumable chunks.
    /// Usage: RaldaVoSyncDirectory &lt;source folder&gt; &lt;target folder&gt; [chunk bytes].
    /// The server keeps its source list in an Access table through OleDb, which only Windows has;
    /// here the host hands the one local folder in as that list.
    /// </summary>
    public static class RaldaVoSyncDirectory
    {
        private class FolderServer : Server
        {
            private readonly string m_strFolder;
            public FolderServer(string folder) : base(null) { m_strFolder = folder; }
            public override DirSource[] GetSyncDirSources()
            {
                return new[] { DirSource.Parse("source", "(" + DirSource.GetSourceTypeString(DirSource.TYPE.LOCAL_FOLDER) + ") " + m_strFolder) };
            }
        }

        public static int Run(string[] args)
        {
            var server = new FolderServer(Path.GetFullPath(args[0]));
            var client = new Client(args[1]);
            int chunk = args.Length > 2 ? int.Parse(args[2]) : 64 * 1024;
            DateTime since = client.GetLastSyncTime();
            Console.WriteLine("Last sync " + since.ToString("u") + ", " + server.GetSyncDirFileBytes(since, "source") + " bytes changed since");

            // The server names the file and position of each chunk; the client's save moves the position on.
            string file = "";
            long position = 0;
            byte[] data;
            while ((data = server.IncrementalGetSyncDirFiles("source", since, chunk, ref file, ref position)) != null)
            {
                client.SaveChunk(file, ref position, data);
                Console.WriteLine("  " + file + " @" + (position - data.Length) + " +" + data.Length);
            }
            client.UpdateLastSyncTime();
            Console.WriteLine("Done; last sync " + client.GetLastSyncTime().ToString("u"));
            return 0;
        }
    }
}
