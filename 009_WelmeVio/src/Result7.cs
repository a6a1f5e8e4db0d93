/*
 * Holds one LoadLoss result: Data7 readings, version details, winding and tap identifiers, and
 * Calculated3 values.
 */
namespace WelmeVio
{
    public class Result7
    {
        public Data7 data { get; set; }
        public VersionInformation8 versionInformation { get; set; }
        public WindingConfigurationId7 windingConfigurationId { get; set; }
        public TapId6 tapId { get; set; }
        public Calculated3 calculated { get; set; }
    }
}
