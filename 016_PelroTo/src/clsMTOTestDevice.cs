namespace PelroTo
{
    /// <summary>
    /// Test parts of a heat run (1-based, as m_iTestPart) and the relay index for no relay.
    /// </summary>
    public class clsMTOTestDevice
    {
        public const int NO_UTILITY_SIDE = 1;
        public const int MAIN_BUSHINGS = 2;
        public const int TAP_CHANGER = 3;

        public const ushort c_uNoRlyIndex = clsTestData.c_uInvalidRelayIndex;
    }
}
