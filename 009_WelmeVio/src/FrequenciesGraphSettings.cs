/*
 * Holds a single nullable float, leftAxisType, referenced from Settings.
 */
namespace WelmeVio
{
    public class FrequenciesGraphSettings
    {
        public float? leftAxisType { get; set; }
    }
}
