/*
 * Runs clsDataFile on top of the PelroToSim setup. A data file filled from a command file is
 * written with bWrite and then bSetup_data_files, and the tests read the Data.xml, DataReady.txt
 * and MTOData folder this leaves. The first test uses the ResMeas sample command file and one
 * validated H reading. The second checks which EEPROM factor lands in each CalibData entry for an
 * MTO-250.
 */
using System;
using System.IO;
using System.Xml;
using DorroNix;
using PelroTo;
using Xunit;

namespace Tests
{
    // Job: clsDataFile writes the results to Data.xml, its backup in MTOData, and DataReady.txt.
    public class DataFileTests : PelroToSim
    {
        [Fact]
        public void ResultsGoToDataXmlThenDataReadySignalsTheHost()
        {
            // The sample folder is found four levels above the test output folder, under
            // 016_PelroTo.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "016_PelroTo", "sample", "ResMeas", "Command.xml"),
                Path.Combine(m_strDir, "Command.xml"));
            clsCmdFile cf = new clsCmdFile(m_strDir);
            Assert.True(cf.bRead());

            // as frmExtTest sets up its data file and saves a reading of the first phase
            clsDataFile df = new clsDataFile(cf.m_iNumTaps, 0, m_strDir);
            df.m_clsCF = cf;
            df.m_iSeqNum = cf.m_iSequenceNum;
            df.m_easStatus = clsDataFile.eActionStatus.COMLETE;
            df.m_strConnH = cf.m_strHWinding;
            df.m_strConnX = cf.m_strXWinding;
            clsTapData td = df.m_clsaTapData[0];
            td.m_strDateTime = DateTime.Now.ToString();
            td.m_dCurrentH = 10.07675;
            td.m_dVH = 0.0317916;
            td.m_dTRH = 0.0031549;
            td.m_eMeasStsH = eMeasurementStatus.MS_GOOD;

            // Both calls must succeed; if one fails, m_strErr carries the reason into the
            // assertion message.
            Assert.True(df.bWrite(), df.m_strErr);
            Assert.True(df.bSetup_data_files(), df.m_strErr);

            XmlDocument xd = new XmlDocument();
            xd.Load(Path.Combine(m_strDir, "Data.xml"));
            Assert.Equal("ResMeas", xd.SelectSingleNode("/MTOData/MTOCommand/Action").InnerText);
            XmlNode xnTRh = xd.SelectSingleNode("/MTOData/Data/Resistance/TRh");
            Assert.Equal("H1-H2", xnTRh["Connection"].InnerText);
            // The value is parsed with the program's own number format, so the check does not
            // depend on the machine's culture.
            Assert.Equal(0.0031549, double.Parse(xnTRh["Value"].InnerText, Program.s_nfiUS));
            // the X winding has no validated reading: its value stays empty
            Assert.Equal("", xd.SelectSingleNode("/MTOData/Data/Resistance/TRx/Value").InnerText);

            // The first line of DataReady.txt is 1 once the data is written.
            Assert.Equal("1", File.ReadAllLines(Path.Combine(m_strDir, "DataReady.txt"))[0]);
            // Exactly one Data*.xml copy lands in MTOData.
            Assert.Single(Directory.GetFiles(Path.Combine(m_strDir, "MTOData"), "Data*.xml"));
        }

        // MTO-250: its EEPROM keeps the 1A and 10A factors in MedLow and MedHi, the 50A one in Hi
        [Fact]
        public void Mto250CalibDataGives1AAnd10AFromTheirOwnFactors()
        {
            // The static Program state is set before the data file is made, so its write sees the
            // MTO-250 model and these three factors.
            Program.s_eMTOModel = eMTOModel.MODEL_MTO_250;
            Program.clsEEPrm.m_fCalICtrlLevMedLow = 1.5f;
            Program.clsEEPrm.m_fCalICtrlLevMedHi = 2.5f;
            Program.clsEEPrm.m_fCalICtrlLevHi = 4.5f;
            clsDataFile df = new clsDataFile(1, 0, m_strDir);
            df.m_clsCF = Program.s_clsCF;

            Assert.True(df.bWrite(), df.m_strErr);
            Assert.True(df.bSetup_data_files(), df.m_strErr);

            XmlDocument xd = new XmlDocument();
            xd.Load(Path.Combine(m_strDir, "Data.xml"));
            // Factors are written with seven decimals: 1.5f gives "1.5000000".
            Assert.Equal("1.5000000", xd.SelectSingleNode("/MTOData/CalibData/Calib1A").InnerText);
            Assert.Equal("2.5000000", xd.SelectSingleNode("/MTOData/CalibData/Calib10A").InnerText);
            Assert.Equal("4.5000000", xd.SelectSingleNode("/MTOData/CalibData/Calib50A").InnerText);
        }
    }
}
