/*
 * Runs the TRAX JSON parser through its report-host interface, first on the sample file under
 * examples/data and then on small inline JSON documents. The checks cover the comma-separated form
 * list, which sections are shown, the test counts per measurement, and single TTR and WRM values.
 * Each ParseJSONData call replaces what the parser held before, so one parser can be reused within
 * a test.
 */
using System.IO;
using WelmeVio;
using Xunit;

namespace Tests
{
    /// <summary>The TRAX parser as a report host uses it, on the sample that examples/ ships.</summary>
    [Collection("Libraries")]
    public class TRAXParserTests
    {
        /// <summary>
        /// Climbs the parent folders of the test output folder until one holds Embedded.sln, then
        /// reads the sample relative to that folder.
        /// </summary>
        private static string Sample()
        {
            var dir = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Embedded.sln"))) dir = dir.Parent;
            return File.ReadAllText(Path.Combine(dir.FullName, "examples", "data", "trax.json"));
        }

        [Fact]
        public void ParsesTheFormListAndValuesPerTest()
        {
            ITRAXDataParser parser = new PRILELIXManagedTRAXParser();
            Assert.True(parser.ParseJSONData(Sample()));
            // A form entry is a name and a form joined by a double underscore, and the entries are
            // separated by commas.
            Assert.Equal("Conditions__Trax_Test_Conditions,PT__Trax_PowerTransformer_Information,Winding__Trax_Winding_Settings,Header__Trax_CommentHolder, WRM1__Trax_Test_WRM,TTR1__Trax_Test_TTR,__Comments", parser.CreateFormList(0));
            Assert.Equal("J. Doe", parser.GetCondtitionData(5));
            Assert.Equal("North Yard", parser.GetAssetData(1));
            Assert.Equal("DELTA", parser.GetWindingData(0, 0));

            // the TTR reading with no data is dropped: taps 1 and 3 remain
            Assert.Equal(2, parser.GetNumTests(6, 0));
            Assert.Equal("3", parser.GetTTRData(0, 1, 0));
            Assert.Equal("13800", parser.GetTTRData(0, 1, 1));      // tap voltage between first and last tap
            Assert.Equal("0.12", parser.GetTTRData(0, 0, 4));       // error in %
            Assert.Equal("0.1225", parser.GetWRMData(0, 0, 6));     // voltage over current
            Assert.Equal("H1-H0", parser.GetWRMData(0, 0, 5));      // from the core leg
        }

        [Fact]
        public void ReportSectionsFollowTheMeasurements()
        {
            var parser = new PRILELIXManagedTRAXParser();
            // Only the conditions date, one empty cb entry and one delta entry whose data list is
            // empty are given.
            parser.ParseJSONData("{\"conditions\":{\"date\":\"2026-12-01\"},\"measurements\":{\"cb\":[{}],\"delta\":[{\"data\":[]}]}}");
            Assert.True(parser.ShowCBSettingsSection());
            Assert.False(parser.ShowWindingSettingsSection());
            // With this input, CreateFormList(1) yields the PF header, control and empty-chart
            // forms between the conditions and comments entries.
            Assert.Equal("Conditions__Trax_Test_Conditions,PT__Trax_PFHeader,PFControl1__Trax_PFControl,PFControl1__Chart1__Trax_Empty_Chart,__Comments", parser.CreateFormList(1));

            // A test result that is null and one whose data is null both add nothing, so the count
            // is 0.
            parser.ParseJSONData("{\"measurements\":{\"ctwrm\":[{\"testResults\":[null,{\"data\":null}]}]}}");
            Assert.True(parser.ShowCurrentTransformerSection());
            Assert.False(parser.ShowPowerTransformerSection());
            Assert.Equal(0, parser.GetNumTests(4, 0));
        }

        [Fact]
        public void CTMeasurementsWithoutACTBlockKeepTheLaterSections()
        {
            var parser = new PRILELIXManagedTRAXParser();
            // Both entries are empty objects; the WRM form must still follow the CTWRM form in the
            // list.
            parser.ParseJSONData("{\"measurements\":{\"ctwrm\":[{}],\"wrm\":[{}]}}");
            Assert.EndsWith("CTWRM1__Trax_Test_CTWrm,WRM1__Trax_Test_WRM,__Comments", parser.CreateFormList(0));
        }

        [Fact]
        public void ASingleTapWindingShowsItsFirstTapVoltage()
        {
            var parser = new PRILELIXManagedTRAXParser();
            // The winding has one tap whose first and last voltages are both 480, and that 480 is
            // the tap voltage expected for the single reading.
            parser.ParseJSONData("{\"transformer\":{\"windings\":[{\"taps\":1,\"tapFirstU\":480,\"tapLastU\":480}]},\"measurements\":{\"ttr\":[{\"results\":[{\"tapId\":{\"index\":1,\"winding\":0},\"data\":{\"voltage\":100.0}}]}]}}");
            Assert.Equal("480", parser.GetTTRData(0, 0, 1));
        }
    }
}
