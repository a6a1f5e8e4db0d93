/*
 * Holds nullable reference and object temperatures plus a showObjTemp display flag, used by Wrm.
 */
namespace WelmeVio
{
    public class Settings2
    {
        public float? refTemp { get; set; }
        public float? objectTemp { get; set; }
        public bool showObjTemp { get; set; }
    }
}
