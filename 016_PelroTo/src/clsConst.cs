namespace PelroTo
{
    /// <summary>
    /// Settling delays before an ADC read, in milliseconds.
    /// </summary>
    public class clsConst
    {
        public int CurrentAdcReadDelay
        {
            get { return 100; }
        }

        public int VoltageAdcReadDelay
        {
            get { return 100; }
        }
    }
}
