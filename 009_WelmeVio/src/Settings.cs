/*
 * Holds Ttr settings: option codes kept as nullable floats, column-visibility and mode flags as
 * bools defaulting to false, and nested graph and filter objects that may be null.
 */
namespace WelmeVio
{
    public class Settings
    {
        public float? standard { get; set; }
        public float? testObjectType { get; set; }
        public float? resultsSortOrder { get; set; }
        public float? voltage { get; set; }
        public float? frequency { get; set; }
        public bool isTestModeColumnVisible{ get; set; }
        /// <summary>
        /// FrequenciesGraphSettings and TipupGraphSettings are separate nested objects, so readers
        /// must handle null when either is not assigned.
        /// </summary>
        public FrequenciesGraphSettings frequenciesGraphSettings { get; set; }
        public bool isWattsPColumnVisible{ get; set; }
        public bool isVDFColumnVisible{ get; set; }
        public bool isLColumnVisible{ get; set; }
        public bool isTdPfDfProcentColumnVisible{ get; set; }
        public TipupGraphSettings tipupGraphSettings { get; set; }
        public float? testMode { get; set; }
        public float? testTypeMask { get; set; }
        public float? temperature { get; set; }
        public bool alternatingTaps { get; set; }
        public float? dfrTestVoltage { get; set; }
        public bool isCColumnVisible { get; set; }
        /// <summary>
        /// ColumnsFilter is an empty class, so this property carries nothing beyond being set or
        /// null.
        /// </summary>
        public ColumnsFilter columnsFilter { get; set; }
        public bool autostop  { get; set; }
        public float? numTipupSteps { get; set; }
    }
}
