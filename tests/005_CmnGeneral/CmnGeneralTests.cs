/*
 * Exercises the CmnGeneral library through xUnit facts: binary archiving of classes driven by
 * field attributes, both plain and schema-versioned, the archive's byte limit and end-of-data
 * handling, SHA-256 helpers including a hash state that can be saved and resumed, a command-line
 * parser that fills a class's properties, 32-bit registry access, log4net configuration, XML
 * serialization extensions and embedded resource lookup. Each fact builds its own inputs and
 * checks results by round trip or against an independently computed value. Facts that touch the
 * file system, the registry or logging undo their changes in finally blocks. The nested
 * archiveable types each build one serialize delegate per type and route both storing and loading
 * through it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CmnGeneral;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Placed in the "Libraries" xUnit collection, so these facts do not run in parallel with other
    /// test classes in that collection.
    /// </summary>
    [Collection("Libraries")]
    public class CmnGeneralTests
    {
        /// <summary>
        /// Backed by short rather than int, so the round trip also covers an enum with a
        /// non-default underlying type.
        /// </summary>
        public enum Colour : short { Red = 1, Blue = 2 }

        /// <summary>
        /// Archives one field and one property, numbered 1 and 2. The same Serialize call writes or
        /// reads depending on the archive's mode, as the short-read test shows by calling it on a
        /// LOAD archive.
        /// </summary>
        public class Item : IArchiveable
        {
            /// <summary>
            /// Built once when the type is initialised and shared by every instance, so the
            /// attribute scan is not repeated on each Serialize.
            /// </summary>
            static readonly Archiveable.SerializeClassDelegate<Item> s_Serialize = Archiveable.CreateSerializeClassMethod<Item>();
            [ArchiveField(1)] public string Name;
            [ArchiveField(2)] public int Count { get; set; }
            public void Serialize(Archive ar) { s_Serialize(this, ar); }
        }

        /// <summary>
        /// Covers one member of each kind the archiver must handle: value, string, DateTime,
        /// nullable, enum, value and string arrays, an array of archiveables, an ArchiveableList,
        /// and a field that is left null.
        /// </summary>
        public class Record : IArchiveable
        {
            static readonly Archiveable.SerializeClassDelegate<Record> s_Serialize = Archiveable.CreateSerializeClassMethod<Record>();
            [ArchiveField(1)] public int Id;
            [ArchiveField(2)] public string Text { get; set; }
            [ArchiveField(3)] public DateTime When;
            [ArchiveField(4)] public double? Maybe;
            [ArchiveField(5)] public Colour Colour;
            [ArchiveField(6)] public int[] Numbers;
            [ArchiveField(7)] public string[] Words;
            [ArchiveField(8)] public Item[] Items;
            [ArchiveField(9)] public ArchiveableList<Item> List;
            /// <summary>
            /// Never set by the test; it must come back null, not as an empty string.
            /// </summary>
            [ArchiveField(10)] public string Missing;
            public void Serialize(Archive ar) { s_Serialize(this, ar); }
        }

        [Fact]
        public void ArchiveableRoundTripsFieldsArraysAndLists()
        {
            // The text holds a non-ASCII character, and the date carries DateTimeKind.Utc, so both
            // the encoding and the kind are checked.
            var rec = new Record
            {
                Id = 7, Text = "héllo", When = new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc), Maybe = 2.5,
                Colour = Colour.Blue, Numbers = new[] { 1, -2, 3 }, Words = new[] { "a", "" },
                Items = new[] { new Item { Name = "x", Count = 1 } },
                List = new ArchiveableList<Item> { new Item { Name = "y", Count = 2 }, new Item { Name = "z", Count = 3 } },
            };
            // ToByteArray stores the whole object and FromByteArray creates a new Record and loads
            // it from those bytes.
            var back = Archiveable.FromByteArray<Record>(rec.ToByteArray());

            Assert.Equal(7, back.Id);
            Assert.Equal("héllo", back.Text);
            Assert.Equal(rec.When, back.When);
            // Needed in addition to the line above, because DateTime equality compares ticks only
            // and ignores Kind.
            Assert.Equal(DateTimeKind.Utc, back.When.Kind);
            Assert.Equal(2.5, back.Maybe);
            Assert.Equal(Colour.Blue, back.Colour);
            Assert.Equal(new[] { 1, -2, 3 }, back.Numbers);
            // The empty string must stay empty and not turn into null.
            Assert.Equal(new[] { "a", "" }, back.Words);
            Assert.Equal("x", back.Items.Single().Name);
            Assert.Equal(new[] { "y:2", "z:3" }, back.List.Select(i => i.Name + ":" + i.Count));
            Assert.Null(back.Missing);
        }

        [Fact]
        public void ArchiveStopsAtItsByteLimitAndAtTheEndOfData()
        {
            // With MaxBytes = 6, the first int uses 4 bytes and fits, but a second int would bring
            // the total to 8, past the limit.
            var ar = new Archive(new MemoryStream(), Archive.MODE.STORE) { MaxBytes = 6 };
            ar.Write(1);
            Assert.Throws<Archive.ByteLimitException>(() => ar.Write(2));

            var stored = new MemoryStream();
            // The stored string takes more than 8 bytes, so reading it back under MaxBytes = 8
            // must throw before the string is returned.
            new Archive(stored, Archive.MODE.STORE).Write("abcdef");
            var load = new Archive(new MemoryStream(stored.ToArray()), Archive.MODE.LOAD) { MaxBytes = 8 };
            Assert.Throws<Archive.ByteLimitException>(() => load.Read(out string _));

            // The MemoryStream shows only the first 6 bytes of the stored data, so the read runs
            // out of input and fails with END_OF_FILE instead of the byte-limit exception.
            var truncated = new Archive(new MemoryStream(stored.ToArray(), 0, 6), Archive.MODE.LOAD);
            var ex = Assert.Throws<Archive.Exception>(() => truncated.Read(out string _));
            Assert.Equal(Archive.Exception.CAUSE.END_OF_FILE, ex.m_eCause);
        }

        // a network, pipe or compressed stream may return fewer bytes than asked for
        class TrickleStream : MemoryStream
        {
            /// <summary>
            /// Wraps a fixed byte array so the test can control how the data is handed out.
            /// </summary>
            public TrickleStream(byte[] data) : base(data) { }
            /// <summary>
            /// Hands back at most one byte per call, so a loader that assumes a single Read fills
            /// its buffer would get partial data.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 1));
        }

        [Fact]
        public void ArchiveLoadsFromAStreamThatReturnsShortReads()
        {
            var back = new Item();
            // Loads through the TrickleStream one byte at a time; the 3-character name and the int
            // must still come back whole.
            back.Serialize(new Archive(new TrickleStream(new Item { Name = "abc", Count = 42 }.ToByteArray()), Archive.MODE.LOAD));
            Assert.Equal("abc", back.Name);
            Assert.Equal(42, back.Count);
        }

        /// <summary>
        /// A class with only schema 1, used to produce data in the older layout.
        /// </summary>
        [DefineSchema(1)]
        public class DocV1 : IArchiveable
        {
            /// <summary>
            /// Unlike Item's delegate, this one comes from ArchiveableWithSchema, so the
            /// FieldSchema attributes decide what is stored for each schema.
            /// </summary>
            static readonly Archiveable.SerializeClassDelegate<DocV1> s_Serialize = ArchiveableWithSchema.CreateSerializeClassMethod<DocV1>();
            [FieldSchema(1, FieldSchemaAttribute.OPERATION.INCLUDE, 1)] public string Old;
            [FieldSchema(1, FieldSchemaAttribute.OPERATION.INCLUDE, 2)] public int Kept;
            public void Serialize(Archive ar) { s_Serialize(this, ar); }
        }

        /// <summary>
        /// The newer layout: Old belongs to schema 1 but is removed in schema 2, and Added is new
        /// in schema 2.
        /// </summary>
        [DefineSchema(1), DefineSchema(2)]
        public class DocV2 : IArchiveable
        {
            static readonly Archiveable.SerializeClassDelegate<DocV2> s_Serialize = ArchiveableWithSchema.CreateSerializeClassMethod<DocV2>();
            [FieldSchema(1, FieldSchemaAttribute.OPERATION.INCLUDE, 1)]
            [FieldSchema(2, FieldSchemaAttribute.OPERATION.REMOVE, 1)]
            public string Old;
            [FieldSchema(1, FieldSchemaAttribute.OPERATION.INCLUDE, 2)] public int Kept;
            [FieldSchema(2, FieldSchemaAttribute.OPERATION.INCLUDE, 3)] public long Added;
            public void Serialize(Archive ar) { s_Serialize(this, ar); }
        }

        [Fact]
        public void SchemaVersionsReadOldDataAndDropRemovedFields()
        {
            var v1 = new DocV1 { Old = "legacy", Kept = 5 }.ToByteArray();
            // Data written as DocV1 is read with DocV2's schema-aware delegate.
            var read = Archiveable.FromByteArray<DocV2>(v1);
            Assert.Equal("legacy", read.Old);
            Assert.Equal(5, read.Kept);
            // Added is not in schema-1 data, so it keeps its default of 0.
            Assert.Equal(0, read.Added);

            read.Added = 9;
            // A DocV2 is always written under its latest schema, 2.
            var v2 = read.ToByteArray();
            // schema number, Kept, Added: the removed field is no longer stored
            Assert.Equal(4 + 4 + 8, v2.Length);
            var again = Archiveable.FromByteArray<DocV2>(v2);
            // Schema 2 no longer stores Old, so reading it back leaves the field at null.
            Assert.Null(again.Old);
            // Both values are widened to long so one assertion can compare them together.
            Assert.Equal(new long[] { 5, 9 }, new long[] { again.Kept, again.Added });
        }

        [Fact]
        public void HashesOfFileStringObjectAndResumedState()
        {
            // 200 ASCII bytes: "0123456789" repeated 20 times.
            var data = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("0123456789", 20)));
            byte[] expected;
            using (var sha = SHA256.Create()) expected = sha.ComputeHash(data);

            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(path, data);
                // The file hash must equal plain SHA-256 of the file's contents.
                Assert.Equal(expected, new FileInfo(path).QuickHash());
            }
            finally { File.Delete(path); }

            // The string overload is expected to hash the string's UTF-16 bytes, which is what
            // Encoding.Unicode produces.
            using (var sha = SHA256.Create())
                Assert.Equal(sha.ComputeHash(Encoding.Unicode.GetBytes("ab")), "ab".QuickHash());

            var item = new Item { Name = "n", Count = 3 };
            // CalculateHash returns the hash of the object's archived bytes together with their
            // count.
            item.CalculateHash(out byte[] objHash, out long total);
            Assert.Equal(item.ToByteArray().QuickHash(), objHash);
            Assert.Equal(item.ToByteArray().Length, total);

            // Hash the first 70 bytes, save the state as JSON, resume in a new instance
            var first = new SHA256Persistable();
            // SHA-256 works on 64-byte blocks, so after 70 bytes there are 6 bytes waiting in a
            // partial block that the saved state must carry. The output array only receives a copy
            // of the input.
            first.TransformBlock(data, 0, 70, new byte[70], 0);
            var resumed = new SHA256Persistable(first.GetState());
            // Continues with the next 100 bytes, from offset 70 to 169, in the resumed instance.
            resumed.TransformBlock(data, 70, 100, new byte[100], 0);
            // Feeds the last 30 bytes (200 - 170) and finishes the hash.
            resumed.TransformFinalBlock(data, 170, data.Length - 170);
            Assert.Equal(expected, resumed.Hash);
        }

        /// <summary>
        /// Each property has a different type, so the parser must convert the switch text into
        /// string, int, bool and double.
        /// </summary>
        public class Options
        {
            public string Name { get; set; }
            public int Count { get; set; }
            public bool Verbose { get; set; }
            public double Ratio { get; set; }
        }

        [Fact]
        public void CommandLineParserReadsSwitchesAndRejectsUnknownOnes()
        {
            var parser = new CommandLineParser<Options>();
            // Covers the three prefixes /, - and --, matching that ignores case ("name" matches
            // Name), and a bare switch that sets a bool to true.
            var o = parser.Parse(new[] { "/name=abc", "-Count=5", "--verbose", "/Ratio=0.5" });
            Assert.Equal("abc", o.Name);
            Assert.Equal(5, o.Count);
            Assert.True(o.Verbose);
            Assert.Equal(0.5, o.Ratio);

            // A switch that names no property is rejected and not ignored.
            Assert.Throws<ArgumentException>(() => parser.Parse(new[] { "--colour=red" }));
            parser.CaseSensitive = true;
            // Once case counts, "name" no longer matches the Name property.
            Assert.Throws<ArgumentException>(() => parser.Parse(new[] { "/name=abc" }));
        }

        [Fact]
        public void Registry32WritesReadsAndDeletesValues()
        {
            // A fresh GUID makes the key unique to each run, under a parent that the finally block
            // removes.
            var key = @"HKEY_CURRENT_USER\Software\CmnGeneralTests\" + Guid.NewGuid().ToString("N");
            try
            {
                // Before the key exists, the result is null even though a default is given.
                // Compare this with the line after DeleteValue, where the key exists and the
                // default is returned.
                Assert.Null(Registry32.GetValue(key, "Value", "none"));
                Registry32.SetValue(key, "Value", new[] { "one", "two" }, RegistryValueKind.MultiString);
                Assert.Equal(new[] { "one", "two" }, (string[])Registry32.GetValue(key, "Value", null));
                Registry32.DeleteValue(key, "Value");
                Assert.Equal("none", Registry32.GetValue(key, "Value", "none"));
                // The short hive name HKCU is rejected, so callers must spell out the full hive
                // name.
                Assert.Throws<ArgumentException>(() => Registry32.GetValue(@"HKCU\Software", "Value", null));
            }
            finally
            {
                // Removes the whole parent tree; passing false means no error is raised if the
                // tree was never created.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\CmnGeneralTests", false);
            }
        }

        [Fact]
        public void Log4NetConfigureWritesToTheLogFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "CmnGeneralTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var config = Path.Combine(dir, "test.log4net.config");
            // The appender's file path uses the LogFolderPath property, so finding test.log under
            // dir/logs shows that Configure sets that property to its second argument.
            File.WriteAllText(config, @"<log4net>
  <appender name=""File"" type=""log4net.Appender.FileAppender"">
    <file type=""log4net.Util.PatternString"" value=""%property{LogFolderPath}/test.log"" />
    <layout type=""log4net.Layout.PatternLayout""><conversionPattern value=""%level %message%newline"" /></layout>
  </appender>
  <root><level value=""INFO"" /><appender-ref ref=""File"" /></root>
</log4net>");
            try
            {
                Log4Net.Configure(config, Path.Combine(dir, "logs"));
                log4net.LogManager.GetLogger(typeof(CmnGeneralTests)).Info("hello from the test");
                // Shutting down the repository flushes and closes the file appender, so the log
                // file is complete and can be read.
                log4net.LogManager.ShutdownRepository(typeof(CmnGeneralTests).Assembly);
                var text = File.ReadAllText(Path.Combine(dir, "logs", "test.log"));
                // Configure is expected to write an INFO line of its own before the test's
                // message.
                Assert.Contains("INFO log4net initialized for Tests", text);
                Assert.Contains("INFO hello from the test", text);
            }
            finally
            {
                // Clears the configuration so later tests in this assembly do not keep logging
                // into the folder that is deleted next.
                log4net.LogManager.ResetConfiguration(typeof(CmnGeneralTests).Assembly);
                Directory.Delete(dir, true);
            }
        }

        public class Settings
        {
            public string Name { get; set; }
            public List<int> Values { get; set; }
        }

        [Fact]
        public void XmlExtensionsRoundTripElementsAndFiles()
        {
            var s = new Settings { Name = "n", Values = new List<int> { 1, 2 } };
            // The root element takes the given name, and ToObject reads the element back into a
            // new Settings.
            var element = s.ToXElement("Root");
            Assert.Equal("Root", element.Name.LocalName);
            Assert.Equal(new[] { 1, 2 }, element.ToObject<Settings>().Values);

            var path = Path.GetTempFileName();
            try
            {
                // Writes the object to a file and reads it back through the static loader, which
                // takes a path.
                s.SaveAsXml(path);
                Assert.Equal("n", XmlExtensions.LoadFromXml<Settings>(path).Name);
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void XmlExtensionsLoadAListSavedWithTheDefaultRoot()
        {
            var path = Path.GetTempFileName();
            try
            {
                // Saved without a root name, so loading must accept the default root that
                // SaveAsXml writes for a list.
                new List<int> { 1, 2 }.SaveAsXml(path);
                Assert.Equal(new[] { 1, 2 }, XmlExtensions.LoadFromXml<List<int>>(path));
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void EmbeddedResourcesAreFoundIgnoringCase()
        {
            // The MNumericUpDown control's assembly is used only because it carries this embedded
            // .resources file.
            var assembly = typeof(MNumericUpDown.ctrlMNumericUpDown).Assembly;
            const string name = "MNumericUpDown.ctrlMNumericUpDown.resources";
            Assert.Contains(name, EmbeddedResources.GetResourceList(assembly));

            var bytes = assembly.LoadManifestResource(name);
            // With no comparison given, the lookup ignores case, so the upper-cased name still
            // finds the same resource as the exact name.
            using (var stream = EmbeddedResources.GetResourceStream(name.ToUpperInvariant(), assembly))
                Assert.Equal(bytes.Length, stream.Length);
            // With an ordinal comparison, the upper-cased name matches nothing and the result is
            // null.
            Assert.Null(EmbeddedResources.GetResourceStream(name.ToUpperInvariant(), assembly, StringComparison.Ordinal));
            // LoadManifestResource is case-sensitive as well, and returns null for a name it
            // cannot find.
            Assert.Null(assembly.LoadManifestResource(name.ToUpperInvariant()));
        }
    }
}
