using DorroNix;
using IPSCDevice;
using Xunit;

namespace Tests
{
    // Job 6: clsMWA finds the IPSC controller (the stand-in in stubs/IPSCDevice, on a
    // pseudo-terminal linked as /dev/ttyUSB57) with its own port search and switches the MTO.
    public class MWATests
    {
        [Fact]
        public void FindsTheControllerAndSwitchesTheMTOAndBeacon()
        {
            clsIPSCDevice dev = new clsIPSCDevice("/dev/ttyUSB57");
            dev.vStart();
            try
            {
                clsMWA mwa = new clsMWA(false);
                Assert.Equal(clsMWA.eMWAConnSts.CONNECTED, mwa.eTurn_on_MTO());
                Assert.Equal("MTO", dev.m_strMuxState);
                Assert.Equal(clsMWA.eMWAOnOffSts.ON, mwa.eIs_MWA_MTO_on());
                Assert.True(mwa.bToggle_beacon(true));
                Assert.True(dev.m_bBeaconOn);
                Assert.Equal(clsMWA.eMWAOnOffSts.ON, mwa.eGet_beacon_state());
                Assert.Equal(clsMWA.eMWAInterlockSts.IN, mwa.eGet_interlock_status());
                // Turning the MTO off returns the mux to NONE and the on/off query to OFF.
                Assert.Equal(clsMWA.eMWAConnSts.CONNECTED, mwa.eTurn_off_MTO());
                Assert.Equal("NONE", dev.m_strMuxState);
                Assert.Equal(clsMWA.eMWAOnOffSts.OFF, mwa.eIs_MWA_MTO_on());
            }
            finally
            {
                dev.vStop();
            }
        }

        [Fact]
        public void AMissingInterlockReadsOut()
        {
            clsIPSCDevice dev = new clsIPSCDevice("/dev/ttyUSB57");
            // The interlock flag has to be cleared before vStart for the controller to report it
            // as out.
            dev.m_bInterlockOk = false;
            dev.vStart();
            try
            {
                Assert.Equal(clsMWA.eMWAInterlockSts.OUT, new clsMWA(false).eGet_interlock_status());
            }
            finally
            {
                dev.vStop();
            }
        }

        [Fact]
        public void WithoutTheControllerNothingIsFound()
        {
            // Mono resolves the modem-line call once per process: map it before any port opens.
            clsIPSCDevice.vMap_modem_lines();
            clsMWA mwa = new clsMWA(false);
            // With no controller answering, both queries give ERROR, not OFF or OUT.
            Assert.Equal(clsMWA.eMWAOnOffSts.ERROR, mwa.eIs_MWA_MTO_on());
            Assert.Equal(clsMWA.eMWAInterlockSts.ERROR, mwa.eGet_interlock_status());
        }
    }
}
