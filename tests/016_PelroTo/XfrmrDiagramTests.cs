using DorroNix;
using PelroTo;
using Xunit;

namespace Tests
{
    // The vector group of Command.xml and the relays clsXfrmrDiagram picks for a winding.
    public class XfrmrDiagramTests
    {
        private readonly clsXfrmrDiagram m_xfd = new clsXfrmrDiagram();

        [Theory]
        [InlineData("YNyn0d1", true, true, false)]
        [InlineData("Dyn11", false, true, false)]
        [InlineData("YNd1yn11", true, false, true)]
        [InlineData("Yy0", false, false, false)]
        [InlineData("3P Autoyn0", true, true, false)]
        [InlineData("1ph0", false, false, false)]
        public void VectorGroupGivesTheWyeWindingsWithNeutral(string strVG, bool bPri, bool bSec, bool bTer)
        {
            m_xfd.vParse_vector_group(strVG);
            Assert.Equal(new[] { bPri, bSec, bTer }, new[] { m_xfd.m_bYNPrimary, m_xfd.m_bYNSecondary, m_xfd.m_bYNTertiary });
        }

        [Fact]
        public void TransformerKindDecidesTheSidesUnderTest()
        {
            clsCmdFile cf = new clsCmdFile("");
            clsDataFile df = new clsDataFile("");
            clsTestData td = new clsTestData();
            Program.clsXFD = m_xfd;

            cf.m_strVectorGroup = "1ph0";
            df.m_strConnH = "H1-H2";
            td.vAnalyze_transformer_cfg(cf, df);
            Assert.True(td.m_xfmrCfgData.m_bHSide);
            Assert.False(td.m_xfmrCfgData.m_bXSide);

            cf.m_strVectorGroup = "3P Autoyn0";
            cf.m_strXWinding = "X1-X0";
            td.vAnalyze_transformer_cfg(cf, df);
            Assert.True(td.m_xfmrCfgData.m_bXSide && td.m_xfmrCfgData.m_bNeutralX);
            Assert.False(td.m_xfmrCfgData.m_bHSide);
        }

        [Fact]
        public void WindingPicksItsTwoVoltageRelaysForEachPolarity()
        {
            ushort uPos, uNeg;

            // H1-H2: V+ on H1 (VRLY3), V- on H2 (VRLY6); reversed: V+ on H2 (VRLY5), V- on H1 (VRLY4)
            m_xfd.vGet_VRelay_index("H1-H2", out uPos, out uNeg);
            Assert.Equal(0x0024, m_xfd.m_uVRly308[uPos]);
            Assert.Equal(0x0018, m_xfd.m_uVRly308[uNeg]);

            // the same leads on the low side use the index 16 higher (as the 210's two-winding test does)
            ushort uPosX, uNegX;
            m_xfd.vGet_VRelay_index("X1-X2", out uPosX, out uNegX);
            Assert.Equal(uPos + clsXfrmrDiagram.c_uLowSideRlyIndex, uPosX);
            Assert.Equal(uNeg + clsXfrmrDiagram.c_uLowSideRlyIndex, uNegX);
            m_xfd.vGet_VRelay_index("2U-2V", out ushort uPosIEC, out ushort uNegIEC);
            Assert.Equal(uPosX, uPosIEC);

            // a winding across both sides or with one lead is no winding
            m_xfd.vGet_VRelay_index("H1-X1", out uPos, out uNeg);
            Assert.Equal(clsTestData.c_uInvalidRelayIndex, uPos);
            m_xfd.vGet_VRelay_index("", out uPos, out uNeg);
            Assert.Equal(clsTestData.c_uInvalidRelayIndex, uNeg);
        }

        [Fact]
        public void CurrentFlowsFromTheHWindingThroughTheJumperToTheXWinding()
        {
            // I+ on H1 (bit 1), I- on X0 (bit 12 + 0)
            Assert.Equal(0x1002u, m_xfd.uiGet_IRelays("H1-H2", "X1-X0", true));
            // reversed current: I+ on X0 (bit 8), I- on H1 (bit 4 + 1)
            Assert.Equal(0x0120u, m_xfd.uiGet_IRelays("H1-H2", "X1-X0", false));
            Assert.Equal(clsTestData.c_uiInvalidRelay, m_xfd.uiGet_IRelays("", "", true));
        }
    }
}
