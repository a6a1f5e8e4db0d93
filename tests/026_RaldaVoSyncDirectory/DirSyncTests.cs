/*
 * Tests chunked folder sync. A Server subclass offers one local folder as the source "docs", and a
 * Client writes into a target folder. The Sync helper asks the server for the next chunk of up to
 * 1000 bytes at a (file, position) cursor and hands it to the client; a null chunk ends the run.
 * Only the cursor is carried between runs, so a sync can stop and resume with new server and
 * client objects. Each test gets a fresh temp root with three files, which Dispose deletes.
 */
using System;
using System.IO;
using RaldaVo.Sync.Directory;
using Xunit;

namespace Tests
{
    /// <summary>One local folder synced into another in chunks, as a sync host drives Server and Client.</summary>
    [Collection("Libraries")]
    public class DirSyncTests : IDisposable
    {
        /// <summary>The host hands the server its one local folder (its Access table needs Windows' OleDb).</summary>
        private class FolderServer : Server
        {
            private readonly string m_strFolder;
            public FolderServer(string folder) : base(null) { m_strFolder = folder; }
            /// <summary>
            /// Returns a single source named docs, built from the "(local folder) " prefix followed
            /// by the folder path.
            /// </summary>
            public override DirSource[] GetSyncDirSources() =>
                new[] { DirSource.Parse("docs", "(local folder) " + m_strFolder) };
        }

        private readonly string m_strRoot = Path.Combine(Path.GetTempPath(), "dirsync-" + Guid.NewGuid().ToString("N"));
        private string Source => Path.Combine(m_strRoot, "src");
        private string Target => Path.Combine(m_strRoot, "dst");

        public DirSyncTests()
        {
            Directory.CreateDirectory(Path.Combine(Source, "b", "c"));
            Directory.CreateDirectory(Target);
            // a.bin is 2500 bytes from a seeded Random, so it takes three 1000-byte chunks (1000,
            // 1000, 500). Adding note.txt (8 bytes) and empty.txt (0 bytes) gives the 2508 bytes
            // and 5 chunks asserted below.
            var big = new byte[2500];
            new Random(7).NextBytes(big);
            File.WriteAllBytes(Path.Combine(Source, "a.bin"), big);
            File.WriteAllText(Path.Combine(Source, "b", "note.txt"), "tap 5 ok");
            File.WriteAllText(Path.Combine(Source, "b", "c", "empty.txt"), "");
        }

        public void Dispose() => Directory.Delete(m_strRoot, true);

        /// <summary>Runs up to maxChunks chunks from (file, position); returns how many were sent.</summary>
        private int Sync(ref string file, ref long position, int maxChunks)
        {
            var server = new FolderServer(Source);
            var client = new Client(Target);
            // The client's last sync time is 2000-01-01 until UpdateLastSyncTime runs, so every
            // source file counts as changed since then.
            DateTime since = client.GetLastSyncTime();
            int n = 0;
            byte[] data;
            // file and position are passed by ref to both calls, so the two calls together move
            // the cursor. After the last file the server returns null and file is left empty.
            while (n < maxChunks && (data = server.IncrementalGetSyncDirFiles("docs", since, 1000, ref file, ref position)) != null)
            {
                client.SaveChunk(file, ref position, data);
                n++;
            }
            return n;
        }

        private void AssertSame(string name) =>
            Assert.Equal(File.ReadAllBytes(Path.Combine(Source, name)), File.ReadAllBytes(Path.Combine(Target, name)));

        [Fact]
        public void SyncsAFolderInChunks()
        {
            var client = new Client(Target);
            Assert.Equal(new DateTime(2000, 1, 1), client.GetLastSyncTime());
            Assert.Equal(2508UL, new FolderServer(Source).GetSyncDirFileBytes(client.GetLastSyncTime(), "docs"));

            string file = "";
            long position = 0;
            Assert.Equal(5, Sync(ref file, ref position, int.MaxValue));   // 3 chunks of a.bin, note.txt, empty.txt
            Assert.Equal("", file);
            AssertSame("a.bin");
            AssertSame(Path.Combine("b", "note.txt"));
            AssertSame(Path.Combine("b", "c", "empty.txt"));

            // UpdateLastSyncTime stamps roughly the current UTC time, which the assert checks to
            // within a minute.
            client.UpdateLastSyncTime();
            Assert.True(DateTime.UtcNow - client.GetLastSyncTime() < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void AnInterruptedSyncResumesWhereItStopped()
        {
            string file = "";
            long position = 0;
            // Two chunks stop inside a.bin at position 2000. The resumed run sends a.bin's last
            // 500 bytes and the two other files, which is 3 chunks.
            Assert.Equal(2, Sync(ref file, ref position, 2));
            Assert.Equal("a.bin", file);
            Assert.Equal(2000, position);

            // a new server and client, with only the file and position kept
            Assert.Equal(3, Sync(ref file, ref position, int.MaxValue));
            AssertSame("a.bin");
            AssertSame(Path.Combine("b", "note.txt"));
        }

        [Fact]
        public void TheClientRefusesGapsAndPathsOutsideItsFolder()
        {
            var client = new Client(Target);
            long position = 10;
            // SaveChunk rejects a position past the end of a file that does not exist yet, and a
            // relative path that climbs out of the target folder; nothing is written outside that
            // folder.
            Assert.Throws<ArgumentOutOfRangeException>(() => client.SaveChunk("x.bin", ref position, new byte[4]));
            position = 0;
            Assert.Throws<ArgumentException>(() => client.SaveChunk(Path.Combine("..", "escape.bin"), ref position, new byte[4]));
            Assert.False(File.Exists(Path.Combine(m_strRoot, "escape.bin")));
        }
    }
}
