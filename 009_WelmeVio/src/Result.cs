/*
 * Holds one Ttr result: its Data readings, version details, winding configuration and tap
 * identifiers, plus Calculated5 values.
 */
namespace WelmeVio
{
    public class Result
    {
        public Data data { get; set; }
        public VersionInformation versionInformation { get; set; }
        public WindingConfigurationId windingConfigurationId { get; set; }
        public TapId tapId { get; set; }
        public Calculated5 calculated { get; set; }
    }
}
