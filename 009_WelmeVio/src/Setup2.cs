/*
 * Holds Wrm setup parameters; indices, test current, stability target and time, and generator
 * selection are nullable floats, while alternatingTaps and autostop are bools defaulting to false.
 */
namespace WelmeVio
{
    public class Setup2
    {
        public float? standard { get; set; }
        public float? testCurrent { get; set; }
        public float? fromIndex { get; set; }
        public float? testIndex { get; set; }
        public float? targetStability { get; set; }
        public float? stabilityTime { get; set; }
        public float? testObjectType { get; set; }
        public float? resultsSortOrder { get; set; }
        public bool alternatingTaps { get; set; }
        public float? dcGenerator { get; set; }
        public float? toIndex { get; set; }
        public bool autostop { get; set; }
    }
}
