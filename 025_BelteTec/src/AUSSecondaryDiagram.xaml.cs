/*
 * Code-behind for a diagram window that shows the low-side (secondary) half of a winding diagram
 * and its expandable detail views, with every lookup done by building element names as strings and
 * comparing them to the names of canvases declared in XAML. ForceDiagram is the entry point: it
 * records the standard and winding, stores the high-side canvas name in m_PrimaryReturnValue,
 * picks the visible low-side canvas and may open the expanded view. The expand, highlight and
 * cancel methods then re-parse m_PrimaryReturnValue or the names of clicked elements to find the
 * matching "_Diags", "_Arcs" and "Arc_" children. Mouse handlers move between three levels: the
 * collapsed window, the first expanded diagram, and a sub-diagram.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Expression.Shapes;

namespace BelteTec
{
    /// <summary>
    /// Interaction logic for AUSSecondaryDiagram.xaml
    /// </summary>
    public partial class AUSSecondaryDiagram : DiagramWindow
    {

        public AUSSecondaryDiagram() : base()
        {

            // Creates the named canvases from the XAML, so it must run before any Cv_ field is
            // touched.
            this.InitializeComponent();

        }


        private Canvas GetSecondaryCanvasByStandard()
        {
            // Returns the Aus canvas whatever m_Standard holds.
            return Cv_Aus_LowSide_Expanded_Diagrams;
        }


        #region expanded diagram methods
        private void Collapse_Secondary_Diagrams()
        {
            // Hides the shared backdrop and every child of the expanded canvas, first-level and
            // sub-diagram alike. Each child is cast to Canvas, so a child of any other type would
            // throw.
            Cv_Common_LowSide_Expanded_Background.Visibility = Visibility.Hidden;

            foreach (Canvas C in Cv_Aus_LowSide_Expanded_Diagrams.Children)
            {
                C.Visibility = Visibility.Hidden;
            }
        }

        private void Expand_Secondary_Diagrams()
        {
            // Opens the first-level expanded diagram that matches the high-side name stored by
            // ForceDiagram, then shows the backdrop. Other children keep their visibility, so
            // callers hide them first.
            string strCurr_Standard = GetCurrentStandardString();

            string strDiagTokens = "";

            strDiagTokens = m_PrimaryReturnValue;
            string strLeftDelimiter = "_";
            string strRightDelimiter = "";
            string strReturnVal = "";
            int ltemp1 = -1;
            int ltemp2 = -1;


            // Searching from index 12 skips the "Cv_" prefix and the standard, landing on the
            // underscore after "HighSide". Example: "Cv_Aus_HighSide_Y_Inside" (length 24) gives
            // 15. The length 24 - 15 - 8 removes that underscore and the 7-character "_Inside",
            // giving "Y" and the canvas name "Cv_Aus_LowSide_Y_Diags".
            ltemp1 = strDiagTokens.IndexOf(strLeftDelimiter, 12);
            strReturnVal = strDiagTokens.Substring(ltemp1 + 1, strDiagTokens.Length - ltemp1 - 8);
            foreach (Canvas C in GetSecondaryCanvasByStandard().Children)
            {
                if (C.Name == "Cv_" + strCurr_Standard + "_LowSide_" + strReturnVal + "_Diags")
                {
                    C.Visibility = Visibility.Visible;
                }

            }

            Cv_Common_LowSide_Expanded_Background.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Highlights arcs for the low-side canvas that is visible. The first loop works in the
        /// first-level view for the high-side connection, and the second loop works in the
        /// sub-diagram named after the low-side connection.
        /// </summary>
        private void currentLowSideDiag()
        {

            string strDiagTokens1 = "";

            foreach (Canvas C in Cv_LowSide_Inside.Children)
            {
                // If more than one canvas is visible, the last one in child order wins. If none is
                // visible, the name stays empty and the Substring below throws.
                if (C.Visibility == Visibility.Visible)
                    strDiagTokens1 = C.Name;
            }

            string strDiagTokens2 = m_PrimaryReturnValue;


            string strLeftDelimiter1 = "_";
            string strRightDelimiter1 = "_Inside";

            string strReturnVal1 = "";
            string strReturnVal1OnlyHours = "";

            int lLeftPos1 = strDiagTokens1.IndexOf(strLeftDelimiter1);
            int lRightPos1 = strDiagTokens1.IndexOf(strRightDelimiter1);
            // For "Cv_Aus_LowSide_Y_yn0_Inside" this takes the text between the first underscore
            // and "_Inside", giving "Aus_LowSide_Y_yn0".
            strReturnVal1 = strDiagTokens1.Substring(lLeftPos1 + 1, lRightPos1 - lLeftPos1 - 1);
            // Removes every digit and '-', so "Aus_LowSide_Y_yn0" becomes "Aus_LowSide_Y_yn". This
            // is the key for the sub-diagram.
            strReturnVal1OnlyHours = new string(strReturnVal1.Where(c => c != '-' && (c < '0' || c > '9')).ToArray());


            string strLeftDelimiter2 = "_";
            string strRightDelimiter2 = "_Inside";


            string strReturnVal2 = "";
            string strReturnVal2OnlyLow = "";

            int lLeftPos2 = strDiagTokens2.IndexOf(strLeftDelimiter2);
            int lRightPos2 = strDiagTokens2.IndexOf(strRightDelimiter2);
            // Gives "Aus_HighSide_Y" from "Cv_Aus_HighSide_Y_Inside", then swaps the side, giving
            // "Aus_LowSide_Y".
            strReturnVal2OnlyLow = strDiagTokens2.Substring(lLeftPos2 + 1, lRightPos2 - lLeftPos1 - 1).Replace("HighSide", "LowSide");


            Canvas ExpandedSecondaryCanvas = GetSecondaryCanvasByStandard();
            foreach (Canvas C in ExpandedSecondaryCanvas.Children)
            {
                if (C.Name == "Cv_" + strReturnVal2OnlyLow + "_Diags")
                {
                    foreach (FrameworkElement subE in C.Children)
                    {
                        if (subE.Name == "Cv_" + strReturnVal2OnlyLow + "_Arcs")
                        {
                            // Every child of the arcs canvas is cast to Shape. An arc is
                            // highlighted if its name matches the digit-free key or the full key;
                            // all other arcs get the nearly transparent brush.
                            foreach (Shape A in (subE as Canvas).Children)
                            {

                                if (A.Name == "Arc_" + strReturnVal1OnlyHours)
                                {

                                    // Alpha 0x3F makes this the visible highlight fill, set
                                    // against the 0x02 fill used to clear an arc.
                                    A.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3F002EFF"));
                                }
                                else
                                    if (A.Name == "Arc_" + strReturnVal1)
                                    {

                                        A.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3F002EFF"));
                                    }
                                    else
                                    {
                                        A.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#02FFFFFF"));
                                    }
                            }
                        }
                    }



                }

            }


            foreach (Canvas C in ExpandedSecondaryCanvas.Children)
            {
                // In the sub-diagram only the arc with the exact name, digits included, is
                // highlighted. Example: "Arc_Aus_LowSide_Y_yn0" inside "Cv_Aus_LowSide_Y_yn_Arcs".
                if (C.Name == "Cv_" + strReturnVal1OnlyHours + "_Diags")
                {
                    foreach (FrameworkElement subE in C.Children)
                    {
                        if (subE.Name == "Cv_" + strReturnVal1OnlyHours + "_Arcs")
                        {
                            foreach (Shape A in (subE as Canvas).Children)
                            {

                                if (A.Name == "Arc_" + strReturnVal1)
                                {

                                    A.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3F002EFF"));
                                }

                                else
                                {
                                    A.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#02FFFFFF"));
                                }
                            }
                        }
                    }



                }

            }


        }



        #endregion

        #region button click event handlers
        /// <summary>
        /// Steps back one level. An open sub-diagram goes back to the first-level expanded view,
        /// and with nothing open the window collapses and exits.
        /// </summary>
        private void Cv_LowSide_Cancel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool IsDiagTurned = false;
            // Check if any of the sub Diagrams are selected to go back to main diagram

            foreach (Canvas C in GetSecondaryCanvasByStandard().Children)
            {
                string t = C.Name;
                // Counts underscores. "Cv_Aus_LowSide_Y_yn_Diags" has 5, which marks a
                // sub-diagram, while the first-level "Cv_Aus_LowSide_Y_Diags" has 4 and is left
                // alone.
                int count = t.Length - t.Replace("_", "").Length;
                // The first "_Diags" must sit at the very end of the name; a name without it gives
                // -1 and fails the test.
                if (t.IndexOf("_Diags") == t.Length - 6 && count == 5 && C.Visibility == Visibility.Visible)
                {
                    C.Visibility = Visibility.Hidden;
                    IsDiagTurned = true;
                }
            }
            if (IsDiagTurned)
            {
                // Brings the first-level diagram back, because this handler only hid the
                // sub-diagram.
                Expand_Secondary_Diagrams();
                return;
            }
            else
            {
                Collapse_Secondary_Diagrams();
                Exit();
                return;
            }


        }

        private void Cv_LowSide_Diag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Expand_Secondary_Diagrams();
        }

        /// <summary>
        /// The clicked element's name, minus everything up to and including its first underscore,
        /// becomes the key. Only "Cv_&lt;key&gt;_Diags" is shown, and every other child is hidden,
        /// including the first-level diagram.
        /// </summary>
        private void ExpandSecondarySubDiagrams(object sender, MouseButtonEventArgs e)
        {
            string strEventNameExpand = (sender as FrameworkElement).Name;

            string strLeftDelimiter = "_";
            string strReturnVal = "";

            int ltemp1 = strEventNameExpand.IndexOf(strLeftDelimiter);
            strReturnVal = strEventNameExpand.Substring(ltemp1 + 1);
            foreach (Canvas C in GetSecondaryCanvasByStandard().Children)
            {
                if (C.Name == "Cv_" + strReturnVal + "_Diags")
                {
                    C.Visibility = Visibility.Visible;

                }
                else
                {
                    C.Visibility = Visibility.Hidden;

                }

            }


            return;
        }



        /// <summary>
        /// Applies the clicked low-side choice before closing the expanded views and leaving the
        /// window.
        /// </summary>
        private void ShowSecondaryDiagram(object sender, MouseButtonEventArgs e)
        {


            Show_Secondary_Diagram(sender as FrameworkElement);
            Collapse_Secondary_Diagrams();
            Exit();
        }


        #endregion

        #region helper methods
        /// <summary>
        /// Keeps the text after the first underscore of the element's name and makes
        /// "Cv_&lt;key&gt;_Inside" the only visible low-side canvas. If no canvas has that name,
        /// all of them are hidden.
        /// </summary>
        private void Show_Secondary_Diagram(FrameworkElement diagToShow)
        {
            string strEventName = diagToShow.Name;

            string strLeftDelimiter = "_";
            string strReturnVal = "";

            int ltemp1 = strEventName.IndexOf(strLeftDelimiter);
            strReturnVal = strEventName.Substring(ltemp1 + 1, strEventName.Length - (ltemp1 + 1));

            foreach (Canvas C in Cv_LowSide_Inside.Children)
            {
                if (("Cv_" + strReturnVal + "_Inside") == C.Name)
                {
                    C.Visibility = Visibility.Visible;
                }
                else
                    C.Visibility = Visibility.Hidden;
            }

        }
        /// <summary>
        /// Does the same name-to-canvas lookup as Show_Secondary_Diagram.
        /// </summary>
        private void Show_Secondary_Selected_Diagram(FrameworkElement diagToShow)
        {
            string strEventName = diagToShow.Name;

            string strLeftDelimiter = "_";
            string strReturnVal = "";

            int ltemp1 = strEventName.IndexOf(strLeftDelimiter);
            strReturnVal = strEventName.Substring(ltemp1 + 1, strEventName.Length - (ltemp1 + 1));

            foreach (Canvas C in Cv_LowSide_Inside.Children)
            {
                if (("Cv_" + strReturnVal + "_Inside") == C.Name)
                {
                    C.Visibility = Visibility.Visible;
                }
                else
                    C.Visibility = Visibility.Hidden;
            }

        }
        #endregion


        /// <summary>
        /// StandardVal and WindingIndex are cast straight to the enums, so the caller must pass
        /// values those enums define.
        /// </summary>
        public override void ForceDiagram(int StandardVal, int WindingIndex, string PrimaryDiagram, string SecondaryDiagram)
        {
            m_Standard = (Standard)StandardVal;
            m_Winding = (Winding)WindingIndex;


            string strCurr_Standard = GetCurrentStandardString();


            string strReturnValSecondaryClone = SecondaryDiagram;
            string strReturnValPrimaryClone = PrimaryDiagram;
            // Sets a fixed offset for the low-side container before any canvas is shown.
            Cv_LowSide_Container.Margin = new Thickness(125, 125, 0, 0);
            Collapse_Secondary_Diagrams();


            // Example: PrimaryDiagram "Y" with standard "Aus" gives "Aus_HighSide_Y".
            // m_PrimaryReturnValue then becomes "Cv_Aus_HighSide_Y_Inside", the form that
            // Expand_Secondary_Diagrams and currentLowSideDiag parse.
            strReturnValPrimaryClone = strCurr_Standard + "_HighSide_" + strReturnValPrimaryClone;
            strReturnValSecondaryClone = strCurr_Standard + "_LowSide_" + strReturnValSecondaryClone;
            m_PrimaryReturnValue = "Cv_" + strReturnValPrimaryClone + "_Inside";

            bool existSecondary = false;
            foreach (Canvas C in Cv_LowSide_Inside.Children)
            {
                if (C.Name == "Cv_" + strReturnValSecondaryClone + "_Inside")
                    existSecondary = true;

            }

            // The check runs first so that an unknown SecondaryDiagram does not hide every canvas.
            // Instead it falls back to the default that defaultLowSide picks for the high side.
            if (existSecondary)
            {

                foreach (Canvas C in Cv_LowSide_Inside.Children)
                {
                    if (C.Name == "Cv_" + strReturnValSecondaryClone + "_Inside")
                        C.Visibility = Visibility.Visible;
                    else
                        C.Visibility = Visibility.Hidden;

                }
            }
            else
            {
                defaultLowSide(strReturnValPrimaryClone);
            }


            // Only the secondary and tertiary windings relabel and open the expanded view. Any
            // other winding leaves it collapsed.
            switch (m_Winding)
            {
                case Winding.WND_SECONDARY:
                    SwapWindingLetters(false);
                    Expand_Secondary_Diagrams();
                    break;
                case Winding.WND_TERTIARY:
                    SwapWindingLetters(true);
                    Expand_Secondary_Diagrams();
                    break;
            }

        }
        /// <summary>
        /// Rewrites label text in every non-arcs sub-canvas of the expanded diagrams. Secondary
        /// maps Y to X and tertiary maps X to Y. Every occurrence in a label is replaced, so a
        /// second call in the other direction reverses the first.
        /// </summary>
        private void SwapWindingLetters(bool bSwapToTertiary)
        {
            string sFrom = "Y";
            string sTo = "X";

            if (bSwapToTertiary)
            {
                sFrom = "X";
                sTo = "Y";

            }

            foreach (Canvas C in GetSecondaryCanvasByStandard().Children)
            {
                foreach (object o in C.Children)
                {
                    if (o is Canvas)
                    {
                        Canvas subC = o as Canvas;
                        // Canvases whose name contains "Arcs" are skipped, so arc shapes and their
                        // names are never changed.
                        if (subC.Name.IndexOf("Arcs") < 0)
                            foreach (object o1 in subC.Children)
                            {
                                if (o1 is Label)
                                {
                                    (o1 as Label).Content = (o1 as Label).Content.ToString().Replace(sFrom, sTo);
                                }
                            }

                    }
                }


            }
        }


        /// <summary>
        /// Maps a high-side name to its default low-side canvas. A name outside these six cases
        /// changes nothing, so whatever was visible before stays visible.
        /// </summary>
        private void defaultLowSide(string nameOfHigh)
        {

            if (nameOfHigh == "Aus_HighSide_1P")
            {
                hideLowSideOtherThan("Cv_Aus_LowSide_1P_h0_Inside");
            }
            else if (nameOfHigh == "Aus_HighSide_D")
            {
                hideLowSideOtherThan("Cv_Aus_LowSide_D_d0_Inside");
            }
            else if (nameOfHigh == "Aus_HighSide_Y")
            {
                hideLowSideOtherThan("Cv_Aus_LowSide_Y_yn0_Inside");
            }
            else if (nameOfHigh == "Aus_HighSide_YN")
            {
                hideLowSideOtherThan("Cv_Aus_LowSide_YN_yn0_Inside");
            }
            else if (nameOfHigh == "Aus_HighSide_Z")
            {
                hideLowSideOtherThan("Cv_Aus_LowSide_Z_d0_Inside");
            }
            else if (nameOfHigh == "Aus_HighSide_ZN")
            {
                hideLowSideOtherThan("Cv_Aus_LowSide_ZN_d0_Inside");
            }




        }

        /// <summary>
        /// Makes the named canvas the only visible one. An unmatched name leaves every low-side
        /// canvas hidden.
        /// </summary>
        private void hideLowSideOtherThan(string cvName)
        {
            foreach (Canvas c in Cv_LowSide_Inside.Children)
            {
                if (c.Name == cvName)
                    c.Visibility = Visibility.Visible;
                else c.Visibility = Visibility.Hidden;
            }

        }

        /// <summary>
        /// Returns the name of the last visible low-side canvas in child order, or an empty string
        /// when none is visible.
        /// </summary>
        protected override string GetLastSecondaryDiagram()
        {
            string strDiagTokens1 = "";

            foreach (Canvas C in Cv_LowSide_Inside.Children)
            {
                if (C.Visibility == Visibility.Visible)
                    strDiagTokens1 = C.Name;
            }

            return strDiagTokens1;
        }
    }
}
