/*
 * Holds ContactResistance options: the flags continousMode, r2 and showObjTemp default to false,
 * while generator, current, temperatures, material, coefficient and timing values are nullable
 * floats.
 */
namespace WelmeVio
{
    public class Settings4
    {
        public bool continousMode { get; set; }
        public bool r2 { get; set; }
        public float? generator { get; set; }
        public float? testCurrent { get; set; }
        public bool showObjTemp { get; set; }
        public float? objectTemp { get; set; }
        public float? refTemp { get; set; }
        public float? material { get; set; }
        public float? customCoeff { get; set; }
        public float? avg { get; set; }
        public float? integration { get; set; }
        public float? update { get; set; }
    }
}
