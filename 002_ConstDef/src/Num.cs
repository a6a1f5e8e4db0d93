/*
 * Numeric constants: a 16-bit identifier and a synch schema minimum and maximum, both 183.
 */
namespace ConstDef
{
    public class Num
    {
        public const System.UInt16 PRILELIX_ID_PRILELIX_AUTOMATION_CLSID = 65534;
        public const int PRILELIX_MIN_SYNCH_SCHEMA = 183;
        public const int PRILELIX_MAX_SYNCH_SCHEMA = 183;
    }
}
