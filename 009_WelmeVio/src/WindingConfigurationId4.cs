/*
 * Identifies a winding configuration for Result4: a config string, nullable leg, winding and
 * source values, and an impedanceNameplate flag.
 */
namespace WelmeVio
{
    public class WindingConfigurationId4
    {
        public string config { get; set; }
        public float? coreLeg { get; set; }
        public float? fromWinding { get; set; }
        public float? toWinding { get; set; }
        public float? source { get; set; }
        public bool impedanceNameplate { get; set; }
    }
}
