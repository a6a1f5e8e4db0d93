/*
 * Holds three nullable voltage readings for Result6, with no current or phase.
 */
namespace WelmeVio
{
    public class Data6
    {
        public float? voltage { get; set; }
        public float? voltage2 { get; set; }
        public float? voltage3 { get; set; }
    }
}
