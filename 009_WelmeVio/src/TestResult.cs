/*
 * Defines TestResult4, the DeMag result entry, with its VersionInformation3 and CurveData parts;
 * several readings appear both directly on it and in its nested Data object.
 */
using System.Collections.Generic;

namespace WelmeVio
{
    public class VersionInformation3
    {
        /// <summary>
        /// time and calibrateDate are untyped object values, so readers must check their runtime
        /// type before use.
        /// </summary>
        public object time { get; set; }
        public string timeStr { get; set; }
        public string swVersion { get; set; }
        public string fpga { get; set; }
        public string serial { get; set; }
        public object calibrateDate { get; set; }
        public string calibrateDateStr { get; set; }
    }

    public class CurveData
    {
        public float? current { get; set; }
        public float? energy { get; set; }
    }

    public class TestResult4
    {
        public float? H { get; set; }
        public List<CurveData> curveData { get; set; }
        public float? current { get; set; }
        public float? vsBefore { get; set; }
        public float? vsAfter { get; set; }
        public float? vsMax { get; set; }
        /// <summary>
        /// time here is a nullable long, unlike the nullable float time in Data, so the two need
        /// conversion before being compared or copied.
        /// </summary>
        public long? time { get; set; }
        public VersionInformation3 versionInformation { get; set; }
        public Data data { get; set; }
        public string uuid { get; set; }
        public string comment { get; set; }
        public string connection { get; set; }
        public Calculated calculated { get; set; }
    }
}
