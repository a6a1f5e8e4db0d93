// What the COM caller of 020 RalteVel (outside the tree) does: it hands the GPS Locator its settings and
// assets as JSON through OpenGPSWindow, which blocks until the dialog is closed, then reads the results.
//   Examples.exe RalteVel [loadPage 1..4]   open the dialog (4, a job's assets, by default)
//   Examples.exe RalteVel position           the current position from the Windows location service
// The loading image comes from the MapSite stand-in; the map pages are not served and Mono's WebBrowser
// hosts none, so the map stays empty here.
using System;

namespace Examples
{
    public static class RalteVel
    {
        private const string JSON_DATA =
            "\"data\":[{\"RelayName\":\"SEL-351\",\"AssetId\":\"A1\",\"Org1\":\"Utility\",\"Org2\":\"North\",\"Org3\":\"Sub 7\",\"GpsLat\":47.61,\"GpsLong\":-122.33,\"GUID\":\"0b1c6a52-1d1e-4d5c-9a53-8b0f3c2e7a11\",\"InJob\":true}," +
            "{\"RelayName\":\"SEL-421\",\"AssetId\":\"A2\",\"Org1\":\"Utility\",\"Org2\":\"South\",\"Org3\":\"Sub 9\",\"GpsLat\":null,\"GpsLong\":null,\"GUID\":\"5e7d0c3a-8f42-4b8e-a1d6-2c9f4e6b3d22\",\"InJob\":false}]";

        public static int Run(string[] args)
        {
            global::RalteVel.IPrilelixGPSInterface gps = new global::RalteVel.PrilelixManagedGPSLocator();

            if (args.Length > 0 && args[0] == "position")
            {
                gps.GetGeoCoordinate();
                Console.WriteLine("GetStatus: " + gps.GetStatus());
                Console.WriteLine("ReturnLatitude/ReturnLongitude: " + gps.ReturnLatitude() + ", " + gps.ReturnLongitude());
                return 0;
            }

            string loadPage = args.Length > 0 ? args[0] : "4";
            string json = "{\"MarkerData\":{\"settings\":{\"loadPage\":" + loadPage + ",\"title\":\"GPS Locator\",\"assetlabel\":\"Relay\"," +
                "\"resultlabel\":\"Result\",\"joblabel\":\"Job\",\"org1label\":\"Plant\",\"org2label\":\"Substation\",\"address\":\"?address=Seattle\"}," + JSON_DATA + "}}";

            MapSite.Site.Register();
            bool ok = gps.OpenGPSWindow(json);

            Console.WriteLine("OpenGPSWindow: " + ok);
            Console.WriteLine("GetGpsLat/GetGpsLong: " + gps.GetGpsLat() + ", " + gps.GetGpsLong());
            Console.WriteLine("GetRecLat1/GetRecLng1/GetRecLat2/GetRecLng2: " + gps.GetRecLat1() + ", " + gps.GetRecLng1() + ", " + gps.GetRecLat2() + ", " + gps.GetRecLng2());
            Console.WriteLine("GetArrayOfGuids: " + string.Join(", ", gps.GetArrayOfGuids()));
            Console.WriteLine("GetGuidsToRemove: " + string.Join(", ", gps.GetGuidsToRemove()));
            return 0;
        }
    }
}
