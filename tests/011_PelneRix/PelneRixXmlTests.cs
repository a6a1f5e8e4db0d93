/*
 * Writes .pdbxml (raldavo.testdata) documents with the generator and reads them back, as
 * UserValueModel and TagMapCollection use it. The tests check the written XML with XPath,
 * round-trip tags, arrays, subforms and several results, check that dates do not follow the thread
 * culture, check UserForm's file-compatibility test, and check PrilelixGuid and PFE.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using PelneRix;
using PrilelixXmlGenerator.Common;
using Xunit;
using Generator = PelneRix.PrilelixVarClasses.PrilelixXmlFolder.PrilelixXmlGenerator;

namespace Tests
{
    // The .pdbxml (raldavo.testdata) writer and reader: pure .NET, run as UserValueModel and
    // TagMapCollection join them.
    [Collection("Libraries")]
    public class PelneRixXmlTests
    {
        [Fact]
        public void PdbxmlWithTagsArraysAndSubformsIsWrittenAndReadBack()
        {
            string path = Path.Combine(Path.GetTempPath(), "pelnerix_" + Guid.NewGuid().ToString("N") + ".pdbxml");
            var subform = new SubformLoadedObj("Header", "forms") { m_FileContent = "<Grid><TextBox Tag=\"volts\" /></Grid>" };
            var doc = new Generator();
            // The document attributes are set before any asset, tag or subform is added.
            doc.SetPrilelixXmlDocAttributes();
            doc.SetAssetAttributesForDoc("A2YWAAAK3U7E34Y6OFTG", "", "");
            doc.AddDataTagVar("volts", "230", "");
            doc.AddNameplateTagVar("serial", "SN 1,2", "");
            doc.AddDataArrayVar("trip", new List<object> { 1.5, 2.5 }, "");
            doc.AddToSubformList(subform);
            doc.WritePrilelixXml(path);

            string text = File.ReadAllText(path);
            var xml = new XmlDocument();
            xml.LoadXml(text);
            Assert.Equal("A2YWAAAK3U7E34Y6OFTG", xml.SelectSingleNode("/raldavo.testdata/form/@devguid").Value);
            // Array items are numbered from 1, so index 2 is the second value, 2.5.
            Assert.Equal("2.5", xml.SelectSingleNode("//Data/array[@name='trip']/arrayitem[@index='2']").InnerText);
            XmlNode def = xml.SelectSingleNode("//" + mg.SubformListKey + "/" + mg.SubformDefinitionKey + "[@name='Header']");
            // The subform definition is stored in Base64 and must decode to the exact XAML given.
            Assert.Equal(subform.m_FileContent, CmnFunctions.DecodeFromBase64(def.InnerText));

            Generator read = Generator.ReadPrilelixXmlFromString(text);
            Assert.Equal("A2YWAAAK3U7E34Y6OFTG", read.GetAssetFormGuid());
            var tags = read.DocumentpdbXml.ResultHeaders[0].TagVars.ToDictionary(t => t.TagName, t => t.TagValue.ToString());
            Assert.Equal("230", tags["volts"]);
            // A nameplate value with a space and a comma comes back unchanged.
            Assert.Equal("SN 1,2", tags["serial"]);
            // Reading the file from disk must give as many tags as reading the same text from a
            // string.
            Assert.Equal(read.DocumentpdbXml.ResultHeaders[0].TagVars.Count, Generator.ReadPrilelixXml(path).DocumentpdbXml.ResultHeaders[0].TagVars.Count);
            File.Delete(path);
        }

        [Fact]
        public void EachTestOfTheFileIsReadWithItsDateAndGuid()
        {
            var doc = new Generator();
            // Gives the first result, index 0, the GUID FIRST; AddResult then adds a second result
            // with its own date and GUID.
            doc.SetTestGUID(0, "FIRST");
            doc.SetResultTestDate("FIRST", new DateTime(2024, 3, 14, 9, 5, 30));
            doc.AddDataTagVar("volts", "1", "FIRST");
            doc.AddResult(new DateTime(2024, 3, 15, 10, 0, 0), "SECOND");
            doc.AddDataTagVar("volts", "2", "SECOND");

            // The document is read back from its in-memory XML without being written to disk.
            Generator read = Generator.ReadPrilelixXmlFromString(doc.GetCurrentPrilelixXml());
            var results = read.DocumentpdbXml.ResultHeaders;
            Assert.Equal(new[] { "FIRST", "SECOND" }, results.Select(r => r.ResultGuid));
            Assert.Equal(new DateTime(2024, 3, 15, 10, 0, 0), results[1].TestDate);
            Assert.Equal("2", results[1].TagVars.Single().TagValue);
        }

        [Fact]
        public void DatesKeepTheirSlashesInAGermanCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // The thread culture is changed for this test only and restored in finally, so other
            // tests keep their culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var doc = new Generator();
                doc.SetTestGUID(0, "FIRST");
                doc.SetResultTestDate("FIRST", new DateTime(2024, 3, 14, 9, 5, 30));
                doc.SetAssetModDate(new DateTime(2024, 3, 15, 10, 0, 0));
                var xml = new XmlDocument();
                xml.LoadXml(doc.GetCurrentPrilelixXml());
                // Month/day/year with slashes and a 24-hour time is expected even though de-DE
                // formats dates differently.
                Assert.Equal("03/14/2024 09:05:30", xml.SelectSingleNode("//test/@date").Value);
                Assert.Equal("03/15/2024 10:00:00", xml.SelectSingleNode("/raldavo.testdata/form/@moddate").Value);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void OnlyPdbxmlOfTheInstrumentsDevicesIsCompatible()
        {
            // The type names must be installed before the assembly's UserForm type is looked up.
            WpfTypeNames.Install();
            // UserForm is a WPF control: its static check is called by name
            var check = typeof(mg).Assembly.GetType("PelneRix.UserForm").GetMethod("CheckFileCompat");
            string dir = Path.Combine(Path.GetTempPath(), "pelnerix_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var files = new Dictionary<string, bool>();
            // Four documents differing only in devguid: one in PrilelixGuid form, one braced GUID,
            // one other 20-character value, and one empty.
            foreach (var device in new[] { ("ours.pdbxml", "A2YWAAAK3U7E34Y6OFTG"), ("old.pdbxml", "{1546BFB5-2F85-4A8F-836B-9FCB955A440E}"), ("other.pdbxml", "ZZZZAAAK3U7E34Y6OFTG"), ("none.pdbxml", "") })
            {
                var doc = new Generator();
                doc.SetAssetAttributesForDoc(device.Item2, "", "");
                doc.AddDataTagVar("volts", "1", "");
                doc.WritePrilelixXml(Path.Combine(dir, device.Item1));
            }
            // A CSV file must be refused whatever it holds.
            File.WriteAllText(Path.Combine(dir, "data.csv"), "volts,1\n");
            foreach (string file in new[] { "ours.pdbxml", "old.pdbxml", "other.pdbxml", "none.pdbxml", "data.csv" })
                files[file] = (bool)check.Invoke(null, new object[] { Path.Combine(dir, file) });

            // Only the first two device GUIDs are accepted; the other GUID, the empty one and the
            // CSV file are not.
            Assert.Equal(new[] { true, true, false, false, false }, files.Values);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void NewGuidIsTwentyBase32Characters()
        {
            var guids = Enumerable.Range(0, 50).Select(i => PrilelixGuid.NewGuid()).ToList();
            // Twenty characters from A-Z and 2-7, the Base32 alphabet, and all 50 must differ.
            Assert.All(guids, g => Assert.Matches(new Regex("^[A-Z2-7]{20}$"), g));
            Assert.Equal(50, guids.Distinct().Count());
        }

        [Fact]
        public void APassFailResultTakesTheFirstResultAndKeepsAFail()
        {
            var result = PFE.EMPTY;
            // EMPTY takes the first result it is given; after that, FAIL replaces PASS, but a
            // later PASS does not replace FAIL.
            result.Update(PFE.PASS);
            Assert.Equal(PFE.PASS, result);
            result.Update(PFE.FAIL);
            result.Update(PFE.PASS);
            Assert.Equal(PFE.FAIL, result);
        }
    }
}
