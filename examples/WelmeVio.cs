/*
 * Reads the whole file named by the first argument and parses it once. It then asks the parser for
 * values by numeric index: the form list, condition and asset fields, and one line per winding.
 * Only when the file has measurements does it go on to the TTR and WRM rows of test group 0.
 * Running it with no argument throws IndexOutOfRangeException.
 */
using System;
using System.IO;
using WelmeVio;

namespace Examples
{
    /// <summary>A report host's part: parse a TRAX JSON file, print the form list and the values per test.</summary>
    public static class WelmeVio
    {
        public static int Run(string[] args)
        {
            ITRAXDataParser parser = new PRILELIXManagedTRAXParser();
            parser.ParseJSONData(File.ReadAllText(args[0]));
            Console.WriteLine("Forms: " + parser.CreateFormList(0));
            Console.WriteLine("Tested " + parser.GetCondtitionData(0) + " by " + parser.GetCondtitionData(5) + ", asset " + parser.GetAssetData(1));
            for (int w = 0; w < parser.GetNumWindings(); w++)
                Console.WriteLine("Winding " + w + ": " + parser.GetWindingData(w, 0) + ", taps " + parser.GetWindingData(w, 1));
            // A file without measurements still ends with 0, after the forms and windings have
            // been printed.
            if (!parser.FileHasMeasurements())
            {
                Console.WriteLine("No measurements in the file.");
                return 0;
            }
            // Group 6 bounds the TTR rows and group 5 the WRM rows. The column indices in these
            // loops are used only as their printed labels name them.
            for (int t = 0; t < parser.GetNumTests(6, 0); t++)
                Console.WriteLine("TTR tap " + parser.GetTTRData(0, t, 0) + " (" + parser.GetTTRData(0, t, 1) + " V): ratio " + parser.GetTTRData(0, t, 6) + ", error " + parser.GetTTRData(0, t, 4) + " %");
            for (int t = 0; t < parser.GetNumTests(5, 0); t++)
                Console.WriteLine("WRM tap " + parser.GetWRMData(0, t, 0) + " " + parser.GetWRMData(0, t, 5) + ": " + parser.GetWRMData(0, t, 6) + " ohm at " + parser.GetWRMData(0, t, 1) + " A");
            return 0;
        }
    }
}
