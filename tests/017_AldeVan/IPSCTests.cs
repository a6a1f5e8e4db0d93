/*
 * Drives the IPSC class over a serial port name that clsIPSCDevice also answers on. It checks that
 * reading the IPSC properties queries the device for versions and settings, and that a settings
 * write the device refuses is reported in Status and leaves the device's stored settings as they
 * were.
 */
using AldeVan;
using IPSCDevice;
using Xunit;

namespace Tests
{
    // IPSC over the serial line to the controller stand-in (stubs/IPSCDevice).
    public class IPSCTests
    {
        [Fact]
        public void ReadsVersionsAndSettingsAndACommandErrFailsTheCall()
        {
            // The device is started before IPSC touches the port, and it is stopped in the finally
            // block so that a failed assertion does not leave it running.
            clsIPSCDevice dev = new clsIPSCDevice("/dev/ttyUSB57");
            dev.vStart();
            try
            {
                IPSC ipsc = new IPSC { PortName = "/dev/ttyUSB57" };
                // Setting BROKEN and then reading WORKING shows that the getter does not just hand
                // back the value that was set.
                ipsc.PortStatus = IPSC.IPSCPortStatus.BROKEN;
                Assert.Equal(IPSC.IPSCPortStatus.WORKING, ipsc.PortStatus);
                Assert.Equal("1.4", ipsc.IPSC_FW_Version);
                Assert.Equal("B", ipsc.IPSC_HW_Version);
                Assert.Equal(IPSC.IPSCInternExtern.INTERNAL, ipsc.InternExtern);

                // The four comma-separated fields are read back: the first gives the name and the
                // second the serial, and a last field of "1" reads back as "240 VAC".
                ipsc.IPSC_Settings = "MWA250,SN0042,02/03/2024,1";
                Assert.Equal("Success", ipsc.Status);
                Assert.Equal("MWA250", ipsc.IPSC_NAME);
                Assert.Equal("SN0042", ipsc.IPSC_SN);
                Assert.Equal("240 VAC", ipsc.IPSC_VSel);

                // The controller refuses settings without four fields with COMMAND_ERR.
                ipsc.IPSC_Settings = "MWA250";
                // After the refused write the device still holds the earlier four-field string.
                Assert.Equal("GET_SETTINGS Command Failed!", ipsc.Status);
                Assert.Equal("MWA250,SN0042,02/03/2024,1", dev.m_strSettings);
            }
            finally
            {
                dev.vStop();
            }
        }
    }
}
