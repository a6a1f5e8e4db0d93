/*
 * Lets the user pick an IEC high-side (primary) winding diagram by showing one named canvas and
 * hiding the rest. ForceDiagram applies the standard, winding and autotransformer flag it is
 * given. It then makes the matching canvas visible, records a low-side canvas name in
 * m_SecondaryReturnValue and expands the picker. Clicking a diagram goes through
 * ShowNewSelectedPrimaryDiagram, which finds the canvas by name, collapses the picker and calls
 * Exit. Matching depends on the "Cv_<name>_Inside" naming rule, and GetLastPrimaryDiagram reads
 * back whichever canvas is left visible.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelteTec
{
    /// <summary>
    /// Interaction logic for IECPrimaryDiagram.xaml
    /// </summary>
    public partial class IECPrimaryDiagram : DiagramWindow
    {
        public IECPrimaryDiagram()
        {
            InitializeComponent();
        }
        private void Collapse_Primary_Diagrams()
        {
            Cv_IEC_HighSide_Expanded_Background.Visibility = Visibility.Collapsed;
            Cv_IEC_HighSide_Expanded_Diagrams.Visibility = Visibility.Collapsed;
        }
        private void Expand_Primary_Diagrams()
        {
            Cv_IEC_HighSide_Expanded_Background.Visibility = Visibility.Visible;
            Cv_IEC_HighSide_Expanded_Diagrams.Visibility = Visibility.Visible;
            // The autotransformer flag picks which of the two diagram sets appears in the expanded
            // picker, and exactly one of them is shown.
            if (m_bAutoTransformer)
            {
                Cv_IEC_HighSide_AutoTransformer_Diagram.Visibility = Visibility.Visible;
                Cv_IEC_HighSide_Default_Diagram.Visibility = Visibility.Collapsed;
            }
            else
            {
                Cv_IEC_HighSide_AutoTransformer_Diagram.Visibility = Visibility.Collapsed;
                Cv_IEC_HighSide_Default_Diagram.Visibility = Visibility.Visible;
            }
        }
        private void Cv_HighSide_Cancel_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The picker is hidden before Exit, so it is closed again the next time the window is
            // used.
            Collapse_Primary_Diagrams();
           
            Exit();
        }

        private void Cv_HighSide_Diag_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Expand_Primary_Diagrams();
        }

        private void ShowNewSelectedPrimaryDiagram(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Show_Primary_Selected_Diagram(sender as FrameworkElement);
            Collapse_Primary_Diagrams();
            
            Exit();
        }

        private void Show_Primary_Selected_Diagram(FrameworkElement diagToShow)
        {
            string strDiagToShowName = diagToShow.Name;
            string strUnderscore = "_";
            string strChosenDiag;
            // Everything after the first underscore is kept: "Cv_IEC_HighSide_1P" gives
            // "IEC_HighSide_1P", which is then matched against "Cv_IEC_HighSide_1P_Inside". A name
            // with no underscore gives IndexOf -1, and the whole name is kept.
            int nUnderscore = strDiagToShowName.IndexOf(strUnderscore);
            strChosenDiag = strDiagToShowName.Substring(nUnderscore + 1, strDiagToShowName.Length - (nUnderscore + 1));
            if (m_bAutoTransformer)
            {
                // Autotransformer picks are shown on the default canvases, so "_Auto_" is reduced
                // to "_", e.g. "IEC_HighSide_Auto_Y" becomes "IEC_HighSide_Y".
                strChosenDiag = strChosenDiag.Replace("_Auto_", "_");
            }
            // Every child of Cv_HighSide_Inside must be a Canvas, because the typed foreach casts
            // each one and throws on any other element.
            foreach (Canvas canv in this.Cv_HighSide_Inside.Children)
            {
                if (("Cv_" + strChosenDiag + "_Inside") == canv.Name)
                {
                    canv.Visibility = Visibility.Visible;
                    defaultLowSide(strChosenDiag);
                }
                else
                {
                    canv.Visibility = Visibility.Collapsed;
                }
            }
        }

        override public void ForceDiagram(int StandardVal, int WindingIndex, string PrimaryDiagram, string SecondaryDiagram)
        {
            // The integers are cast straight to the enums with no range check.
            m_Standard = (Standard)StandardVal;
            m_Winding = (Winding)WindingIndex;
            // "AutoTransformer" is displayed as the Ya0 diagram, with the flag set.
            if (PrimaryDiagram == "AutoTransformer")
            {
                m_bAutoTransformer = true;
                PrimaryDiagram = "Ya0";
            }
            else
            {
                m_bAutoTransformer = false;
            }
            string stdName = GetCurrentStandardString();
            Cv_HighSide_Container.Margin = new Thickness(125, 125, 0, 0);
            Collapse_Primary_Diagrams();

            // For example, with standard string "IEC", "D" becomes "IEC_HighSide_D" and is looked
            // up as "Cv_IEC_HighSide_D_Inside".
            PrimaryDiagram = stdName + "_HighSide_" + PrimaryDiagram;
            SecondaryDiagram = stdName + "_LowSide_" + SecondaryDiagram;

            bool bNotPhaseShift = false;
            foreach (Canvas canv in this.Cv_HighSide_Inside.Children)
            {
                if (canv.Name == "Cv_" + PrimaryDiagram + "_Inside")
                {
                    bNotPhaseShift = true;
                    canv.Visibility = Visibility.Visible;
                    // The default low side is set first, so a non-empty SecondaryDiagram below can
                    // override it.
                    defaultLowSide(PrimaryDiagram);
                }
                else
                {
                    canv.Visibility = Visibility.Collapsed;
                }   
            }
            if (bNotPhaseShift)
            {
                // An empty SecondaryDiagram leaves the default chosen by defaultLowSide in place.
                if (SecondaryDiagram != stdName + "_LowSide_")
                    m_SecondaryReturnValue = "Cv_" + SecondaryDiagram + "_Inside";
            }
            else if (m_Standard == Standard.STD_IEC)
            {
                // An unknown primary falls back to single phase under IEC, which selects the low
                // side "Cv_IEC_LowSide_1P_h0_Inside". Under other standards, every canvas stays
                // collapsed.
                Show_Primary_Selected_Diagram(Cv_IEC_HighSide_1P);
            }
            
            Expand_Primary_Diagrams();
        }

        /// <summary>
        /// Maps four high-side names to their default low-side canvas; any other name leaves
        /// m_SecondaryReturnValue unchanged.
        /// </summary>
        private void defaultLowSide(string nameOfHigh)
        {
            if (nameOfHigh == "IEC_HighSide_1P")
            {
                m_SecondaryReturnValue = "Cv_IEC_LowSide_1P_h0_Inside";
            }
            else if (nameOfHigh == "IEC_HighSide_D")
            {
                m_SecondaryReturnValue = "Cv_IEC_LowSide_D_d0_Inside";
            }
            else if (nameOfHigh == "IEC_HighSide_Y")
            {
                m_SecondaryReturnValue = "Cv_IEC_LowSide_Y_yn0_Inside";
            }
            else if (nameOfHigh == "IEC_HighSide_YN")
            {
                m_SecondaryReturnValue = "Cv_IEC_LowSide_YN_yn0_Inside";
            }
        }

        protected override string GetLastPrimaryDiagram()
        {
            string strPrimaryID = "";
            // If several canvases are visible, the last one wins; if none are, the result is an
            // empty string.
            foreach (Canvas canv in Cv_HighSide_Inside.Children)
            {
                if (canv.Visibility == Visibility.Visible)
                    strPrimaryID = canv.Name;
            }
            return strPrimaryID;
        }
    }
}
