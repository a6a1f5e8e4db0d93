/*
 * Reads the calibration block from the simulator with clsEEPROM.iRead, writes it to a text file
 * named after the serial number, and reads that file into a new instance to compare.
 */
using System;
using System.IO;
using DorroNix;
using PelroTo;
using Xunit;

namespace Tests
{
    // Job: clsEEPROM reads the calibration values from the instrument and keeps them in its file.
    public class EEPROMTests : PelroToSim
    {
        [Fact]
        public void CalibrationReadFromTheInstrumentIsWrittenToItsFileAndReadBack()
        {
            clsEEPROM eep = Program.clsEEPrm;
            // Firmware use is switched off for this read.
            Program.s_bUseFW = false;
            eep.m_fCalICtrlLevMedHi = 0;   // the instrument's entry is unset: the default applies

            Assert.Equal(eError.ERR_NONE, eep.iRead(0x557));
            Assert.Equal("Sim", eep.m_strSerialNum);
            Assert.Equal(DateTime.Now.ToShortDateString(), eep.m_strCalibDate);
            Assert.Equal(clsEEPROM.c_fCal1ADef, eep.m_fCalICtrlLevMedHi);

            eep.m_fCal2_5V = 2.4987f;
            Assert.True(eep.bWrite_file(m_strDir), eep.m_strErrMsg);
            // The file name carries the serial number the simulator returned, "Sim".
            string strFile = Path.Combine(m_strDir, "MTO EEPROM Sim.txt");
            // Each value is a name=value line; 2.4987f is written with seven decimals.
            Assert.Contains("VoltGainCorrFact2.5V=2.4987000", File.ReadAllLines(strFile));

            clsEEPROM eepFile = new clsEEPROM();
            Assert.True(eepFile.bRead_file(strFile));
            Assert.Equal("Sim", eepFile.m_strSerialNum);
            // An exact float comparison holds because the seven-decimal text parses back to the
            // same float.
            Assert.Equal(2.4987f, eepFile.m_fCal2_5V);
            Assert.Equal(eep.m_strCalibDate, eepFile.m_strCalibDate);
        }
    }
}
