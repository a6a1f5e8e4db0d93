/*
 * Gives each test a fresh folder for MTOConfig.xml and MTODemag.xml, deleted with its contents
 * after the test. The tests expect bRead to create a missing config with defaults, values saved
 * with bWrite to be read back, including a percent string and a folder path holding XML's special
 * characters, the demag file to be created with its default current steps, and a config in a
 * folder that does not exist to fail with a message.
 */
using System;
using System.IO;
using DorroNix;
using Xunit;

namespace Tests
{
    // Job 3: clsConfig reads and writes MTOConfig.xml and MTODemag.xml.
    public class ConfigTests : IDisposable
    {
        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "cfg" + Guid.NewGuid().ToString("N"));

        public ConfigTests()
        {
            Directory.CreateDirectory(m_strDir);
        }

        public void Dispose()
        {
            Directory.Delete(m_strDir, true);
        }

        [Fact]
        public void MissingConfigIsCreatedWithDefaultsAndEditsSurviveARead()
        {
            clsConfig cfg = new clsConfig { CmdDataFilePath = m_strDir };
            Assert.True(cfg.bRead(), cfg.m_strErr);
            Assert.True(File.Exists(Path.Combine(m_strDir, "MTOConfig.xml")));
            Assert.Equal(clsConfig.c_strDefTCPAddr, cfg.m_strTCPAddr);
            Assert.Equal(clsConfig.c_iDefPort, cfg.m_iPort);

            cfg.m_strTCPAddr = "127.0.0.1";
            cfg.m_iPort = 8080;
            // The level is written as a percent string and is expected back as the number 99.9 in
            // m_dStabLevelPct.
            cfg.m_strResStabLevelPct = "99.9%";
            Assert.True(cfg.bWrite(), cfg.m_strErr);

            clsConfig cfg2 = new clsConfig { CmdDataFilePath = m_strDir };
            Assert.True(cfg2.bRead(), cfg2.m_strErr);
            Assert.Equal("127.0.0.1", cfg2.m_strTCPAddr);
            Assert.Equal(8080, cfg2.m_iPort);
            Assert.Equal(99.9, cfg2.m_dStabLevelPct, 6);

            // a newer program rewrites the file, keeping a folder whose name holds XML's special characters
            cfg2.m_strFolderCalibVerif = @"C:\R&D\<calib>";
            Assert.True(cfg2.bWrite(), cfg2.m_strErr);
            clsConfig cfg3 = new clsConfig { CmdDataFilePath = m_strDir, m_strProgVersion = "2.0" };
            Assert.True(cfg3.bRead(), cfg3.m_strErr);
            // cfg4 reads the file as cfg3 left it, so the path is checked after a second read
            // under version 2.0.
            clsConfig cfg4 = new clsConfig { CmdDataFilePath = m_strDir, m_strProgVersion = "2.0" };
            Assert.True(cfg4.bRead(), cfg4.m_strErr);
            Assert.Equal(@"C:\R&D\<calib>", cfg4.m_strFolderCalibVerif);
        }

        [Fact]
        public void MissingDemagConfigIsCreatedWithTheDefaultSteps()
        {
            clsConfig cfg = new clsConfig { CmdDataFilePath = m_strDir };
            // After reading, writing the demag settings must leave MTODemag.xml in the folder.
            Assert.True(cfg.bRead_demag(), cfg.m_strErr);
            Assert.True(cfg.bWrite_demag(), cfg.m_strErr);
            Assert.True(File.Exists(Path.Combine(m_strDir, "MTODemag.xml")));

            string[] straLevels, straCtrl;
            // From 1 A down: the 210/3XX column has a level for every step, the 250 column ends at 0.01 A.
            Assert.True(cfg.bGet_demag_current_levels(eMTOType.MTO_3XX, "1.0", out straLevels, out straCtrl));
            // From 1.0 A the 3XX list holds 16 levels, the first -1.0 with control MH.
            Assert.Equal(16, straLevels.Length);
            Assert.Equal("-1.0", straLevels[0]);
            Assert.Equal("MH", straCtrl[0]);
            Assert.True(cfg.bGet_demag_current_levels(eMTOType.MTO_250, "1.0", out straLevels, out straCtrl));
            // For the 250 the list stops after 9 levels, the last being -0.01 A.
            Assert.Equal(9, straLevels.Length);
            Assert.Equal("-0.01", straLevels[8]);
            // A start level given as a negative current counts by its size.
            Assert.True(cfg.bGet_demag_current_levels(eMTOType.MTO_3XX, "-1.0", out straLevels, out straCtrl));
            Assert.Equal(16, straLevels.Length);
        }

        [Fact]
        public void AConfigThatCannotBeCreatedIsReported()
        {
            // The missing subfolder is never created, so bRead cannot create the config and must
            // fail with a non-empty m_strErr.
            clsConfig cfg = new clsConfig { CmdDataFilePath = Path.Combine(m_strDir, "missing") };
            Assert.False(cfg.bRead());
            Assert.NotEqual("", cfg.m_strErr);
        }
    }
}
