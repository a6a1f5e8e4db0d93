/*
 * Drives a WPF diagram window that picks one low-side winding diagram and can open an enlarged
 * panel of related diagrams for it. Everything is keyed on canvas names built from a standard
 * string, a "HighSide"/"LowSide" part, a diagram code and a "_Inside", "_Diags" or "_Arcs" suffix.
 * ForceDiagram sets the standard, the winding and m_PrimaryReturnValue, and it must run before the
 * expanded panel can be opened, because Expand_Secondary_Diagrams parses that field. Mouse
 * handlers then move between the small picker (Cv_LowSide_Inside), the expanded panel and its
 * sub-diagrams by toggling Visibility. GetLastSecondaryDiagram reports the choice back by
 * returning the name of a visible picker canvas.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
namespace BelteTec
{
    /// <summary>
    /// Interaction logic for ANSISecondaryDiagram.xaml
    /// </summary>
    public partial class ANSISecondaryDiagram : DiagramWindow
    {
        public ANSISecondaryDiagram()
        {
            this.InitializeComponent();
        }

        private Canvas GetSecondaryCanvasByStandard()
        {
            // Returns Cv_ANSI_LowSide_Expanded_Diagrams whatever m_Standard holds, so every caller
            // works on the ANSI panel.
            Canvas retval = Cv_ANSI_LowSide_Expanded_Diagrams;
            if (m_Standard == Standard.STD_ANSI) { retval = Cv_ANSI_LowSide_Expanded_Diagrams; }
            return retval;
        }

        //Collapses the secondary Diagram
        private void Collapse_Secondary_Diagrams()
        {
            //Hides the Grey background
            this.Cv_Common_LowSide_Expanded_Background.Visibility = System.Windows.Visibility.Hidden;

            // Every child is cast to Canvas, so a child of any other type throws
            // InvalidCastException here.
            foreach (Canvas c in this.Cv_ANSI_LowSide_Expanded_Diagrams.Children)
            {
                c.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        //Expands the secondary Diagram
        private void Expand_Secondary_Diagrams()
        {
            string StdString = GetCurrentStandardString();
            string primaryReturnValue = "";
            primaryReturnValue = m_PrimaryReturnValue;

            string begin = "_";
            string insideEnd = "";
            int beginIndex;

            // The search starts at index 12, inside "HighSide", so it finds the underscore that
            // follows "Cv_ANSI_HighSide". The length subtracts 8: the 7 characters of "_Inside"
            // plus the skipped underscore. Example: "Cv_ANSI_HighSide_D_Inside" has length 25 and
            // the underscore is at 16, so Substring(17, 1) gives "D". That matches
            // "Cv_ANSI_LowSide_D_Diags" below. This holds only for a four-letter standard string.
            beginIndex = primaryReturnValue.IndexOf(begin, 12);
            insideEnd = primaryReturnValue.Substring(beginIndex + 1, primaryReturnValue.Length - beginIndex - 8);

            foreach (Canvas c in GetSecondaryCanvasByStandard().Children)
            {
                // More than one child can match; every match is shown and the other children keep
                // their current visibility.
                if (c.Name == "Cv_" + StdString + "_LowSide_" + insideEnd + "_Diags")
                {
                    c.Visibility = System.Windows.Visibility.Visible;
                }
            }
            this.Cv_Common_LowSide_Expanded_Background.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Tints the arcs that match the visible picker diagram in two places: the top-level
        /// expanded diagram for the primary, and the sub-diagram named after the choice with its
        /// digits removed. Matching arcs get one fill and all other arcs get a near-transparent
        /// fill.
        /// </summary>
        private void currentLowSideDiag()
        {
            string scrName = "";
            foreach (Canvas c in this.Cv_LowSide_Inside.Children)
            {
                if ((int)c.Visibility == (int)System.Windows.Visibility.Visible)
                {
                    scrName = c.Name;
                }
            }

            string primaryReturnValue = m_PrimaryReturnValue;

            string begin = "_";
            string end = "_Inside";
            string retval = "";
            string retvalHigh = "";
            int beginIndex;
            int endIndex;

            // Needs a visible child of Cv_LowSide_Inside. If none is visible, scrName stays empty,
            // IndexOf returns -1 and Substring throws. Example: "Cv_ANSI_LowSide_D_d0_Inside"
            // gives retval "ANSI_LowSide_D_d0" and, once '-' and digits are removed, retvalHigh
            // "ANSI_LowSide_D_d".
            beginIndex = scrName.IndexOf(begin);
            endIndex = scrName.IndexOf(end);
            retval = scrName.Substring(beginIndex + 1, endIndex - beginIndex - 1);
            retvalHigh = new string(retval.Where(c => c != '-' && (c < '0' || c > '9')).ToArray());

            string begin2 = "_";
            string end2 = "_Inside";
            string retval2 = "";
            int beginIndex2;
            int endIndex2;

            beginIndex2 = primaryReturnValue.IndexOf(begin2);
            endIndex2 = primaryReturnValue.IndexOf(end2);
            // Example: "Cv_ANSI_HighSide_D_Inside" yields "ANSI_HighSide_D" and then
            // "ANSI_LowSide_D", which names the top-level expanded canvas. The length uses
            // beginIndex from scrName; it gives the same cut when both names begin with "Cv_".
            retval2 = primaryReturnValue.Substring(beginIndex2 + 1, endIndex2 - beginIndex - 1).Replace("HighSide", "LowSide");

            Canvas secondaryCanvas = GetSecondaryCanvasByStandard();

            foreach (Canvas c in secondaryCanvas.Children)
            {
                if (c.Name == "Cv_" + retval2 + "_Diags")
                {
                    foreach (var child in c.Children)
                    {
                        // Children are cast to FrameworkElement and the arcs' children to Shape,
                        // so any other element type in these canvases throws.
                        if (((FrameworkElement)child).Name == "Cv_" + retval2 + "_Arcs")
                        {
                            foreach (var constituent in ((Canvas)child).Children)
                            {
                                if (((Shape)constituent).Name == "Arc_" + retvalHigh)
                                {
                                    ((Shape)constituent).Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3F002EFF"));
                                }
                                else if (((Shape)constituent).Name == "Arc_" + retval)
                                {
                                    ((Shape)constituent).Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3F002EFF"));
                                }
                                else
                                {
                                    ((Shape)constituent).Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#02FFFFFF"));
                                }
                            }
                        }
                    }
                }
            }

            // The second pass tints only arcs that match the full choice, inside the sub-diagram
            // named by retvalHigh.
            foreach (Canvas c in secondaryCanvas.Children)
            {
                if (c.Name == "Cv_" + retvalHigh + "_Diags")
                {
                    foreach (var child in c.Children)
                    {
                        if (((FrameworkElement)child).Name == "Cv_" + retvalHigh + "_Arcs")
                        {
                            foreach (var constituent in ((Canvas)child).Children)
                            {
                                if (((Shape)constituent).Name == "Arc_" + retval)
                                {
                                    ((Shape)constituent).Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3F002EFF"));
                                }
                                else
                                {
                                    ((Shape)constituent).Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#02FFFFFF"));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Acts as a back button. If a sub-diagram is open, it is hidden and the top-level expanded
        /// diagram is shown again. Otherwise the panel collapses and Exit is called.
        /// </summary>
        private void Cv_LowSide_Cancel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool formerDiag = false;
            foreach (Canvas c in GetSecondaryCanvasByStandard().Children)
            {
                string p = c.Name;
                // Counts underscores. Sub-diagrams such as "Cv_ANSI_LowSide_D_d0_Diags" have 5,
                // while top-level ones such as "Cv_ANSI_LowSide_D_Diags" have 4. Only sub-diagrams
                // are also required to have "_Diags" as their first and final occurrence.
                int substringCount = p.Length - p.Replace("_", "").Length;
                if ((p.IndexOf("_Diags") == (p.Length - 6)) && (substringCount == 5) && ((int)c.Visibility == (int)System.Windows.Visibility.Visible))
                {
                    c.Visibility = System.Windows.Visibility.Hidden;
                    formerDiag = true;
                }
            }
            if (formerDiag)
            {
                Expand_Secondary_Diagrams();
            }
            else
            {
                Collapse_Secondary_Diagrams();
                Exit();
            }
        }

        private void Cv_LowSide_Diag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Expand_Secondary_Diagrams();
        }

        private void ExpandSecondarySubDiagrams(object sender, MouseButtonEventArgs e)
        {
            // Takes everything after the sender's first underscore as the diagram key, so a sender
            // named "X_ANSI_LowSide_D_d0" opens "Cv_ANSI_LowSide_D_d0_Diags". Every other child,
            // including the top-level diagram, is hidden, which is the state the cancel handler
            // detects.
            string senderName = ((FrameworkElement)sender).Name;
            string begin = "_";
            string indexName = "";
            int beginIndex;
            beginIndex = senderName.IndexOf(begin);
            indexName = senderName.Substring(beginIndex + 1);

            foreach (Canvas c in GetSecondaryCanvasByStandard().Children)
            {
                if (c.Name == "Cv_" + indexName + "_Diags")
                {
                    c.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    c.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        private void ShowSecondaryDiagram(object sender, MouseButtonEventArgs e)
        {
            // Selects the picker canvas first, then collapses the panel and exits, so
            // GetLastSecondaryDiagram sees the new choice.
            Show_Secondary_Diagram((FrameworkElement)sender);
            Collapse_Secondary_Diagrams();
            Exit();
        }

        private void Show_Secondary_Diagram(FrameworkElement diagToShow)
        {
            // Uses the same naming rule as ExpandSecondarySubDiagrams but targets "_Inside"
            // canvases in the picker. Exactly the matching canvas ends up visible, or none if no
            // name matches.
            string diagName = diagToShow.Name;
            string begin = "_";
            string insideEnd = "";
            int beginIndex;
            beginIndex = diagName.IndexOf(begin);
            insideEnd = diagName.Substring(beginIndex + 1, diagName.Length - (beginIndex + 1));

            foreach (Canvas c in this.Cv_LowSide_Inside.Children)
            {
                if (("Cv_" + insideEnd + "_Inside") == c.Name)
                {
                    c.Visibility = System.Windows.Visibility.Visible;
                }
                else { c.Visibility = System.Windows.Visibility.Hidden; }
            }
        }
        private void Show_Secondary_Selected_Diagram(FrameworkElement diagToShow)
        {
            string diagName = diagToShow.Name;
            string begin = "_";
            string insideEnd = "";
            int beginIndex;
            beginIndex = diagName.IndexOf(begin);
            insideEnd = diagName.Substring(beginIndex + 1, diagName.Length - (beginIndex + 1));

            foreach (Canvas c in this.Cv_LowSide_Inside.Children)
            {
                if (("Cv_" + insideEnd + "_Inside") == c.Name)
                {
                    c.Visibility = System.Windows.Visibility.Visible;
                }
                else { c.Visibility = System.Windows.Visibility.Hidden; }
            }
        }
        public override void ForceDiagram(int StandardVal, int WindingIndex, string PrimaryDiagram, string SecondaryDiagram)
        {
            // Integers are cast to the enums without range checks; undefined values fall through
            // the winding switch and get no special handling.
            m_Standard = (DiagramWindow.Standard)StandardVal; //Cast
            m_Winding = (DiagramWindow.Winding)WindingIndex; //Cast
            string StdString = GetCurrentStandardString();
            // Resets the picker position on every call.
            Cv_LowSide_Container.Margin = new Thickness(125, 125, 0, 0);

            Collapse_Secondary_Diagrams();

            // Example: the standard string "ANSI" with the primary "D" and the secondary "D_d0"
            // gives "ANSI_HighSide_D" and "ANSI_LowSide_D_d0". m_PrimaryReturnValue then becomes
            // "Cv_ANSI_HighSide_D_Inside", the layout that Expand_Secondary_Diagrams parses.
            PrimaryDiagram = StdString + "_HighSide_" + PrimaryDiagram;
            SecondaryDiagram = StdString + "_LowSide_" + SecondaryDiagram;

            m_PrimaryReturnValue = "Cv_" + PrimaryDiagram + "_Inside";

            bool secondaryDiagramFound = false;

            // The first pass only checks for a match, so an unknown secondary name leaves the
            // picker untouched until defaultLowSide picks a fallback.
            foreach (Canvas c in this.Cv_LowSide_Inside.Children)
            {
                if (c.Name == "Cv_" + SecondaryDiagram + "_Inside")
                {
                    secondaryDiagramFound = true;
                }
            }

            if (secondaryDiagramFound)
            {
                foreach (Canvas c in this.Cv_LowSide_Inside.Children)
                {
                    if (c.Name == "Cv_" + SecondaryDiagram + "_Inside")
                    {
                        c.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        c.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
            else
            {
                // The fallback receives the prefixed primary name, such as "ANSI_HighSide_D".
                defaultLowSide(PrimaryDiagram);
            }

            // Only the secondary and tertiary windings relabel the diagrams and open the panel;
            // any other winding leaves it collapsed from the earlier call.
            switch (m_Winding)
            {
                case DiagramWindow.Winding.WND_SECONDARY:
                    SwapWindingLetters(false);
                    Expand_Secondary_Diagrams();
                    break;

                case DiagramWindow.Winding.WND_TERTIARY:
                    SwapWindingLetters(true);
                    Expand_Secondary_Diagrams();
                    break;
            }
        }

        /// <summary>
        /// Rewrites the label text in the expanded diagrams. Secondary turns Y into X and tertiary
        /// turns X into Y, so switching windings flips the labels back and forth. Every occurrence
        /// of the letter in a label is replaced.
        /// </summary>
        private void SwapWindingLetters(bool bSwapToTertiary)
        {
            string oldLetter = "Y";
            string newLetter = "X";

            if (bSwapToTertiary)
            {
                oldLetter = "X";
                newLetter = "Y";
            }

            foreach (Canvas c in GetSecondaryCanvasByStandard().Children)
            {
                foreach (var d in c.Children)
                {
                    // Only child canvases whose names do not contain "Arcs" are searched, and only
                    // their Label children change; the arc shapes keep their names and fills.
                    if (d is Canvas) // d could be Text_YX etc.
                    {
                        Canvas temp = d as Canvas;
                        if (temp.Name.IndexOf("Arcs") < 0)
                        {
                            foreach (var e in temp.Children)
                            {
                                if (e is Label)
                                {
                                    (e as Label).Content = (e as Label).Content.ToString().Replace(oldLetter, newLetter);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps each known primary to a default picker canvas. A primary outside the list leaves
        /// the picker visibility unchanged, possibly with nothing visible.
        /// </summary>
        private void defaultLowSide(string nameOfHigh)
        {
            if (nameOfHigh == "ANSI_HighSide_1P")
            {
                hideLowSideOtherThan("Cv_ANSI_LowSide_1P_h0_Inside");
            }
            else if (nameOfHigh == "ANSI_HighSide_3phAuto")
            {
                hideLowSideOtherThan("Cv_ANSI_LowSide_3phAuto_Inside");
            }
            else if (nameOfHigh == "ANSI_HighSide_Vreg")
            {
                hideLowSideOtherThan("Cv_ANSI_LowSide_Vreg_Inside");
            }
            else if (nameOfHigh == "ANSI_HighSide_D")
            {
                hideLowSideOtherThan("Cv_ANSI_LowSide_D_d0_Inside");
            }
            else if (nameOfHigh == "ANSI_HighSide_Y")
            {
                hideLowSideOtherThan("Cv_ANSI_LowSide_Y_yn0_Inside");
            }
            else if (nameOfHigh == "ANSI_HighSide_YN")
            {
                hideLowSideOtherThan("Cv_ANSI_LowSide_YN_yn0_Inside");
            }
            else if (nameOfHigh == "ANSI_HighSide_Z")
            {
                hideLowSideOtherThan("Cv_ANSI_LowSide_Z_y5_Inside");
            }
            else if (nameOfHigh == "ANSI_HighSide_ZN")
            {
                hideLowSideOtherThan("Cv_ANSI_LowSide_ZN_y5_Inside");
            }
        }

        /// <summary>
        /// Shows only the canvas with exactly this name and hides every other child.
        /// </summary>
        private void hideLowSideOtherThan(string cvName)
        {
            foreach (Canvas c in this.Cv_LowSide_Inside.Children)
            {
                if (c.Name == cvName)
                {
                    c.Visibility = Visibility.Visible;
                }
                else
                {
                    c.Visibility = Visibility.Hidden;
                }
            }
        }

        protected override string GetLastSecondaryDiagram()
        {
            // Returns an empty string when no picker canvas is visible. If several are visible,
            // the last one in child order wins.
            string secondaryReturn = "";

            foreach (Canvas c in this.Cv_LowSide_Inside.Children)
            {
                if ((int)c.Visibility == (int)System.Windows.Visibility.Visible)
                {
                    secondaryReturn = c.Name;
                }
            }

            return secondaryReturn;
        }
    }
}
