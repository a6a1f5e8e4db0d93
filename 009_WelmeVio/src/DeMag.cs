/*
 * Groups Settings3 options, a list of TestResult4 entries and a Comment10.
 */
using System.Collections.Generic;

namespace WelmeVio
{
    public class DeMag
    {
        public Settings3 settings { get; set; }
        public List<TestResult4> testResults { get; set; }
        public Comment10 comment { get; set; }
    }
}
