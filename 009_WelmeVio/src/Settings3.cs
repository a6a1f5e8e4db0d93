/*
 * Holds DeMag options: nullable generator and startCurrent values.
 */
namespace WelmeVio
{
    public class Settings3
    {
        public float? generator { get; set; }
        public float? startCurrent { get; set; }
    }
}
