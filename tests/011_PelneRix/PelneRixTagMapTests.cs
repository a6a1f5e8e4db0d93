using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using PelneRix;
using Xunit;

namespace Tests
{
    // Tag maps and curve catalogs, through the parts that touch no WPF type (their file dialogs,
    // pickers and message windows can't load under Mono).
    public class PelneRixTagMapTests
    {
        static TagMapCollection Map()
        {
            TagMapRecord.bUseAltTags = false;
            var map = new TagMapCollection();
            new TagMapRecord("Volts", map);
            new TagMapRecord("Serial number", "SerialNo", "", map, true);
            new TagMapRecord("unset", map);
            return map;
        }

        [Fact]
        public void PdbtmAlternateNamesAreReadAndWrittenAgain()
        {
            // what TagMap.SaveTagMap writes after its GUID line, and LoadTagMap reads
            string pdbtm = "Volts,V1,0,X,0,X,X,,2,;SerialNo,SN,X,X,X,0,0,,,Yes=>1|No=>0;";
            TagMapCollection map = Map();
            map.LoadFromPrilelixVar(pdbtm);

            TagMapRecord serial = map.FindTag("SerialNo");
            Assert.Equal("SN", serial.m_AlternateName);
            Assert.True(serial.m_NameplateData);
            Assert.False(serial.m_WriteEnabled);
            Assert.False(map.FindTag("Volts").m_ReadEmpty);
            Assert.Equal(2, map.FindTag("Volts").m_NumDecimals);
            Assert.Null(serial.m_NumDecimals);
            Assert.Equal("Yes", serial.ReverseLookupStringToString("1"));
            Assert.Equal(pdbtm, map.MakePrilelixVar());

            TagMapRecord.bUseAltTags = true;
            Assert.Same(serial, map.FindTag("SN"));
            TagMapRecord.bUseAltTags = false;
        }

        [Fact]
        public void ValuesAreSavedAsCsvUnderTheirAlternateNames()
        {
            TagMapCollection map = Map();
            map.LoadFromPrilelixVar("Volts,V1,0,X,X,X,X,,,;");
            map.SetStrVar("Volts", "1,5\nkV");
            map.SetStrVar("unset", "not written");
            string path = Path.Combine(Path.GetTempPath(), "pelnerix_" + Guid.NewGuid().ToString("N") + ".csv");
            TagMapRecord.bUseAltTags = true;
            map.SaveToFile(path);
            TagMapRecord.bUseAltTags = false;

            string[] lines = File.ReadAllText(path).Split('\n');
            Assert.Equal("AltTags,Volts|V1|0|X|X|X|X|||;", lines[0]);
            Assert.Contains("V1,1\u000e5\u000fkV", lines);
            Assert.Contains("SerialNo,", lines);
            Assert.DoesNotContain(lines, l => l.StartsWith("unset"));
            File.Delete(path);
        }

        [Fact]
        public void MoldedCaseCatalogIsKeptAsJsonAndExpandedForThePicker()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pelnerix_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var curves = new List<CurveFileInfo>
            {
                new CurveFileInfo { m_FilePath = dir + "\\abb\\t1.crv", m_Mfg = "ABB", m_MfgList = new List<string> { "ABB", "Asea" }, m_ModelList = new List<string> { "T1", "T2" }, m_CurveName = "LSI", m_Type = "MCCB" },
                new CurveFileInfo { m_FilePath = dir + "\\ge\\sel.vb", m_Mfg = "GE", m_ModelList = new List<string> { "SEL" }, m_CurveName = "LI", m_Type = "MCCB" },
            };
            new CurveFileList().CreateMoldedCaseJSON(dir, curves);
            Assert.True(File.Exists(Path.Combine(dir, "CurveCatalog_MoldedCase.json")));

            var read = new CurveFileList();
            read.InitForMoldedCase(dir);
            Assert.Equal(5, read.m_PickList.Count);
            Assert.Equal(new[] { "ABB T1 LSI Maroon", "ABB T2 LSI Maroon", "Asea T1 LSI Maroon", "Asea T2 LSI Maroon", "GE SEL LI Blue" },
                read.m_PickList.Select(p => p.m_Col1 + " " + p.m_Col2 + " " + p.m_Col3 + " " + p.m_FgColor));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void RecloserCatalogIsWrittenOnlyWhenThereIsNone()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pelnerix_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string json = Path.Combine(dir, "CurveCatalog_Recloser.json");
            File.WriteAllText(json, JsonConvert.SerializeObject(new object[] { null, new CurveFileInfo { m_FilePath = "a.vb", m_Mfg = "Kyle", m_ModelList = new List<string> { "101" }, m_CurveName = "A" } }));

            var list = new CurveFileList();
            list.CreateRecloserJSON(dir, new List<CurveFileInfo>());
            list.InitForRecloser(dir);
            Assert.Equal("Kyle 101 A", list.m_PickList.Select(p => p.m_Col1 + " " + p.m_Col2 + " " + p.m_Col3).Single());
            Directory.Delete(dir, true);
        }
    }
}
