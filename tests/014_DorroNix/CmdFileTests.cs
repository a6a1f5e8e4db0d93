/*
 * Gives each test a fresh folder under the temp path, created in the constructor and deleted with
 * its contents in Dispose; xUnit builds a new instance per test, so tests never share files. Tests
 * place Command.xml and CommandReady.txt there, read them with one clsCmdFile, write them back,
 * and read again with a second instance to check that the fields and the sequence number survive.
 * Missing files and a command without a vector group are expected to fail with their own error
 * codes.
 */
using System;
using System.IO;
using DorroNix;
using Xunit;

namespace Tests
{
    // Job 5: clsCmdFile reads Command.xml and CommandReady.txt and writes them back.
    public class CmdFileTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without dashes, so each run gets a distinct folder
        /// name.
        /// </summary>
        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "cmd" + Guid.NewGuid().ToString("N"));

        public CmdFileTests()
        {
            Directory.CreateDirectory(m_strDir);
        }

        public void Dispose()
        {
            Directory.Delete(m_strDir, true);
        }

        /// <summary>
        /// Used after the first read and after the reread, so every field checked here must come
        /// through bWriteCmd unchanged.
        /// </summary>
        private static void vAssert_fields(clsCmdFile cf)
        {
            Assert.Equal("ResMeas", cf.m_strAction);
            Assert.Equal("ANSI", cf.m_strXfrmrStd);
            Assert.Equal(eMTOModel.MODEL_MTO_250, cf.MTOModel);
            Assert.Equal(eMTOType.MTO_250, cf.MTOType);
            Assert.Equal(1, cf.m_iSimulateMode);
            Assert.Equal(5.5f, cf.m_fMaxCurrent);
            Assert.Equal(99.9, cf.m_dStabLevel);
            Assert.False(cf.m_bLastDigitPct);
            Assert.Equal(120u, cf.m_uiResTimLim);
            Assert.Equal(clsConfig.eHRModes.SEMI_AUTO_3PH, cf.m_eHRAutomatic);
            Assert.Equal("Low Side 3 ф", cf.m_strDemag);
            Assert.Equal("10.0", cf.m_strRecommendedIX);
            Assert.Equal("H3-H1", cf.m_strHWinding2);
            Assert.Equal("X1-X0", cf.m_strXWinding);
            Assert.Equal(3, cf.m_iNumTaps);
            Assert.True(cf.m_bTapSideH);
            Assert.Equal("3", cf.m_strTapSettingNum);
            Assert.False(cf.m_bTapSettingSideH);
            Assert.Equal("0.123", cf.m_strVH[0]);
            Assert.Equal("01/02/2024", cf.m_strDate[0]);
            Assert.True(cf.m_bHeatRunContinuation);
        }

        [Fact]
        public void CommandFieldsAreParsedWrittenBackAndReadAgain()
        {
            File.Copy(DataFile.strPath("014_DorroNix", "Command.xml"),
                      Path.Combine(m_strDir, clsCmdFile.c_strCommandFile));
            // The ready file carries sequence number 7, which bIsCmdReady is expected to load.
            File.WriteAllText(Path.Combine(m_strDir, "CommandReady.txt"), "7\n");

            clsCmdFile cf = new clsCmdFile(m_strDir);
            Assert.True(cf.bIsCmdReady());
            Assert.Equal(7, cf.m_iSequenceNum);
            // On failure xUnit shows m_strErr as the assertion message.
            Assert.True(cf.bRead(), cf.m_strErr);
            Assert.Equal(eError.ERR_NONE, cf.m_iErr);
            vAssert_fields(cf);
            Assert.Equal(2, cf.m_iTapIndexForErr);

            // Writing the ready file back is expected to move the sequence number on by one, so
            // the new reader sees 8 where the first saw 7.
            Assert.True(cf.bWriteCmd(null), cf.m_strErr);
            Assert.True(cf.bWriteCmdReady(), cf.m_strErr);

            clsCmdFile cf2 = new clsCmdFile(m_strDir);
            Assert.True(cf2.bIsCmdReady());
            Assert.Equal(8, cf2.m_iSequenceNum);
            Assert.True(cf2.bRead(), cf2.m_strErr);
            vAssert_fields(cf2);
            // The reread of Command.xml must not change the sequence number taken from the ready
            // file.
            Assert.Equal(8, cf2.m_iSequenceNum);
        }

        [Fact]
        public void MissingFilesAndAMissingVectorGroupAreReported()
        {
            // In the empty folder, bIsCmdReady reports the missing ready file and bRead the
            // missing command file, each through m_iErr.
            clsCmdFile cf = new clsCmdFile(m_strDir);
            Assert.False(cf.bIsCmdReady());
            Assert.Equal(eError.ERR_NO_CMD_READY_FILE, cf.m_iErr);
            Assert.False(cf.bRead());
            Assert.Equal(eError.ERR_NO_CMD_FILE, cf.m_iErr);

            // A command with a standard and an action but no Data/VectorGroup is rejected with its
            // own error.
            File.WriteAllText(Path.Combine(m_strDir, clsCmdFile.c_strCommandFile),
                "<MTOCommand><XfrmrStd>IEC</XfrmrStd><Action>DeMag</Action></MTOCommand>");
            Assert.False(cf.bRead());
            Assert.Equal(eError.ERR_CMD_FILE_NO_VECTOR_GRP, cf.m_iErr);
        }

        [Fact]
        public void ATapSequenceWithoutASideIsWrittenBackOnce()
        {
            // The tap sequence is given without a tap side, so the side sequence stays empty after
            // the read.
            File.WriteAllText(Path.Combine(m_strDir, clsCmdFile.c_strCommandFile),
                "<MTOCommand><MTOModel>300</MTOModel><XfrmrStd>ANSI</XfrmrStd><Action>ResMeas</Action>" +
                "<Data><VectorGroup>Dyn1</VectorGroup><TapTestSeq>1,2,3</TapTestSeq></Data></MTOCommand>");
            clsCmdFile cf = new clsCmdFile(m_strDir);
            Assert.True(cf.bRead(), cf.m_strErr);
            Assert.Equal("", cf.m_strTapSideTestSequence);
            Assert.True(cf.bWriteCmd(null), cf.m_strErr);

            // The reread is expected to keep the sequence 1,2,3 and count 3 taps from it.
            clsCmdFile cf2 = new clsCmdFile(m_strDir);
            Assert.True(cf2.bRead(), cf2.m_strErr);
            Assert.Equal("1,2,3", cf2.m_strTapTestSeq);
            Assert.Equal(3, cf2.m_iNumTaps);
        }
    }
}
