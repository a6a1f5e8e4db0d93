/*
 * Holds one Wrm result, pairing Data2 readings with tap, winding configuration, version details
 * and Calculated4 values.
 */
namespace WelmeVio
{
    public class Result2
    {
        public Data2 data { get; set; }
        public TapId2 tapId { get; set; }
        public WindingConfigurationId2 windingConfigurationId { get; set; }
        public VersionInformation2 versionInformation { get; set; }
        public Calculated4 calculated { get; set; }
    }
}
