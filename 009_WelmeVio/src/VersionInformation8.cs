/*
 * Holds version details for Result7, including fpga; calibrateDate and time are untyped object
 * values beside their string counterparts.
 */
namespace WelmeVio
{
    public class VersionInformation8
    {
        public object calibrateDate { get; set; }
        public string calibrateDateStr { get; set; }
        public object time { get; set; }
        public string timeStr { get; set; }
        public string fpga { get; set; }
        public string swVersion { get; set; }
        public string serial { get; set; }
    }
}
