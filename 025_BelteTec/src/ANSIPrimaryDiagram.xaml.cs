/*
 * Code-behind for a WPF picker of ANSI primary (high-side) winding diagrams. Each diagram is an
 * inner canvas under Cv_HighSide_Inside, and its name, built from standard, side and diagram,
 * decides which canvas is shown. Picking a diagram, or forcing one through ForceDiagram, shows the
 * matching canvas, collapses the rest and sets m_SecondaryReturnValue to a default low-side canvas
 * name. m_bAutoTransformer, set in ForceDiagram, decides which overview diagram appears and how
 * picked names are matched. GetLastPrimaryDiagram reads back the visible canvas's name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelteTec
{
    /// <summary>
    /// Interaction logic for ANSIPrimaryDiagram.xaml
    /// </summary>
    public partial class ANSIPrimaryDiagram : DiagramWindow
    {
        public ANSIPrimaryDiagram()
        {
            InitializeComponent();
        }
        /***************************** PRIMARY DIAGRAMS METHODS *****************************/
        private void Collapse_Primary_Diagrams()
        {
            Cv_ANSI_HighSide_Expanded_Background.Visibility = Visibility.Collapsed;
            Cv_ANSI_HighSide_Expanded_Diagrams.Visibility = Visibility.Collapsed;
        }
        private void Expand_Primary_Diagrams()
        {
            Cv_ANSI_HighSide_Expanded_Background.Visibility = Visibility.Visible;
            Cv_ANSI_HighSide_Expanded_Diagrams.Visibility = Visibility.Visible;
            // Only one of the two overview diagrams is visible: the auto-transformer one when the
            // flag is set, otherwise the default one.
            if (m_bAutoTransformer)
            {
                Cv_ANSI_HighSide_AutoTransformer_Diagram.Visibility = Visibility.Visible;
                Cv_ANSI_HighSide_Default_Diagram.Visibility = Visibility.Collapsed;
            }
            else
            {
                Cv_ANSI_HighSide_AutoTransformer_Diagram.Visibility = Visibility.Collapsed;
                Cv_ANSI_HighSide_Default_Diagram.Visibility = Visibility.Visible;
            }
        }
        private void Cv_HighSide_Cancel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Collapse_Primary_Diagrams();
            Exit();
        }

        private void Cv_HighSide_Diag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Expand_Primary_Diagrams();
        }

        private void ShowNewSelectedPrimaryDiagram(object sender, MouseButtonEventArgs e)
        {
            Show_Primary_Selected_Diagram(sender as FrameworkElement);
            Collapse_Primary_Diagrams();
            Exit();
        }
        private void Show_Primary_Selected_Diagram(FrameworkElement diagToShow)
        {
            string sDiagram = diagToShow.Name;
            string sHyphen = "_";

            // Strip out the "Arc_" (or "Cv_")
            string sFilteredDiag;
            // Example: "Cv_ANSI_HighSide_1P" has its first underscore at 2, so the text from 3 is
            // "ANSI_HighSide_1P", which matches the canvas "Cv_ANSI_HighSide_1P_Inside". With no
            // underscore, IndexOf gives -1 and the whole name is kept.
            int iSubString = sDiagram.IndexOf(sHyphen);
            sFilteredDiag = sDiagram.Substring(iSubString + 1, sDiagram.Length - (iSubString + 1));
            if (m_bAutoTransformer)
            {
                // In auto-transformer mode the picked element's name carries an extra "_Auto_"
                // part, which is dropped, so "X_Auto_Y" becomes "X_Y".
                sFilteredDiag = sFilteredDiag.Replace("_Auto_", "_");
            }

            // Then show the selected diagram
            foreach (Canvas cv in Cv_HighSide_Inside.Children)
            {
                if ("Cv_" + sFilteredDiag + "_Inside" == cv.Name)
                {
                    cv.Visibility = Visibility.Visible;
                    // defaultLowSide changes the secondary only for the high-side names it lists.
                    defaultLowSide(sFilteredDiag);
                }
                else
                {
                    cv.Visibility = Visibility.Collapsed;
                }
            }
        }
        public override void ForceDiagram(int StandardVal, int WindingIndex, string PrimaryDiagram, string SecondaryDiagram)
        {
            m_Standard = (Standard)StandardVal;
            m_Winding = (Winding)WindingIndex;
            // "AutoTransformer" becomes the "3phAuto" diagram and sets the flag read by
            // Expand_Primary_Diagrams and Show_Primary_Selected_Diagram.
            if (PrimaryDiagram == "AutoTransformer")
            {
                m_bAutoTransformer = true;
                PrimaryDiagram = "3phAuto";
            }
            else
                m_bAutoTransformer = false;

            string strStandard = GetCurrentStandardString();

            Cv_HighSide_Container.Margin = new Thickness(125, 125, 0, 0);
            Collapse_Primary_Diagrams();
            // reset this to the true value
            PrimaryDiagram = strStandard + "_HighSide_" + PrimaryDiagram;
            // Example with a standard string "ANSI", primary "D" and secondary "d0": the names
            // become "ANSI_HighSide_D" and "ANSI_LowSide_d0", and the canvas searched for is
            // "Cv_ANSI_HighSide_D_Inside".
            SecondaryDiagram = strStandard + "_LowSide_" + SecondaryDiagram;
            bool bFound = false;

            // Then show the selected diagram
            foreach (Canvas cv in Cv_HighSide_Inside.Children)
            {
                if (cv.Name == "Cv_" + PrimaryDiagram + "_Inside")
                {
                    bFound = true;
                    cv.Visibility = Visibility.Visible;
                    defaultLowSide(PrimaryDiagram);
                }
                else
                {
                    cv.Visibility = Visibility.Collapsed;
                }
            }
            if (bFound)
            {
                // An empty SecondaryDiagram keeps the default set by defaultLowSide in the loop.
                // Otherwise the caller's secondary replaces that default, because this runs after
                // the loop.
                if (SecondaryDiagram != strStandard + "_LowSide_")
                    m_SecondaryReturnValue = "Cv_" + SecondaryDiagram + "_Inside";
            }
            else if (m_Standard == Standard.STD_ANSI)
            {
                // With no match under ANSI, the single-phase diagram is shown through the same
                // name-stripping path. Under other standards every inner canvas stays collapsed.
                Show_Primary_Selected_Diagram(Cv_ANSI_HighSide_1P);
            }
            // The panel was collapsed above, so this always leaves it expanded, whether or not a
            // diagram matched.
            Expand_Primary_Diagrams();
        }
        private void defaultLowSide(string nameOfHigh)
        {
            // Example: "ANSI_HighSide_D" gives "Cv_ANSI_LowSide_D_d0_Inside". Names not listed
            // leave m_SecondaryReturnValue as it was.
            if (nameOfHigh == "ANSI_HighSide_1P")
                m_SecondaryReturnValue = "Cv_ANSI_LowSide_1P_h0_Inside";
            else if (nameOfHigh == "ANSI_HighSide_3phAuto")
                m_SecondaryReturnValue = "Cv_ANSI_LowSide_3phAuto_Inside";
            else if (nameOfHigh == "ANSI_HighSide_Vreg")
                m_SecondaryReturnValue = "Cv_ANSI_LowSide_Vreg_Inside";
            else if (nameOfHigh == "ANSI_HighSide_D")
                m_SecondaryReturnValue = "Cv_ANSI_LowSide_D_d0_Inside";
            else if (nameOfHigh == "ANSI_HighSide_Y")
                m_SecondaryReturnValue = "Cv_ANSI_LowSide_Y_yn0_Inside";
            else if (nameOfHigh == "ANSI_HighSide_YN")
                m_SecondaryReturnValue = "Cv_ANSI_LowSide_YN_yn0_Inside";
            else if (nameOfHigh == "ANSI_HighSide_Z")
                m_SecondaryReturnValue = "Cv_ANSI_LowSide_Z_y5_Inside";
            else if (nameOfHigh == "ANSI_HighSide_ZN")
                m_SecondaryReturnValue = "Cv_ANSI_LowSide_ZN_y5_Inside";
        }
        /***************************** SHARED PRIMARY / SECONDARY METHODS *****************************/

        protected override string GetLastPrimaryDiagram()
        {
            string strRet = "";
            // If several canvases are visible, the last in child order wins. If none is visible,
            // the empty string is returned.
            foreach (Canvas cv in Cv_HighSide_Inside.Children)
            {
                if (cv.Visibility == Visibility.Visible)
                {
                    strRet = cv.Name;
                }
            }
            return strRet;
        }
    }
}
