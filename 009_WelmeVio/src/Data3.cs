/*
 * Holds current, voltage, freq and phase as nullable floats for Result3.
 */
namespace WelmeVio
{
    public class Data3
    {
        public float? current { get; set; }
        public float? voltage { get; set; }
        public float? freq { get; set; }
        public float? phase { get; set; }
    }
}
