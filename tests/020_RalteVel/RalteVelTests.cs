using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RalteVel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The GPS Locator through its COM entry, under Mono and Xvfb. The loading image comes from the
    /// MapSite stand-in. Mono's WebBrowser loads no page, so the test does what the browser and the
    /// map page's script do on Windows: the Navigated event and the window.external calls.
    /// </summary>
    public class RalteVelTests
    {
        private const string JSON = @"{""MarkerData"":{""settings"":{""loadPage"":4,""title"":""Regional Map"",""assetlabel"":""Relay"",
            ""resultlabel"":""Result"",""joblabel"":""Job"",""org1label"":""Plant"",""org2label"":""Substation"",""address"":""""},
            ""data"":[{""RelayName"":""SEL-351"",""AssetId"":""A1"",""Org2"":""North"",""Org3"":""Sub 7"",""GpsLat"":47.61,""GpsLong"":-122.33,""FormTestDate"":""2019-05-02T00:00:00"",""GUID"":""g-1"",""InJob"":true},
                      {""RelayName"":""SEL-421"",""AssetId"":""A2"",""Org2"":""South"",""GpsLat"":null,""GpsLong"":null,""GUID"":""g-2"",""InJob"":false},
                      {""RelayName"":""GE-D60"",""AssetId"":""A3"",""Org2"":""East"",""Org3"":""Sub 2"",""GUID"":""g-3"",""InJob"":true},
                      {""RelayName"":""ABB-REF615"",""AssetId"":""A5"",""GUID"":""g-5""}]}}";

        /// <summary>
        /// What the page's script hands to addItemToList: an object with var1 to var4.
        /// </summary>
        public class ScriptItem
        {
            public string var1 { get; set; }
            public string var2 { get; set; }
            public string var3 { get; set; }
            public string var4 { get; set; }
        }

        private static T Field<T>(object form, string name) =>
            (T)typeof(RalteVel.RalteVel).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

        [Fact]
        public void JobDialogReturnsTheTickedAssetsAndTheOnesTakenOut()
        {
            MapSite.Site.Register();
            PrilelixManagedGPSLocator gps = new PrilelixManagedGPSLocator();
            bool ok = false;
            Thread caller = new Thread(() => ok = gps.OpenGPSWindow(JSON));
            caller.Start();

            RalteVel.RalteVel dlg = null;
            Stopwatch wait = Stopwatch.StartNew();
            while (dlg == null || !dlg.IsHandleCreated || !dlg.Visible)
            {
                Assert.True(wait.Elapsed < TimeSpan.FromSeconds(30), "the dialog didn't open");
                Thread.Sleep(100);
                try { dlg = Application.OpenForms.OfType<RalteVel.RalteVel>().FirstOrDefault(); } catch (InvalidOperationException) { }
            }

            string[] names = null;
            string buttonText = null;
            dlg.Invoke((Action)(() =>
            {
                // The browser's Navigated event: the assets flagged InJob go into the grid, ticked.
                dlg.webBrowserGPS_BeforeNavigation(null, null);
                // The page's script adds two assets and takes one of them out again.
                dlg.addItemToList(new ScriptItem { var1 = "g-4", var2 = "SEL-787A4", var3 = "West", var4 = "Sub 1" });
                dlg.addItemToList(new ScriptItem { var1 = "g-5", var2 = "ABB-REF615A5", var3 = "North", var4 = "Sub 3" });
                dlg.removeItemFromList("g-5");

                DataGridView grid = Field<DataGridView>(dlg, "gridJobItems");
                names = grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[2].Value).ToArray();
                // The user unticks GE-D60 and presses "Update Job".
                grid.Rows[1].Cells[0].Value = false;
                Button ok4 = Field<Button>(dlg, "buttonOK");
                buttonText = ok4.Text;
                ok4.PerformClick();
            }));
            Assert.True(caller.Join(TimeSpan.FromSeconds(30)), "the dialog didn't close");

            Assert.Equal(new[] { "SEL-351A1", "GE-D60A3", "SEL-787A4" }, names);
            Assert.Equal("Update Job", buttonText);
            Assert.True(ok);
            Assert.Equal(new[] { "g-1", "g-4" }, gps.GetArrayOfGuids());
            Assert.Equal(new[] { "g-3" }, gps.GetGuidsToRemove());
        }

        [Theory]
        [InlineData(1, "raltevel.html?address=Seattle")]
        [InlineData(2, "SelectLoadedPoints.html")]
        [InlineData(3, "LoadPoints.html")]
        public void LoadPagePicksTheMapPage(int loadPage, string page)
        {
            MapSite.Site.Register();
            PrilelixSettings settings = new PrilelixSettings();
            settings.LoadFromString(JSON.Replace(@"""loadPage"":4", @"""loadPage"":" + loadPage).Replace(@"""address"":""""", @"""address"":""?address=Seattle"""));

            using (RalteVel.RalteVel dlg = new RalteVel.RalteVel(settings))
            {
                Assert.Equal(loadPage, dlg.FormID);
                Assert.Equal("https://www.gpslocator.example/gpslocator/" + page, dlg.GetHtmlPageToNavigate());
            }
        }
    }
}
