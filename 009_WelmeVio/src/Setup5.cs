/*
 * Holds Frsl setup parameters: nullable codes, indices, test frequency and current, a refX value,
 * a uuid string, and an alternatingTaps flag that defaults to false.
 */
namespace WelmeVio
{
    public class Setup5
    {
        public float? standard { get; set; }
        public float? testFrequency { get; set; }
        public float? testCurrent { get; set; }
        public string uuid { get; set; }
        public float? refX { get; set; }
        public float? fromIndex { get; set; }
        public float? testIndex { get; set; }
        public float? toIndex { get; set; }
        public float? resultsSortOrder { get; set; }
        public bool alternatingTaps { get; set; }
        public float? testObjectType { get; set; }
    }
}
