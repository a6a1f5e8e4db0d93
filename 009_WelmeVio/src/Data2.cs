/*
 * Holds measured values for Result2; the nullable floats may be absent, while oltcContinuityOk
 * defaults to false.
 */
namespace WelmeVio
{
    public class Data2
    {
        public float? current { get; set; }
        public float? voltage { get; set; }
        public float? voltage2 { get; set; }
        public float? delta { get; set; }
        public float? delta2 { get; set; }
        public bool oltcContinuityOk { get; set; }
    }
}
