/*
 * Number parsing for the curve helpers: plain values, and values written with a unit or a percent
 * sign after them ("80 %", "1200A").
 */
namespace PelneRix
{
    public static class MegSupplemental
    {
        public static double DoubleTryParse(string s)
        {
            return mg.DoubleTryParse(s);
        }

        public static double DoubleTryParseUnits(string s)
        {
            return mg.DoubleTryParse(mg.StripToNum(s));
        }
    }
}
