/*
 * Holds one set of measured values for a Result or TestResult4, with an optional curveData list of
 * CurveData points; every scalar is nullable.
 */
using System.Collections.Generic;

namespace WelmeVio
{
    public class Data
    {
        public List<CurveData> curveData { get; set; }
        public float? voltage { get; set; }
        public float? voltage2 { get; set; }
        public float? phase { get; set; }
        public float? current { get; set; }
        public float? vsBefore { get; set; }
        public float? vsAfter { get; set; }
        public float? vsMax { get; set; }
        public float? time { get; set; }
    }
}
