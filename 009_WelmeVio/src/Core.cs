/*
 * Holds a core description: taps and type as nullable ints, ratings as nullable floats, and label,
 * notes and accuracyClass as free text.
 */
namespace WelmeVio
{
    public class Core
    {
        public int? taps { get; set; }
        public int? type { get; set; }
        public string label { get; set; }
        public float? burden { get; set; }
        public float? nominalCurrentPrim { get; set; }
        public string notes { get; set; }
        public float? fsAlf { get; set; }
        public float? nominalCurrentSec { get; set; }
        public string accuracyClass { get; set; }
    }
}
