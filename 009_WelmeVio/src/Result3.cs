/*
 * Holds one Excitation result: tap and winding identifiers, version details, Data3 readings and
 * Calculated10 values.
 */
namespace WelmeVio
{
    public class Result3
    {
        public TapId3 tapId { get; set; }
        public WindingConfigurationId3 windingConfigurationId { get; set; }
        public VersionInformation4 versionInformation { get; set; }
        public Data3 data { get; set; }
        public Calculated10 calculated { get; set; }
    }
}
