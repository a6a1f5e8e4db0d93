/*
 * Identifies a tap for Result by nullable index and winding plus a manual flag.
 */
namespace WelmeVio
{
    public class TapId
    {
        public float? index { get; set; }
        public bool manual { get; set; }
        public float? winding { get; set; }
    }
}
