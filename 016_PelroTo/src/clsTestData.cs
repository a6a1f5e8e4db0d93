using System;
using DorroNix;
using System.Windows.Forms;

namespace PelroTo
{
    //==============================================================================
    // Name: TestData.cs
    // 
    // Description: This file contains the information and
    //      variables pertaining to the test in progress
    // 
    //==============================================================================
    class clsTestData
    {
        public enum eTransformerStd
        {
            TS_ANSI = 0,	// dimensioning according to ANSI standards
            TS_IEC = 1,		// dimensioning according to IEC standards
            TS_AUS = 2		// dimensioning according to Australian standards
        };

        public struct TransformerConfigData
        {
            public bool m_bDeltaH;		// true if High Side connection is Delta
            public bool m_bDeltaX;		// true if Low Side connection is Delta
            public bool m_bHSide;		// if H Side (primiary is selected)
            public bool m_bXSide;		// 	true if the Low Side (secondary) is selected
            public bool m_bNeutralH;		// 3 Phase has High Side neutral wire
            public bool m_bNeutralX;		// 3 Phase has Low Side neutral wire
        };

        public const uint c_uiInvalidRelay = 4294967295u;
        public const ushort c_uInvalidRelayIndex = 65535;

        public eTransformerStd m_eTransformerStd;
        public TransformerConfigData m_xfmrCfgData = new TransformerConfigData();			// Transformer Configuration
        public int m_iTestPart;		// Part of the test currently being performed
        public string m_strVectorGroup = "";	// copy of cmd file vector group string.
        public uint m_uIPosRelay = c_uiInvalidRelay;
        public uint m_uINegRelay = c_uiInvalidRelay;

        // Default number of points for the running averages
        public const ushort c_uDefPointsToAvg = 5;
        public clsRunningAverage m_clsRAPosVoltX;
        public clsRunningAverage m_clsRANegVoltX;
        public clsRunningAverage m_clsRAPosVoltH;
        public clsRunningAverage m_clsRANegVoltH;
        public clsRunningAverage m_clsRACurrent;
        public clsRunningAverage m_clsRARh;
        public clsRunningAverage m_clsRARx;
        // Para Winding 2 tests
        public clsRunningAverage m_clsRAPosVoltXWinding2;
        public clsRunningAverage m_clsRANegVoltXWinding2;
        public clsRunningAverage m_clsRAPosVoltHWinding2;
        public clsRunningAverage m_clsRANegVoltHWinding2;
        public clsRunningAverage m_clsRACurrentWinding2;
        public clsRunningAverage m_clsRARhWinding2;
        public clsRunningAverage m_clsRARxWinding2;

        public ushort m_uVoltGainX = c_uInvalidRelayIndex;
        public ushort m_uVoltGainH = c_uInvalidRelayIndex;
        // Correlation Checker
        public ushort m_uVoltGainXPrev = c_uInvalidRelayIndex;
        public ushort m_uVoltGainHPrev = c_uInvalidRelayIndex;

        public ushort m_uIPosRlyIndex = c_uInvalidRelayIndex;
        public ushort m_uVPosRlyIndexX = c_uInvalidRelayIndex;
        public ushort m_uVNegRlyIndexX = c_uInvalidRelayIndex;
        public ushort m_uVPosRlyIndexH = c_uInvalidRelayIndex;
        public ushort m_uVNegRlyIndexH = c_uInvalidRelayIndex;

        public ushort m_uVPosRlyIndexXWinding2 = c_uInvalidRelayIndex;
        public ushort m_uVNegRlyIndexXWinding2 = c_uInvalidRelayIndex;
        public ushort m_uVPosRlyIndexHWinding2 = c_uInvalidRelayIndex;
        public ushort m_uVNegRlyIndexHWinding2 = c_uInvalidRelayIndex;

        public uint m_uZeroCalibX = 0;
        public uint m_uFullScaleCalibX = 0;
        public uint m_uZeroCalibH = 0;
        public uint m_uFullScaleCalibH = 0;

        public uint m_uZeroCalibRefGain;
        public uint m_uFullScaleCalibRefGain;
        public uint m_uZeroCalibVoltGain;
        public uint m_uFullScaleCalibVoltGain;

        public uint m_uZeroCalibRefGainCh2;
        public uint m_uFullScaleCalibRefGainCh2;
        public uint m_uZeroCalibVoltGainCh2;
        public uint m_uFullScaleCalibVoltGainCh2;

        ///////////////////////////////////////////////////////////////////////////////////////
        //  vInit_averages - Resets and sets up averages for amps and voltage                //
        ///////////////////////////////////////////////////////////////////////////////////////
        //  Params: points to average, points to average for resistance                      //
        //  Return: void                                                                     // 
        ///////////////////////////////////////////////////////////////////////////////////////
        public void vInit_averages(ushort uPtsToAvg, ushort uPtsToAvgResistance)
        {
            m_clsRAPosVoltX = new clsRunningAverage(uPtsToAvg);
            m_clsRANegVoltX = new clsRunningAverage(uPtsToAvg);

            m_clsRAPosVoltH = new clsRunningAverage(uPtsToAvg);
            m_clsRANegVoltH = new clsRunningAverage(uPtsToAvg);

            m_clsRACurrent = new clsRunningAverage(uPtsToAvg);

            m_clsRARh = new clsRunningAverage(uPtsToAvgResistance);
            m_clsRARx = new clsRunningAverage(uPtsToAvgResistance);

            // Measurements on Secondary Winding
            m_clsRAPosVoltXWinding2 = new clsRunningAverage(uPtsToAvg);
            m_clsRANegVoltXWinding2 = new clsRunningAverage(uPtsToAvg);

            m_clsRAPosVoltHWinding2 = new clsRunningAverage(uPtsToAvg);
            m_clsRANegVoltHWinding2 = new clsRunningAverage(uPtsToAvg);

            m_clsRACurrentWinding2 = new clsRunningAverage(uPtsToAvg);

            m_clsRARhWinding2 = new clsRunningAverage(uPtsToAvgResistance);
            m_clsRARxWinding2 = new clsRunningAverage(uPtsToAvgResistance);
        }

        ///////////////////////////////////////////////////////////////////////////////////////
        //  vReset_averages_x - Reset the averages for the X side                            //
        ///////////////////////////////////////////////////////////////////////////////////////
        //  Params: void                                                                     //
        //  Return: void                                                                     // 
        ///////////////////////////////////////////////////////////////////////////////////////
        public void vReset_averages_x()
        {
            m_clsRAPosVoltX.vReset();
            m_clsRANegVoltX.vReset();
            m_clsRARx.vReset();

            // Measurements on Secondary Winding
            m_clsRAPosVoltXWinding2.vReset();
            m_clsRANegVoltXWinding2.vReset();
            m_clsRARxWinding2.vReset();
        }

        ///////////////////////////////////////////////////////////////////////////////////////
        //  vReset_averages_h - Reset the averages for the H side                            //
        ///////////////////////////////////////////////////////////////////////////////////////
        //  Params: void                                                                     //
        //  Return: void                                                                     // 
        ///////////////////////////////////////////////////////////////////////////////////////
        public void vReset_averages_h()
        {
            m_clsRAPosVoltH.vReset();
            m_clsRANegVoltH.vReset();
            m_clsRARh.vReset();

            // Measurements on Secondary Winding
            m_clsRAPosVoltHWinding2.vReset();
            m_clsRANegVoltHWinding2.vReset();
            m_clsRARhWinding2.vReset();
        }

        //====================================================================================
        // vSet_transformer_std - Sets the transformer standard from its name
        //====================================================================================
        //  Params: Name of the standard (IEC, AUS/Australian, otherwise ANSI)
        //  Return: void                                   
        //====================================================================================
        public void vSet_transformer_std(string strStd)
        {
            if (strStd == "IEC")
            {
                m_eTransformerStd = clsTestData.eTransformerStd.TS_IEC;
            }
            else if ((strStd == "AUS") | (strStd == "Australian"))
            {
                m_eTransformerStd = clsTestData.eTransformerStd.TS_AUS;
            }
            else
            {
                m_eTransformerStd = clsTestData.eTransformerStd.TS_ANSI;
            }
        }

        //====================================================================================
        // vAnalyze_transformer_cfg - Set transformer cfg based on vector group string.
        //====================================================================================
        //  Params: CMD file, DAT file
        //  Return: void                                   
        //====================================================================================
        public void vAnalyze_transformer_cfg(clsCmdFile clsCF, clsDataFile clsDF)
        {
            m_xfmrCfgData.m_bDeltaH = false;
            m_xfmrCfgData.m_bDeltaX = false;
            m_xfmrCfgData.m_bHSide = false;
            m_xfmrCfgData.m_bXSide = false;
            m_xfmrCfgData.m_bNeutralH = false;
            m_xfmrCfgData.m_bNeutralX = false;

            if (Program.clsXFD.bIs_single_phase(clsCF.m_strVectorGroup))
            {
                if (clsDF.m_strConnH != "")
                {
                    m_xfmrCfgData.m_bHSide = true;
                }

                if (clsDF.m_strConnX != "")
                {
                    m_xfmrCfgData.m_bXSide = true;
                }
            }

            else if (Program.clsXFD.bIs_auto_xfrmr(clsCF.m_strVectorGroup) || (clsCF.m_strVectorGroup.IndexOf("VREG") >= 0))
            {
                // For auto xfrmr just activate X and H sides
                if (clsCF.m_strHWinding != "" ||
                    clsCF.m_strHWinding1 != "" ||
                    clsCF.m_strHWinding2 != "")
                {
                    m_xfmrCfgData.m_bHSide = true;
                    m_xfmrCfgData.m_bNeutralH = true;
                }

                if (clsCF.m_strXWinding != "" ||
                    clsCF.m_strXWinding1 != "" ||
                    clsCF.m_strXWinding2 != "")
                {
                    m_xfmrCfgData.m_bXSide = true;
                    m_xfmrCfgData.m_bNeutralX = true;
                }
            }
            else //Here if 3 phase connection
            {
                if ((clsCF.m_strVectorGroup.IndexOf('Y') >= 0) ||
                (clsCF.m_strVectorGroup.IndexOf('Z') >= 0)) //High Y or Z side
                {
                    m_xfmrCfgData.m_bHSide = true;
                    if ((clsCF.m_strVectorGroup.IndexOf('y') >= 0) ||
                    (clsCF.m_strVectorGroup.IndexOf('z') >= 0)) // low side y or z
                    {
                        m_xfmrCfgData.m_bXSide = true;
                    }
                    else if (clsCF.m_strVectorGroup.IndexOf('d') >= 0)
                    {
                        m_xfmrCfgData.m_bDeltaX = true;
                        m_xfmrCfgData.m_bXSide = true;
                    }
                }
                else if (clsCF.m_strVectorGroup.IndexOf('D') >= 0)
                { // here if the High Side is delta d
                    m_xfmrCfgData.m_bDeltaH = true;
                    m_xfmrCfgData.m_bHSide = true;
                    if (clsCF.m_strVectorGroup.IndexOf('d') >= 0)
                    {
                        m_xfmrCfgData.m_bDeltaX = true;
                        m_xfmrCfgData.m_bXSide = true;
                    }
                    else if ((clsCF.m_strVectorGroup.IndexOf('y') >= 0) ||
                    (clsCF.m_strVectorGroup.IndexOf('z') >= 0))
                    {// yz side
                        m_xfmrCfgData.m_bXSide = true;
                    }
                }
                // not high side so check for low side
                else if (clsCF.m_strVectorGroup.IndexOf('y') >= 0 ||
                    clsCF.m_strVectorGroup.IndexOf('z') >= 0)//low side yz
                {
                    m_xfmrCfgData.m_bXSide = true;
                }
                else if (clsCF.m_strVectorGroup.IndexOf('d') >= 0)
                {//low side delta
                    m_xfmrCfgData.m_bDeltaX = true;
                    m_xfmrCfgData.m_bXSide = true;
                }

                if (clsCF.m_strVectorGroup.IndexOf('N') >= 0)
                {//High Side N - Neutral
                    m_xfmrCfgData.m_bNeutralH = true;
                }
                if (clsCF.m_strVectorGroup.IndexOf('n') >= 0)
                { //Low Side n - Neutral
                    m_xfmrCfgData.m_bNeutralX = true;
                }

                // If no appropriated winding (high, low) was found
                // the side is not active.
                if ((clsCF.m_strHWinding == "") &&
                    (clsCF.m_strHWinding1 == "") &&
                    (clsCF.m_strHWinding2 == ""))
                {
                    m_xfmrCfgData.m_bHSide = false;
                }

                if ((clsCF.m_strXWinding == "") &&
                    (clsCF.m_strXWinding1 == "") &&
                    (clsCF.m_strXWinding2 == ""))
                {
                    m_xfmrCfgData.m_bXSide = false;
                }
            }

            clsLibMain.s_clsSim.vSet_H_X_sides(m_xfmrCfgData.m_bHSide, m_xfmrCfgData.m_bXSide);
        }
    }
}
