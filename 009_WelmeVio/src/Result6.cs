/*
 * Holds one Magbal result: Data6 readings, version details and winding configuration, with no tap
 * identifier.
 */
namespace WelmeVio
{
    public class Result6
    {
        public Data6 data { get; set; }
        public VersionInformation7 versionInformation { get; set; }
        public WindingConfigurationId6 windingConfigurationId { get; set; }
    }
}
