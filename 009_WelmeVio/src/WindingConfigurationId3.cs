/*
 * Used by Result3; it adds manualUuid, drops toWinding, and makes impedanceNameplate a nullable
 * bool so that value can be absent.
 */
namespace WelmeVio
{
    public class WindingConfigurationId3
    {
        public string manualUuid { get; set; }
        public string config { get; set; }
        public float? coreLeg { get; set; }
        public float? fromWinding { get; set; }
        public float? source { get; set; }
        public bool? impedanceNameplate { get; set; }
    }
}
