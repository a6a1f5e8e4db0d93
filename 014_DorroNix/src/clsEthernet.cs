/*
 * Holds fixed IPv4 addressing values for devices on the 169.254.1.x link-local subnet, both as
 * single octets and as dotted strings; the class has no state or methods.
 */
using System;

namespace DorroNix
{
    public class clsEthernet
    {
        /// <summary>
        /// These three octets match the prefix of each 169.254.1.x string below, so changing one
        /// leaves them out of step.
        /// </summary>
        public const Byte c_bytIPAddrByte1 = 169;
        public const Byte c_bytIPAddrByte2 = 254;
        public const Byte c_bytIPAddrByte3 = 1;
        /// <summary>
        /// The PC (80-100), MTO (1-10), TTR (111-120) and top panel (121-130) ranges and the MWA
        /// value 131 do not overlap.
        /// </summary>
        public const Byte c_bytMinEnetPC = 80;
        public const Byte c_bytMaxEnetPC = 100;
        public const Byte c_bytMinEnetMTO = 1;
        public const Byte c_bytMaxEnetMTO = 10;
        public const Byte c_bytMinEnetTTR = 111;
        public const Byte c_bytMaxEnetTTR = 120;
        public const Byte c_bytEnetMWA = 131;
        public const Byte c_bytMinEnetTopPanel = 121;
        public const Byte c_bytMaxEnetTopPanel = 130;
        /// <summary>
        /// These repeat the Byte octets above as int, so both sets must be kept equal.
        /// </summary>
        public const int c_iIPByte1 = 169;
        public const int c_iIPByte2 = 254;
        public const int c_iIPByte3 = 1;
        public const int c_iMinIPByte4 = 50;
        public const int c_iMTO201TopIPAddr = 11;
        public const string c_strMTO210IPAddr = "169.254.1.1";
        public const string c_strMTO300IPAddr = "169.254.1.2";
        public const string c_strMTO330IPAddr = "169.254.1.3";
        public const string c_strMTO250IPAddr = "169.254.1.4";
        public const string c_strMWAAddr = "169.254.1.5";
        public const string c_strOldIPAddr = "203.0.113.1";
        public const string c_strTCPAddrTopPanelServer210Def = "169.254.1.21";
        public const string c_strTCPAddrTopPanelServer250Def = "169.254.1.22";
    }
}
