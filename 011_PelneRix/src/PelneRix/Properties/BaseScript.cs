/*
 * VBScript that CurveInterpreter puts around every curve script. BaseCurveScript is the body of
 * the class BaseScript, reached from a curve script as g. SetMinMaxModule adds the subs a curve
 * script calls to append points to Parms.MinCurve and Parms.MaxCurve.
 */
namespace PelneRix.Properties
{
    public static class BaseScript
    {
        public static string BaseCurveScript =>
            "Public Function Trim(s)\r\n" +
            "  Trim = LTrim(RTrim(s))\r\n" +
            "End Function\r\n";

        public static string SetMinMaxModule =>
            "Sub AddMinPoint(x, y)\r\n" +
            "  Parms.MinCurve(Parms.NumMinPoints).X = x\r\n" +
            "  Parms.MinCurve(Parms.NumMinPoints).Y = y\r\n" +
            "  Parms.NumMinPoints = Parms.NumMinPoints + 1\r\n" +
            "End Sub\r\n" +
            "Sub AddMaxPoint(x, y)\r\n" +
            "  Parms.MaxCurve(Parms.NumMaxPoints).X = x\r\n" +
            "  Parms.MaxCurve(Parms.NumMaxPoints).Y = y\r\n" +
            "  Parms.NumMaxPoints = Parms.NumMaxPoints + 1\r\n" +
            "End Sub\r\n";
    }
}
