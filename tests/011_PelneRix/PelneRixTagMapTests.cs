/*
 * Covers tag maps and curve catalogs: loading a .pdbtm map, saving and reading values as CSV and
 * as .pdbxml, and building curve pick lists from scripts, curve files and JSON catalogs.
 * TagMapRecord.bUseAltTags is static and shared, so the tests that set it clear it again, and
 * Map() clears it before building a map. Each test works in its own folder under the temp path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using PelneRix;
using Xunit;
using Generator = PelneRix.PrilelixVarClasses.PrilelixXmlFolder.PrilelixXmlGenerator;

namespace Tests
{
    // Tag maps and curve catalogs as the host and the tag-map editor use them. Their message windows
    // and wait cursor are WPF, which Mono lacks: WpfTypeNames gives the type names, nothing of WPF runs.
    [Collection("Libraries")]
    public class PelneRixTagMapTests
    {
        static PelneRixTagMapTests()
        {
            WpfTypeNames.Install();
        }

        /// <summary>
        /// A new folder with a random name on each call, so tests do not share files.
        /// </summary>
        static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pelnerix_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// A record is joined to the map passed to its constructor. The map has Volts, SerialNo
        /// (shown as "Serial number", with the true flag) and unset.
        /// </summary>
        static TagMapCollection Map()
        {
            // Cleared here because an earlier test may have left the static flag set.
            TagMapRecord.bUseAltTags = false;
            var map = new TagMapCollection();
            new TagMapRecord("Volts", map);
            new TagMapRecord("Serial number", "SerialNo", "", map, true);
            new TagMapRecord("unset", map);
            return map;
        }

        [Fact]
        public void PdbtmFileGivesTheFormGuidAndAlternateNames()
        {
            // as TagMap.SaveTagMap writes it
            string vars = "Volts,V1,0,X,0,X,X,,2,;SerialNo,SN,X,X,X,0,0,,,Yes=>1|No=>0;";
            string path = Path.Combine(TempDir(), "map.pdbtm");
            File.WriteAllText(path, "GUID=BXQRAAAPANT3QCKOZ42L;\r\n" + vars + "\r\n");
            TagMapCollection map = Map();
            string guid = "";
            // The form GUID comes back through the ref argument.
            map.LoadTagMap(path, ref guid);

            Assert.Equal("BXQRAAAPANT3QCKOZ42L", guid);
            TagMapRecord serial = map.FindTag("SerialNo");
            Assert.Equal("SN", serial.m_AlternateName);
            Assert.True(serial.m_NameplateData);
            Assert.False(serial.m_WriteEnabled);
            Assert.False(map.FindTag("Volts").m_ReadEmpty);
            Assert.Equal(2, map.FindTag("Volts").m_NumDecimals);
            // An empty decimals field gives null rather than 0, as the 2 given for Volts shows the
            // field is read.
            Assert.Null(serial.m_NumDecimals);
            // The "Yes=>1|No=>0" list is read as a map from value to label, so "1" gives back
            // "Yes".
            Assert.Equal("Yes", serial.ReverseLookupStringToString("1"));
            // Writing the vars back gives exactly the text that was loaded.
            Assert.Equal(vars, map.MakePrilelixVar());

            TagMapRecord.bUseAltTags = true;
            // With the flag set, FindTag also matches the alternate name.
            Assert.Same(serial, map.FindTag("SN"));
            TagMapRecord.bUseAltTags = false;
        }

        [Fact]
        public void ValuesAreSavedAsCsvUnderTheirAlternateNamesAndReadBack()
        {
            TagMapCollection map = Map();
            // Gives Volts the alternate name V1.
            map.LoadFromPrilelixVar("Volts,V1,0,X,X,X,X,,,;");
            // The value holds a comma and a newline, the two characters that would break a CSV
            // line.
            map.SetStrVar("Volts", "1,5\nkV");
            map.SetStrVar("unset", "not written");
            string path = Path.Combine(TempDir(), "values.csv");
            TagMapRecord.bUseAltTags = true;
            map.SaveToFile(path);
            TagMapRecord.bUseAltTags = false;

            string[] lines = File.ReadAllText(path).Split('\n');
            // The first line is an AltTags header holding the var string with '|' in place of ','.
            Assert.Equal("AltTags,Volts|V1|0|X|X|X|X|||;", lines[0]);
            Assert.Contains("V1,1\u000e5\u000fkV", lines);
            // No line for the unset record appears in the file, even though a value was set on it.
            Assert.DoesNotContain(lines, l => l.StartsWith("unset"));

            TagMapCollection read = Map();
            read.ReadFromFile(path);
            // Reading the AltTags header turns the static flag on, and the decoded value is found
            // under V1.
            Assert.True(TagMapRecord.bUseAltTags);
            Assert.Equal("1,5\nkV", read.GetStrVar("V1"));
            TagMapRecord.bUseAltTags = false;
        }

        [Fact]
        public void PdbxmlKeepsOneTestPerSession()
        {
            string path = Path.Combine(TempDir(), "values.pdbxml");
            TagMapCollection map = Map();
            map.FormGUID = "A2YWAAAK3U7E34Y6OFTG";
            map.SetStrVar("Volts", "230");
            map.SetStrVar("SerialNo", "SN1");
            map.SaveToFile(path);
            map.SetStrVar("Volts", "231");
            // Both saves use the same ActiveTestGUID, so the file holds one result, and it has the
            // later value 231.
            map.SaveToFile(path);

            var results = Generator.ReadPrilelixXml(path).DocumentpdbXml.ResultHeaders;
            Assert.Equal(map.ActiveTestGUID, results.Single().ResultGuid);
            Assert.Equal("231", results[0].TagVars.Single(v => v.TagName == "Volts").TagValue);

            // A new test GUID makes the next save add a second result; the form GUID and the
            // Nameplate section remain.
            map.ActiveTestGUID = PrilelixGuid.NewGuid();
            map.SaveToFile(path);
            Generator read = Generator.ReadPrilelixXml(path);
            Assert.Equal(2, read.DocumentpdbXml.ResultHeaders.Count);
            Assert.Equal("A2YWAAAK3U7E34Y6OFTG", read.GetAssetFormGuid());
            Assert.Contains("<Nameplate>", File.ReadAllText(path).Replace("\r", ""));
        }

        [Fact]
        public void CurveCatalogFollowsTheScriptsInItsFolder()
        {
            string dir = TempDir();
            Directory.CreateDirectory(Path.Combine(dir, "abb"));
            Directory.CreateDirectory(Path.Combine(dir, "ge"));
            string abb = Path.Combine(dir, "abb", "tmax.vb"), ge = Path.Combine(dir, "ge", "spectra.vb");
            // Models are comma-separated, so "T1,T2" gives two entries; the ABB script has no Type
            // line and comes out as SolidState, while GE's Type "MCCB" is kept.
            File.WriteAllText(abb, "p.Manufacturer = \"ABB\"\np.Family = \"Tmax\"\np.Model = \"T1,T2\"\n");
            File.WriteAllText(ge, "Type = \"MCCB\"\np.Manufacturer = \"GE\"\np.Family = \"Spectra\"\np.Model = \"SE\"\n");

            var list = new CurveFileList(dir);
            Assert.Equal(new[] { "ABB Tmax T1 SolidState", "ABB Tmax T2 SolidState", "GE Spectra SE MCCB" },
                list.m_PickList.Select(p => p.m_Col1 + " " + p.m_Col2 + " " + p.m_Col3 + " " + p.m_Extra).OrderBy(s => s));
            string catalog = Path.Combine(dir, "CurveCatalog.json");
            // The catalog holds one entry per script, 2 here, not one per model.
            Assert.Equal(2, JsonConvert.DeserializeObject<List<CurveFileInfo>>(File.ReadAllText(catalog)).Count);

            DateTime unchanged = new DateTime(2020, 1, 1);
            // An old write time is set so the assertion can tell whether the second scan rewrote
            // the catalog; with nothing changed it must not.
            File.SetLastWriteTime(catalog, unchanged);
            new CurveFileList(dir);
            Assert.Equal(unchanged, File.GetLastWriteTime(catalog));

            File.Delete(ge);
            File.WriteAllText(abb, "p.Manufacturer = \"ABB\"\np.Family = \"Tmax\"\np.Model = \"T3\"\n");
            // The new write time marks the script as changed, and the deleted GE script must leave
            // the catalog.
            File.SetLastWriteTime(abb, DateTime.Now.AddDays(1));
            list = new CurveFileList(dir);
            Assert.Equal("ABB Tmax T3", list.m_PickList.Select(p => p.m_Col1 + " " + p.m_Col2 + " " + p.m_Col3).Single());
            Assert.Single(JsonConvert.DeserializeObject<List<CurveFileInfo>>(File.ReadAllText(catalog)));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ModifiedCurveFileThatFailsToParseStaysInTheCatalog()
        {
            string dir = TempDir();
            string crv = Path.Combine(dir, "t1.crv");
            File.WriteAllText(crv, "not a curve");
            // The catalog entry is older than the file, so the file counts as changed, but it
            // cannot be parsed; the old entry is kept and still feeds the pick list.
            var old = new CurveFileInfo { m_FilePath = crv, m_Mfg = "ABB", m_Family = "Tmax", m_ModelList = new List<string> { "T1" }, m_LastModTime = new DateTime(2020, 1, 1) };
            string catalog = Path.Combine(dir, "CurveCatalog.json");
            File.WriteAllText(catalog, JsonConvert.SerializeObject(new List<CurveFileInfo> { old }));

            var list = new CurveFileList(dir);
            Assert.Equal("ABB Tmax T1", list.m_PickList.Select(p => p.m_Col1 + " " + p.m_Col2 + " " + p.m_Col3).Single());
            Assert.Single(JsonConvert.DeserializeObject<List<CurveFileInfo>>(File.ReadAllText(catalog)));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void MoldedCaseCatalogIsKeptAsJsonAndExpandedForThePicker()
        {
            string dir = TempDir();
            var curves = new List<CurveFileInfo>
            {
                new CurveFileInfo { m_FilePath = dir + "\\abb\\t1.crv", m_Mfg = "ABB", m_MfgList = new List<string> { "ABB", "Asea" }, m_ModelList = new List<string> { "T1", "T2" }, m_CurveName = "LSI", m_Type = "MCCB" },
                new CurveFileInfo { m_FilePath = dir + "\\ge\\sel.vb", m_Mfg = "GE", m_ModelList = new List<string> { "SEL" }, m_CurveName = "LI", m_Type = "MCCB" },
            };
            new CurveFileList().CreateMoldedCaseJSON(dir, curves);

            var read = new CurveFileList();
            read.InitForMoldedCase(dir);
            // Picker rows are the product of the manufacturers and models of each curve: ABB and
            // Asea times T1 and T2 give 4 rows, and GE, with no manufacturer list, gives 1 from
            // m_Mfg, 5 in all.
            Assert.Equal(new[] { "ABB T1 LSI Maroon", "ABB T2 LSI Maroon", "Asea T1 LSI Maroon", "Asea T2 LSI Maroon", "GE SEL LI Blue" },
                read.m_PickList.Select(p => p.m_Col1 + " " + p.m_Col2 + " " + p.m_Col3 + " " + p.m_FgColor));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void RecloserCatalogIsWrittenOnlyWhenThereIsNone()
        {
            string dir = TempDir();
            string json = Path.Combine(dir, "CurveCatalog_Recloser.json");
            // The existing catalog holds a null and one real entry.
            File.WriteAllText(json, JsonConvert.SerializeObject(new object[] { null, new CurveFileInfo { m_FilePath = "a.vb", m_Mfg = "Kyle", m_ModelList = new List<string> { "101" }, m_CurveName = "A" } }));

            var list = new CurveFileList();
            // An empty list is passed, but the catalog already exists and is left as it was;
            // reading skips the null, so only Kyle's curve is listed.
            list.CreateRecloserJSON(dir, new List<CurveFileInfo>());
            list.InitForRecloser(dir);
            Assert.Equal("Kyle 101 A", list.m_PickList.Select(p => p.m_Col1 + " " + p.m_Col2 + " " + p.m_Col3).Single());
            Directory.Delete(dir, true);
        }
    }
}
