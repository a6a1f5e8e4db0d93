/*
 * Holds the same fields as Core except type, adding nullable nominalVoltagePrim and
 * nominalVoltageSec; numeric values stay null when absent, and label, notes and accuracyClass are
 * free text.
 */
namespace WelmeVio
{
    public class Sec
    {
        public int? taps { get; set; }
        public string label { get; set; }
        public float? burden { get; set; }
        public float? nominalCurrentPrim { get; set; }
        public float? nominalVoltagePrim { get; set; }
        public string notes { get; set; }
        public float? fsAlf { get; set; }
        public float? nominalCurrentSec { get; set; }
        public float? nominalVoltageSec { get; set; }
        public string accuracyClass { get; set; }
    }
}
