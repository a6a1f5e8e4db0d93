/*
 * Runs clsHWIO with simulation on: clsLibMain.s_clsSim is static and shared, so the constructor
 * installs a fresh simulator with m_iSimulate 1 before each test and Dispose replaces it with a
 * default one afterwards. Register writes, ADC configuration and reads, EEPROM reads and command
 * strings all pass through clsHWIO, and the tests check the counts, responses and simulator flags
 * that come back.
 */
using DorroNix;
using Xunit;

namespace Tests
{
    // Job 1: instrument I/O through clsHWIO with the simulator on.
    public class HWIOSimTests : System.IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own clsHWIO.
        /// </summary>
        private readonly clsHWIO m_io = new clsHWIO();

        public HWIOSimTests()
        {
            clsLibMain.s_clsSim = new clsSimulate();
            clsLibMain.s_clsSim.m_iSimulate = 1;
        }

        public void Dispose()
        {
            clsLibMain.s_clsSim = new clsSimulate();
        }

        [Fact]
        public void RegistersAdcEepromAndCurrentVoltageGoToTheSimulator()
        {
            ushort uInp = 0;
            // 1 A range, 25 V reference gain; DAC at full reference; H side relay.
            Assert.Equal(eError.ERR_NONE, m_io.iSend(clsHWIO.c_uAddr0x310, clsHWIO.c_uCurrentControlMedH | clsHWIO.c_uRefGain, true));
            Assert.Equal(eError.ERR_NONE, m_io.iSend(clsHWIO.c_uAddr0x300, 0x7FFF, true));
            clsLibMain.s_clsSim.vSet_H_X_sides(true, false);
            clsLibMain.s_clsSim.m_uiVPosRlyH = 0x5;
            // Writing the simulator's H-side relay value 0x5 to 0x308 sets up the read of 0x320,
            // which is expected to return 0x40.
            Assert.Equal(eError.ERR_NONE, m_io.iSend(clsHWIO.c_uAddr0x308, 0x5, true));
            Assert.Equal(eError.ERR_NONE, m_io.iRead(clsHWIO.c_uAddr0x320, ref uInp));
            Assert.Equal(0x40, uInp);

            uint uiCnts;
            // Selecting channel 3 and reading data gives counts that the simulator converts back
            // to 1.0 A, matching the 1 A range set above.
            Assert.Equal(eError.ERR_NONE, m_io.iSetADC(RegisterSelect.CONFIG, clsHWIO.c_uChannel3, true));
            Assert.Equal(eError.ERR_NONE, m_io.iReadADC(RegisterSelect.DATA, out uiCnts));
            Assert.Equal(1.0, clsLibMain.s_clsSim.dGet_current(uiCnts), 3);

            float fVal;
            string strVal;
            // The simulator gives the serial number "Sim", but reports the 1 A calibration entry
            // as uninitialised.
            Assert.Equal(eError.ERR_NONE, m_io.iRead_eeprom(eEEPROMData.EEP_SN, out fVal, out strVal));
            Assert.Equal("Sim", strVal);
            Assert.Equal(eError.ERR_EEPROM_UNINITIALIZED, m_io.iRead_eeprom(eEEPROMData.EEP_CAL_1A, out fVal, out strVal));

            uint uiI, uiPosV, uiNegV;
            // With the same gain, the current counts must equal the ADC reading taken above.
            Assert.Equal(eError.ERR_NONE, m_io.iRead_current_voltage(clsHWIO.c_uRefGain, 0, 0x5, 0x6, 0, 0, out uiI, out uiPosV, out uiNegV));
            Assert.Equal(uiCnts, uiI);
            // +0.0318881 V on the H side, 25 V range: (V + 25) * 2^24 / 50
            Assert.Equal((uint)((0.0318881 + 25) * 16777216.0 / 50), uiPosV);
        }

        [Fact]
        public void ADashPrefixedCalibrationConstantIsNotTakenAsUninitialised()
        {
            // 1065353216 is the bit pattern of 1.0f; a lone -1 marks an unset entry
            Assert.Equal(1.0f, clsMConvert.fConvert_long_to_float_bytes("-1065353216"));
            // s_eError is static and set by each conversion, so it is checked straight after every
            // call.
            Assert.Equal(eError.ERR_NONE, clsMConvert.s_eError);
            Assert.Equal(0.0f, clsMConvert.fConvert_long_to_float_bytes("-1"));
            Assert.Equal(eError.ERR_EEPROM_UNINITIALIZED, clsMConvert.s_eError);
        }

        [Fact]
        public void TestSetupRampsTheCurrentAndOpcodeZeroStopsIt()
        {
            // The current control is written before the setup command sends its argument.
            m_io.iSend(clsHWIO.c_uAddr0x310, clsHWIO.c_uCurrentControlMedH, true);
            Assert.Equal(eError.ERR_NONE, m_io.iSend_cmd(clsHWIO.c_strTestSetup, "1"));
            Assert.Equal(eError.ERR_NONE, m_io.iStart_stop_test(true));
            // After two polls the response is expected to carry the ramping current: a prefix, a
            // number and a trailing <br>, parsed with the invariant culture.
            m_io.iPoll_for_all_responses(0);
            m_io.iPoll_for_all_responses(0);
            Assert.StartsWith(clsHWIO.c_strRI_I, m_io.Response);
            double dI = double.Parse(m_io.Response.Substring(clsHWIO.c_strRI_I.Length).Replace("<br>", ""), System.Globalization.CultureInfo.InvariantCulture);
            // A current above 0 and below 1.0 shows the ramp has started but not yet reached the 1
            // A range.
            Assert.True(dI > 0 && dI < 1.0);

            // Opcode 0 is expected to start discharging and end the ramp.
            Assert.Equal(eError.ERR_NONE, m_io.iSend_cmd(clsHWIO.c_strScriptOpcode, 0));
            Assert.True(clsLibMain.s_clsSim.m_bDischarge);
            Assert.False(clsLibMain.s_clsSim.m_bRampingCurrent);
            // The flag is set by hand so that stopping the test can be seen to clear it.
            clsLibMain.s_clsSim.m_bMeasureResistance = true;
            Assert.Equal(eError.ERR_NONE, m_io.iStart_stop_test(false));
            Assert.False(clsLibMain.s_clsSim.m_bMeasureResistance);
        }

        [Fact]
        public void VoltageGainSelectsTheSimulatedRange()
        {
            // 2.5 V range (Ch1 gain) instead of 25 V: (V + 2.5) * 2^24 / 5
            clsLibMain.s_clsSim.vSet_H_X_sides(true, false);
            clsLibMain.s_clsSim.m_uiVPosRlyH = 0x5;
            m_io.iSend(clsHWIO.c_uAddr0x308, 0x5, true);
            m_io.iSend(clsHWIO.c_uAddr0x310, clsHWIO.c_uVoltGain | clsHWIO.c_uCurrentControlLow, true);
            m_io.iSetADC(RegisterSelect.CONFIG, clsHWIO.c_uChannel1, true);
            uint uiCnts;
            m_io.iReadADC(RegisterSelect.DATA, out uiCnts);
            // Worked out: 2.5318881 × 3355443.2 ≈ 8495606.7, truncated to 8495606 counts.
            Assert.Equal((uint)((0.0318881 + 2.5) * 16777216.0 / 5), uiCnts);
        }
    }
}
