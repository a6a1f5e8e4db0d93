/*
 * Holds ShortCircuitImp setup parameters, with a tapInfo list of TapInfo pairs of winding index
 * and tap index.
 */
using System.Collections.Generic;

namespace WelmeVio
{
    public class TapInfo
    {
        public float? windingIndex { get; set; }
        public float? tapIndex { get; set; }
    }

    public class Setup4
    {
        public float? standard { get; set; }
        public float? testFrequency { get; set; }
        public float? testCurrent { get; set; }
        public float? fromIndex { get; set; }
        public float? testIndex { get; set; }
        public float? toIndex { get; set; }
        public float? testObjectType { get; set; }
        /// <summary>
        /// tapInfo may be null or empty, and each entry's windingIndex and tapIndex can themselves
        /// be null.
        /// </summary>
        public List<TapInfo> tapInfo { get; set; }
        public float? resultsSortOrder { get; set; }
        public bool alternatingTaps { get; set; }
    }
}
