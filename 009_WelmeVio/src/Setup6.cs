/*
 * Holds Magbal setup parameters: nullable codes, indices and test voltage, plus an alternatingTaps
 * flag false by default.
 */
namespace WelmeVio
{
    public class Setup6
    {
        public float? standard { get; set; }
        public float? fromIndex { get; set; }
        public float? testIndex { get; set; }
        public float? testObjectType { get; set; }
        public float? testVoltage { get; set; }
        public float? resultsSortOrder { get; set; }
        public bool alternatingTaps { get; set; }
    }
}
