/*
 * Identifies a tap for Result2 by nullable index and winding plus a manual flag.
 */
namespace WelmeVio
{
    public class TapId2
    {
        public float? index { get; set; }
        public bool manual { get; set; }
        public float? winding { get; set; }
    }
}
