/*
 * Identifies a tap by nullable index and winding plus a manual flag, shared by Result4 and
 * Result5.
 */
namespace WelmeVio
{
    public class TapId5
    {
        public float? index { get; set; }
        public bool manual { get; set; }
        public float? winding { get; set; }
    }
}
