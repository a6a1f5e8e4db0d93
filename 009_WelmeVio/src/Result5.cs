/*
 * Holds one Frsl result shaped like Result4 but with Data5, VersionInformation6 and
 * WindingConfigurationId5, reusing TapId5 and Calculated2.
 */
namespace WelmeVio
{
    public class Result5
    {
        public Data5 data { get; set; }
        public VersionInformation6 versionInformation { get; set; }
        public WindingConfigurationId5 windingConfigurationId { get; set; }
        public TapId5 tapId { get; set; }
        public float? frequency { get; set; }
        public Calculated2 calculated { get; set; }
    }
}
