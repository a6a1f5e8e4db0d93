/*
 * Checks the TCP/IP adapter list that MTOPerformanceSetup keeps in a data folder. clsTCPIPConfig
 * turns a legacy comma-separated MTO_TCPIPConfig.txt into MTO_TCPIPConfig.xml, refuses to migrate
 * a file with a bad line, and saves an edited list that a fresh instance reads back. Two tests run
 * the built MTOPerformanceSetup.exe on the folder and check its exit code and the files it leaves:
 * once with -MWA -On against a clsIPSCDevice simulator, once with only the folder argument. Each
 * test gets its own empty temporary folder, created in the constructor and removed with its
 * contents in Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using IPSCDevice;
using MTOPerformanceSetup;
using Xunit;

namespace Tests
{
    public class TCPIPConfigTests : IDisposable
    {
        /// <summary>
        /// Two legacy lines. Going by the assertions on the second one, field two is the quoted
        /// description, field three the registry key, and the last two the original and the new TCP
        /// ACK frequency; the second line's last field is not a number.
        /// </summary>
        private const string c_strLegacy =
            "1,\"Intel(R) Ethernet\",{4D36E972}\\0007,a,b,c,0,1\n" +
            "2,\"Realtek USB GbE\",{4D36E972}\\0012,a,b,c,2,x\n";
        /// <summary>
        /// A GUID in the name gives each test instance its own folder.
        /// </summary>
        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "tcp" + Guid.NewGuid().ToString("N"));

        public TCPIPConfigTests()
        {
            Directory.CreateDirectory(m_strDir);
        }

        public void Dispose()
        {
            // The recursive delete also removes every file the program or the test wrote into the
            // folder.
            Directory.Delete(m_strDir, true);
        }

        /// <summary>
        /// Full path of a file inside this test's folder.
        /// </summary>
        private string strFile(string strName)
        {
            return Path.Combine(m_strDir, strName);
        }

        [Fact]
        public void LegacyTextIsMigratedToXml()
        {
            File.WriteAllText(strFile("MTO_TCPIPConfig.txt"), c_strLegacy);
            // Only the text file exists here, so bRead has to migrate it; afterwards the text file
            // must be gone.
            clsTCPIPConfig cfg = new clsTCPIPConfig(m_strDir);
            Assert.True(cfg.bRead(), cfg.Error);
            Assert.False(File.Exists(strFile("MTO_TCPIPConfig.txt")));

            // The text file was deleted, so a second instance can only get these values from the
            // XML file the migration wrote.
            clsTCPIPConfig cfg2 = new clsTCPIPConfig(m_strDir);
            Assert.True(cfg2.bRead(), cfg2.Error);
            Assert.Equal(2, cfg2.NumChangedAdapters);
            clsTCPIPConfig.AdapterTCPIPInfo ai;
            // Index 1 is the second legacy line, counting from 0.
            Assert.True(cfg2.bGet_adapter_info(out ai, 1));
            Assert.Equal("Realtek USB GbE", ai.strDesc);
            Assert.Equal("{4D36E972}\\0012", ai.strRegKey);
            Assert.Equal(2, ai.iOrigTCPAckFreq);
            Assert.Equal(1, ai.iNewTCPAckFreq);     // "x" does not parse: the default
        }

        [Fact]
        public void AMalformedLineKeepsTheTextFile()
        {
            // One trailing line without the expected fields makes the whole read fail: the error
            // text is set, the text file stays and no XML file is written.
            File.WriteAllText(strFile("MTO_TCPIPConfig.txt"), c_strLegacy + "garbage\n");
            clsTCPIPConfig cfg = new clsTCPIPConfig(m_strDir);
            cfg.bRead();
            Assert.NotEqual("", cfg.Error);
            Assert.True(File.Exists(strFile("MTO_TCPIPConfig.txt")));
            Assert.False(File.Exists(strFile("MTO_TCPIPConfig.xml")));
        }

        [Fact]
        public void EditedListIsSavedWithoutDeletedEntriesAndQueried()
        {
            clsTCPIPConfig cfg = new clsTCPIPConfig(m_strDir);
            Assert.False(cfg.bRead());      // no list yet
            cfg.vAdd_adapter_info(new clsTCPIPConfig.AdapterTCPIPInfo { strDesc = "A", strRegKey = "K1", iOrigTCPAckFreq = 2, iNewTCPAckFreq = 1 });
            cfg.vAdd_adapter_info(new clsTCPIPConfig.AdapterTCPIPInfo { strDesc = "B", strRegKey = "K2", iOrigTCPAckFreq = 0, iNewTCPAckFreq = 1 });
            // A second entry with description A; the reread list below has one entry, found with
            // key K1.
            cfg.vAdd_adapter_info(new clsTCPIPConfig.AdapterTCPIPInfo { strDesc = "A", strRegKey = "dup" });
            // With true the entry for A takes these values, which is how iOrigTCPAckFreq becomes 3
            // in the reread list.
            cfg.vUpdate_adapter_info(new clsTCPIPConfig.AdapterTCPIPInfo { strDesc = "A", strRegKey = "K1", iOrigTCPAckFreq = 3, iNewTCPAckFreq = 1 }, true);
            // With false the entry for B is not saved by bWrite, which leaves one adapter.
            cfg.vUpdate_adapter_info(new clsTCPIPConfig.AdapterTCPIPInfo { strDesc = "B" }, false);
            // An update for a description not in the list adds nothing: bFind_adapter_info below
            // fails for it.
            cfg.vUpdate_adapter_info(new clsTCPIPConfig.AdapterTCPIPInfo { strDesc = "unknown" }, true);
            Assert.True(cfg.bWrite(), cfg.Error);

            clsTCPIPConfig cfg2 = new clsTCPIPConfig(m_strDir);
            Assert.True(cfg2.bRead(), cfg2.Error);
            Assert.Equal(1, cfg2.NumChangedAdapters);
            clsTCPIPConfig.AdapterTCPIPInfo ai = new clsTCPIPConfig.AdapterTCPIPInfo();
            Assert.True(cfg2.bFind_adapter_info(ref ai, "A"));
            Assert.Equal("K1", ai.strRegKey);
            Assert.Equal(3, ai.iOrigTCPAckFreq);
            Assert.False(cfg2.bFind_adapter_info(ref ai, "unknown"));
            // Only one entry remains, so index 1 is out of range and the call returns false.
            Assert.False(cfg2.bGet_adapter_info(out ai, 1));
        }

        [Fact]
        public void MwaOnTurnsTheMTOOnThroughTheController()
        {
            File.WriteAllText(strFile("MTO_TCPIPConfig.txt"), c_strLegacy);
            // The simulated controller is started before the helper runs and stopped in finally,
            // also when an assertion throws.
            clsIPSCDevice dev = new clsIPSCDevice("/dev/ttyUSB57");
            dev.vStart();
            try
            {
                // The folder is quoted so a temporary path with spaces stays one argument.
                ProcessStartInfo psi = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MTOPerformanceSetup.exe"),
                                                            "\"" + m_strDir + "\" -MWA -On");
                // Setting EnvironmentVariables on the start info requires UseShellExecute to be
                // false.
                psi.UseShellExecute = false;
                // The helper opens the pseudo-terminal from its own process (see clsIPSCDevice).
                psi.EnvironmentVariables["MONO_CONFIG"] = clsIPSCDevice.strWrite_mono_config(strFile("mono.config"));
                using (Process p = Process.Start(psi))
                {
                    // The helper gets 90 seconds; a hang fails the test instead of blocking it.
                    Assert.True(p.WaitForExit(90000));
                    Assert.Equal((int)DorroNix.eProgramExitCodes.MWA_MTO_RESTARTED, p.ExitCode);
                }
                // The simulator records the multiplexer state the helper switched it to, and the
                // helper has also migrated the text file.
                Assert.Equal("MTO", dev.m_strMuxState);
                Assert.True(File.Exists(strFile("MTO_TCPIPConfig.xml")));
            }
            finally
            {
                dev.vStop();
            }
        }

        [Fact]
        public void StartedAsPelroToStartsItWithTheDataFolder()
        {
            File.WriteAllText(strFile("MTO_TCPIPConfig.txt"), c_strLegacy);
            // as frmExtTest.vRun_performance_setup_program does it
            Process p = new Process();
            p.StartInfo.UseShellExecute = true;
            p.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            p.StartInfo.FileName = ".\\MTOPerformanceSetup.exe";
            p.StartInfo.Arguments = "\"" + m_strDir + "\"";
            p.Start();
            Assert.True(p.WaitForExit(90000));
            // With only the data folder as argument the helper must exit with NONE, having
            // replaced the text file with an XML file that holds the second adapter.
            Assert.Equal((int)DorroNix.eProgramExitCodes.NONE, p.ExitCode);
            Assert.False(File.Exists(strFile("MTO_TCPIPConfig.txt")));
            Assert.Contains("Realtek USB GbE", File.ReadAllText(strFile("MTO_TCPIPConfig.xml")));
        }
    }
}
