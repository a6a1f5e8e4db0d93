/*
 * Tests clsLog.bDump_log_file in the PelroToSim folder. Old MTO_Log files with staggered write
 * times are laid into the log folder and one dump is made. The tests then check which files
 * survive and what the new log holds.
 */
using System;
using System.IO;
using DorroNix;
using PelroTo;
using Xunit;

namespace Tests
{
    // Job: clsLog writes the running log in MTOLog, dumps the command file into it and keeps at
    // most 20 log files.
    public class LogTests : PelroToSim
    {
        [Fact]
        public void LogGetsTheCommandFileAndOnlyTheNewestTwentyFilesStay()
        {
            string strLogDir = Path.Combine(m_strDir, clsLog.c_strLogFileSubDir);
            // 22 files dated 30 down to 9 days ago: old0 is the oldest and old21 the newest.
            for (int i = 0; i < 22; i++)
            {
                string strOld = Path.Combine(strLogDir, "MTO_Log old" + i + ".txt");
                File.WriteAllText(strOld, "old");
                File.SetLastWriteTime(strOld, DateTime.Now.AddDays(-30 + i));
            }

            clsCmdFile cf = Program.s_clsCF;
            cf.m_strVectorGroup = "Dyn1";
            clsLog.vLog("Measurement started");
            Program.s_clsLog.m_eErr = eError.ERR_NONE;
            // With m_eErr set to ERR_NONE just before, the dump counts as free of errors.
            Assert.True(Program.s_clsLog.bDump_log_file(cf, null, true));

            string[] astrLogs = Directory.GetFiles(strLogDir, "MTO_Log*.txt");
            // 22 old files plus the new log make 23. Keeping the newest 20 deletes old0, old1 and
            // old2, so old3 is the oldest left.
            Assert.Equal(clsLog.c_iNumPCLogFiles, astrLogs.Length);
            Assert.False(File.Exists(Path.Combine(strLogDir, "MTO_Log old0.txt")));
            Assert.False(File.Exists(Path.Combine(strLogDir, "MTO_Log old2.txt")));
            Assert.True(File.Exists(Path.Combine(strLogDir, "MTO_Log old3.txt")));

            // The one log whose name does not start with "MTO_Log old" is the file this dump
            // wrote.
            string strLog = File.ReadAllText(Array.Find(astrLogs, f => !Path.GetFileName(f).StartsWith("MTO_Log old")));
            Assert.Contains("Measurement started", strLog);
            Assert.Contains("VectorGroup: Dyn1", strLog);
            // no error: no copy in MTOErrLog
            Assert.Empty(Directory.GetFiles(Path.Combine(m_strDir, clsLog.c_strErrLogFileSubDir)));
        }

        // the demag logs lie in the same folder: only a DeMag action keeps their number down
        [Fact]
        public void LogMaintenanceLeavesTheDemagLogs()
        {
            string strLogDir = Path.Combine(m_strDir, clsLog.c_strLogFileSubDir);
            string strDemag = Path.Combine(strLogDir, clsLog.c_strLogFileNameDemag + " old.txt");
            File.WriteAllText(strDemag, "old");
            File.SetLastWriteTime(strDemag, DateTime.Now.AddDays(-40));
            // 20 old logs plus the new one make 21, so only old0 goes; the demag log stays
            // although it is older than all of them.
            for (int i = 0; i < 20; i++)
            {
                string strOld = Path.Combine(strLogDir, "MTO_Log old" + i + ".txt");
                File.WriteAllText(strOld, "old");
                File.SetLastWriteTime(strOld, DateTime.Now.AddDays(-30 + i));
            }

            Program.s_clsLog.m_eErr = eError.ERR_NONE;
            Assert.True(Program.s_clsLog.bDump_log_file(Program.s_clsCF, null, true));

            Assert.True(File.Exists(strDemag));
            Assert.False(File.Exists(Path.Combine(strLogDir, "MTO_Log old0.txt")));
            Assert.True(File.Exists(Path.Combine(strLogDir, "MTO_Log old1.txt")));
        }
    }
}
