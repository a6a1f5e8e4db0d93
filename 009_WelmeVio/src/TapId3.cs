/*
 * Identifies a tap for Result3 by nullable index and winding, a manual flag and a manualUuid
 * string.
 */
namespace WelmeVio
{
    public class TapId3
    {
        public float? index { get; set; }
        public bool manual { get; set; }
        public string manualUuid { get; set; }
        public float? winding { get; set; }
    }
}
