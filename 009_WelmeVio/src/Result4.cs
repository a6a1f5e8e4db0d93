/*
 * Holds one ShortCircuitImp result with Data4 readings, identifiers, a nullable frequency and
 * Calculated2 values; Result5 shares its TapId5 and Calculated2 types.
 */
namespace WelmeVio
{
    public class Result4
    {
        public Data4 data { get; set; }
        public VersionInformation5 versionInformation { get; set; }
        public WindingConfigurationId4 windingConfigurationId { get; set; }
        public TapId5 tapId { get; set; }
        public float? frequency { get; set; }
        public Calculated2 calculated { get; set; }
    }
}
