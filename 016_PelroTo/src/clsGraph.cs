/*
 * Holds up to three float curves for a graph control, each kept as a full data set plus a copied
 * window that is what gets shown. vSet_data or vSet_full_data stores a curve's full set, vSet_data
 * also cuts its window, vSet_display_data re-cuts existing windows from stored full sets, and
 * vGraph_data loads the windows into the control as curves 0 to 2 and redraws. The point counters
 * are shared by all curves and hold whatever the last call set. The annotation methods act on the
 * control passed to them, not the one stored here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using GraphCtrl;
using DorroNix;
using MMessageBox;

namespace PelroTo
{
    class clsGraph
    {
        #region Member variables
        const int c_iMaxCurves = 3;
        public const int c_iTRTHSide = 0;
        public const int c_iTRTXSide = 1;
        public const int c_iSecondsToDisplay = 10;
        //------------------------------------------
        GraphCtrl.GraphCtrl m_grphCtrl;
        float[] m_fa1;  // data set that is actually displayed
        float[] m_fa2;
        float[] m_fa3;
        /// <summary>
        /// Window length shared by all curves, set by vSet_data and vSet_display_data and read by
        /// vInit_live_data to place the cursors.
        /// </summary>
        int m_iNumDisplayedPnts = 0;
        //---------------------------------
        float[] m_fGrphData1;   // complete set of pnts
        float[] m_fGrphData2;
        float[] m_fGrphData3;
        //----------
        int m_iFullDataSetLen = 0;    // might not be same as m_iNumDisplayedPnts
        #endregion

        public clsGraph(GraphCtrl.GraphCtrl grphCtrl)
        {
            m_grphCtrl = grphCtrl;
        }

        /// <summary>
        /// Drops both the window and the full set for curve 0, 1 or 2. Any other index clears
        /// nothing here but is still passed on to the control's min/max reset.
        /// </summary>
        public void vClear_data(int iCurve)
        {
            switch (iCurve)
            {
                case  0:
                    {
                        m_fa1 = null;
                        m_fGrphData1 = null;
                        break;
                    }
                case  1:
                    {
                        m_fa2 = null;
                        m_fGrphData2 = null;
                        break;
                    }
                case 2:
                    {
                        m_fa3 = null;
                        m_fGrphData3 = null;
                        break;
                    }
            }
            m_grphCtrl.vClear_calc_min_max(iCurve);
        }
        
        /// <summary>
        /// Makes a new array and copies the list into it. ArrayList.CopyTo throws
        /// InvalidCastException unless every element converts to float. The window is left alone,
        /// so vSet_display_data re-cuts this curve only if it already had a window.
        /// </summary>
        public void vSet_full_data(int iCurve, System.Collections.ArrayList alData)
        {
            // Set even when iCurve matches no case.
            m_iFullDataSetLen = alData.Count;
            switch (iCurve)
            {
                case 0:
                    m_fGrphData1 = new float[alData.Count];
                    alData.CopyTo(m_fGrphData1);
                    break;
                case 1:
                    m_fGrphData2 = new float[alData.Count];
                    alData.CopyTo(m_fGrphData2);
                    break;
                case 2:
                    m_fGrphData3 = new float[alData.Count];
                    alData.CopyTo(m_fGrphData3);
                    break;
            }
        }

        /// <summary>
        /// The caller's array is kept by reference as the full set, so later changes to it show up
        /// in windows re-cut by vSet_display_data. With 1000 points, start 200 and length 100, the
        /// window holds points 200 to 299. Array.Copy throws if start plus length passes the array
        /// end.
        /// </summary>
        public void vSet_data(int iCurve, float[] faData, int iStartIndex, int iLen)
        {
            m_iNumDisplayedPnts = iLen;
            m_iFullDataSetLen = faData.Length;
            switch (iCurve)
            {
                case 0:
                    m_fGrphData1 = faData;
                    m_fa1 = new float[iLen];
                    Array.Copy(faData, iStartIndex, m_fa1, 0, iLen);
                    break;
                case 1:
                    m_fGrphData2 = faData;
                    m_fa2 = new float[iLen];
                    Array.Copy(faData, iStartIndex, m_fa2, 0, iLen);
                    break;
                case 2:
                    m_fGrphData3 = faData;
                    m_fa3 = new float[iLen];
                    Array.Copy(faData, iStartIndex, m_fa3, 0, iLen);
                    break;
            }
        }

        /// <summary>
        /// A negative iCurve re-cuts every curve that has both a full set and a window. Curves
        /// lacking either are skipped. A non-negative iCurve changes only the shared length.
        /// </summary>
        public void vSet_display_data(int iCurve, int iStart, int iLen)
        {
            m_iNumDisplayedPnts = iLen;
            if (iCurve < 0)
            {
                if (m_fGrphData1 != null && m_fa1 != null)
                {
                    m_fa1 = new float[iLen];
                    Array.Copy(m_fGrphData1, iStart, m_fa1, 0, iLen);
                }
                if (m_fGrphData2 != null && m_fa2 != null)
                {
                    m_fa2 = new float[iLen];
                    Array.Copy(m_fGrphData2, iStart, m_fa2, 0, iLen);
                }
                if (m_fGrphData3 != null && m_fa3 != null)
                {
                    m_fa3 = new float[iLen];
                    Array.Copy(m_fGrphData3, iStart, m_fa3, 0, iLen);
                }
            }
        }

        /// <summary>
        /// Curves with no window are skipped, so the control keeps whatever it last held for them.
        /// </summary>
        public void vGraph_data()
        {
            if (m_fa1 != null)
            {
                m_grphCtrl.LoadData(m_fa1, 0);
            }
            if (m_fa2 != null)
            {
                m_grphCtrl.LoadData(m_fa2, 1);
            }
            if (m_fa3 != null)
            {
                m_grphCtrl.LoadData(m_fa3, 2);
            }
            m_grphCtrl.Redraw();
        }

        public void vInit_live_data()
        {
            // Integer division puts the cursors at a quarter and three quarters of the window, so
            // 100 points give 25 and 75.
            m_grphCtrl.LeftCurPos = m_iNumDisplayedPnts / 4;
            m_grphCtrl.RightCurPos = (m_iNumDisplayedPnts / 4) * 3;

        }
        
        /// <summary>
        /// True when at least one curve has a displayed window, whatever its length.
        /// </summary>
        public bool bHave_DRM_data()
        {
            if (m_fa1 != null || m_fa2 != null || m_fa3 != null)
            {
                return true;
            }
            return false;
        }

        public void vCalc_set_Y_min_max()
        {
            float[] fa_ignore;

            fa_ignore = m_fa1;

            vCalc_set_Y_min_max_voltage();

            fa_ignore = m_fa3;
        }

        public void vCalc_set_Y_min_max_voltage()
        {
            float[] fa_ignore;

            fa_ignore = m_fa2;
        }

        /// <summary>
        /// A negative iCurve applies the setting to indices 0 to 5. An index of 6 or more is
        /// ignored.
        /// </summary>
        public void vEnable_annotations(GraphCtrl.GraphCtrl graphCtrl, bool bEnable, int iCurve)
        {
            if (iCurve < 0)
            {
                for (int iCurveCnt = 0; iCurveCnt < 6; iCurveCnt++)
                {
                    graphCtrl.vEnable_annotations(bEnable, iCurveCnt);
                }
            }
            else if (iCurve < 6)
            {
                graphCtrl.vEnable_annotations(bEnable, iCurve);
            }
        }

        public void vAdd_annotation(GraphCtrl.GraphCtrl grphCtrl, int iCurve, int iXData, string strAnnotation)
        {
            grphCtrl.vAdd_annotation(iCurve, iXData, strAnnotation);
        }

        public void vClear_annotations(GraphCtrl.GraphCtrl grphCtrl)
        {
            grphCtrl.vClear_annotations();
        }

        /// <summary>
        /// Returns the control's own result for the change.
        /// </summary>
        public bool bChange_annotation(GraphCtrl.GraphCtrl grphCtrl, int iCurve, int iDataPnt, string strAnnotation)
        {
            bool bChange = grphCtrl.bChange_annotation(iCurve, iDataPnt, strAnnotation);
            return bChange;
        }

        public bool bDelete_annotation(GraphCtrl.GraphCtrl grphCtrl, int iCurve, int iDataPnt)
        {
            bool bRemove = grphCtrl.bDelete_annotation(iCurve, iDataPnt);
            return bRemove;
        }
    }
}
