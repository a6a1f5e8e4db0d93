/*
 * Drives a WPF picker for the low-side (secondary) winding diagram of an IEC transformer by
 * switching the Visibility of named canvases. Every lookup builds canvas names from strings:
 * ForceDiagram stores m_PrimaryReturnValue as "Cv_<standard>_HighSide_<name>_Inside", and later
 * methods cut that name or a sender's name apart at underscores. ForceDiagram shows a matching or
 * default low-side diagram under Cv_LowSide_Inside and, for secondary or tertiary windings,
 * relabels X/Y and opens the picker. In the picker, a top-level group leads to sub-diagram groups,
 * picking a diagram shows it and calls Exit, and cancel steps back one level.
 * GetLastSecondaryDiagram reports the visible low-side canvas.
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
    /// Interaction logic for IECSecondaryDiagram.xaml
    /// </summary>
    public partial class IECSecondaryDiagram : DiagramWindow
    {
        public IECSecondaryDiagram()
        {
            InitializeComponent();
        }

        
        /// <summary>
        /// Ignores the current standard and returns the IEC expanded canvas, so every picker search
        /// runs over the same list of group canvases.
        /// </summary>
        private Canvas GetSecondaryCanvasByStandard()
        {
            return Cv_IEC_LowSide_Expanded_Diagrams;
        }

        /// <summary>
        /// the method hides the canvases on the lowside
        /// </summary>
        private void Collapse_Secondary_Diagrams()
        {
            // Hides the shared background together with every group, top-level and sub-diagram
            // alike, so no partial picker state remains.
            Cv_Common_LowSide_Expanded_Background.Visibility = Visibility.Collapsed;

            // Each child must be a Canvas, because the foreach casts it and any other element type
            // would throw.
            foreach (Canvas subGhrp in Cv_IEC_LowSide_Expanded_Diagrams.Children)
                subGhrp.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// the method shows the expanded lowside diagrams that match the current highside diagram
        /// </summary>
        private void Expand_Secondary_Diagrams()
        {
            string cSt = GetCurrentStandardString();

            string nameOfWindingName = "";

            nameOfWindingName = m_PrimaryReturnValue;

            string startDelim = "_";
            string endDelim = "_";

            string temp1 = "";
            // Searching from index 12 skips the underscores in "Cv_IEC_" and finds the one after
            // "HighSide". For "Cv_IEC_HighSide_Y_Inside" (length 24) this gives 15.
            int startDelimIndex = nameOfWindingName.IndexOf(startDelim, 12);
            // Reduces to Length - 7, which is the underscore that starts "_Inside". In the
            // example, 24 - 7 = 17.
            int endDelimIndex = (nameOfWindingName.Length - startDelimIndex - 7)+ startDelimIndex;
            // Takes the text between the two underscores. The example gives Substring(16, 1) =
            // "Y", so the group "Cv_IEC_LowSide_Y_Diags" is shown.
            temp1 = nameOfWindingName.Substring(startDelimIndex + 1, endDelimIndex - startDelimIndex - 1);

            foreach (Canvas Ghrp in GetSecondaryCanvasByStandard().Children)
            {

                // Groups that do not match are left as they are, so callers collapse the
                // sub-diagram groups first when they need only this one visible.
                if (Ghrp.Name == "Cv_" + cSt + "_LowSide_" + temp1 + "_Diags")
                    Ghrp.Visibility = Visibility.Visible;

            }
            Cv_Common_LowSide_Expanded_Background.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// the method highlights the arcs of the current lowside diagram in the highside and lowside groups
        /// </summary>
        private void currentLowSideDiag()
        {

            string uName = "";

            // Keeps the name of the last visible low-side canvas. At least one must be visible, or
            // uName stays empty and the Substring below throws.
            foreach (Canvas Ghrp in Cv_LowSide_Inside.Children)

                if (Ghrp.Visibility == Visibility.Visible)
                    uName = Ghrp.Name;

            string nameOfHighWindingName = m_PrimaryReturnValue;
            string startWindingDelim = "_";
            string endWindingDelim = "_Inside";
            string nameOfWindingName = "";
            string nameOfLowWindingName = "";

            int startWindingDelimIndex = uName.IndexOf(startWindingDelim);
            int endWindingDelimIndex = uName.IndexOf(endWindingDelim);

            // Takes the text between the first "_" and "_Inside". "Cv_IEC_LowSide_Y_yn0_Inside"
            // gives "IEC_LowSide_Y_yn0".
            nameOfWindingName = uName.Substring(startWindingDelimIndex + 1, endWindingDelimIndex - startWindingDelimIndex - 1);

            // Removes digits and hyphens to get the family key, so "IEC_LowSide_Y_yn0" becomes
            // "IEC_LowSide_Y_yn". That key names both an arc in the top-level group and a
            // sub-diagram group.
            nameOfLowWindingName = new string(nameOfWindingName.Where(c => c != '-' && (c < '0' || c > '9')).ToArray());


            //high diag


            string startHighWindingDelim = "_";
            string endHighWindingDelim = "_Inside";

            string temp11 = "";
            int startHighWindingDelimIndex = nameOfHighWindingName.IndexOf(startWindingDelim);
            int endHighWindingDelimIndex = nameOfHighWindingName.IndexOf(endWindingDelim);
            // Cuts the high-side key the same way and maps it to its low-side group.
            // "Cv_IEC_HighSide_Y_Inside" becomes "IEC_LowSide_Y".
            temp11 = nameOfHighWindingName.Substring(startHighWindingDelimIndex + 1, endHighWindingDelimIndex - startHighWindingDelimIndex - 1).Replace("HighSide", "LowSide");

            Canvas cv = GetSecondaryCanvasByStandard();

            // In the top-level group, the arc for the family ("Arc_IEC_LowSide_Y_yn") or for the
            // exact diagram gets the highlight brush and every other arc gets the faint one. The
            // loop that follows does the same inside the family's own sub-diagram group, matching
            // the exact diagram name only.
            foreach (Canvas Ghrp in cv.Children)
            {
                //high
                if (Ghrp.Name == "Cv_" + temp11 + "_Diags")
                    foreach (FrameworkElement G in Ghrp.Children)
                        if (G.Name == "Cv_" + temp11 + "_Arcs")
                            foreach (Shape S in (G as Canvas).Children)
                                if (S.Name == "Arc_" + nameOfLowWindingName)
                                    S.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3F002EFF"));                                  
                                else if (S.Name == "Arc_" + nameOfWindingName)
                                    S.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3F002EFF"));
                                else
                                    S.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#02FFFFFF"));

            }
            //low
            foreach (Canvas Ghrp in cv.Children)
                if (Ghrp.Name == "Cv_" + nameOfLowWindingName + "_Diags")
                    foreach (FrameworkElement G in Ghrp.Children)
                        if (G.Name == "Cv_" + nameOfLowWindingName + "_Arcs")
                            foreach (Shape S in (G as Canvas).Children)
                                if (S.Name == "Arc_" + nameOfWindingName)
                                    S.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3F002EFF"));
                                else
                                    S.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#02FFFFFF"));

        }

        /// <summary>
        /// the method is activated when the cancel button is pressed and returns to the last visible diagram
        /// </summary>
        private void Cv_LowSide_Cancel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A visible group whose name ends in "_Diags" with exactly five underscores is a
            // sub-diagram group, such as "Cv_IEC_LowSide_Y_yn_Diags". Top-level groups such as
            // "Cv_IEC_LowSide_Y_Diags" have four.
            bool subDiagramsHidden = false;

            foreach (Canvas subGhrp in GetSecondaryCanvasByStandard().Children)
            {
                string groupName = subGhrp.Name;
                int underscoreCount = groupName.Length - groupName.Replace("_", "").Length;
                if (groupName.IndexOf("_Diags") == groupName.Length - 6 && underscoreCount == 5 && subGhrp.Visibility == Visibility.Visible)
                {
                    subGhrp.Visibility = Visibility.Collapsed;
                    subDiagramsHidden = true;
                }
            }
            // If a sub-diagram group was open, cancel goes back to the top-level group. Otherwise
            // the picker is closed and the window exits.
            if (subDiagramsHidden == true)
                Expand_Secondary_Diagrams();
            else
            {
                Collapse_Secondary_Diagrams();
                Exit();
            }
        }

        /// <summary>
        /// the method show the hidden circles that encompass all the diagrams
        /// </summary>
        private void Cv_LowSide_Diag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Expand_Secondary_Diagrams();
        }

        /// <summary>
        /// the method expands the sub diagrams of the pressed topology
        /// </summary>
        private void ExpandSecondarySubDiagrams(object sender, MouseButtonEventArgs e)
        {
            // Everything after the first underscore in the sender's name is the group key. That
            // key gets the "Cv_" prefix and the "_Diags" suffix.
            string cName = (sender as FrameworkElement).Name;

            string startDelim = "_";

            string setringName;

            int startDelimIndex = cName.IndexOf(startDelim);
            
            setringName = cName.Substring(startDelimIndex + 1);

            // Every other group is collapsed, including the top-level one, so only the chosen
            // sub-diagram group stays visible. The background is not changed.
            foreach (Canvas subGhrp in GetSecondaryCanvasByStandard().Children)
            {
                if (subGhrp.Name == "Cv_" + setringName + "_Diags")
                    subGhrp.Visibility = Visibility.Visible;
                else
                    subGhrp.Visibility = Visibility.Collapsed;

            }
        }

        /// <summary>
        /// gets called when the user selects a winding diagram
        /// </summary>
        private void ShowSecondaryDiagram(object sender, MouseButtonEventArgs e)
        {
            // Shows the selection before collapsing the picker and exiting, so
            // GetLastSecondaryDiagram can report it afterwards.
            Show_Secondary_Diagram(sender as FrameworkElement);
            Collapse_Secondary_Diagrams();
            Exit();
        }

        /// <summary>
        /// the method shows the desired winding diagram
        /// </summary>
        private void Show_Secondary_Diagram(FrameworkElement diagToShow)
        {
            string sName = diagToShow.Name;
            string startDelim = "_";
            string diagName;
            int startDelimIndex = sName.IndexOf(startDelim);
            // Drops the sender's name up to and including its first underscore. The rest is
            // wrapped as "Cv_<rest>_Inside" to match a low-side canvas, and every other canvas is
            // collapsed.
            diagName = sName.Substring(startDelimIndex + 1, sName.Length - (startDelimIndex + 1));

            foreach (Canvas Ghrp in Cv_LowSide_Inside.Children)
                if ("Cv_" + diagName + "_Inside" == Ghrp.Name)
                    Ghrp.Visibility = Visibility.Visible;
                else
                    Ghrp.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// the method show the selected winding diagram
        /// </summary>
        private void Show_Secondary_Selected_Diagram(FrameworkElement diagToShow)
        {
            string sName = diagToShow.Name;
            string startDelim = "_";
            string diagName;
            int startDelimIndex = sName.IndexOf(startDelim);
            // Uses the same name cut and the same show-one, collapse-others loop as
            // Show_Secondary_Diagram.
            diagName = sName.Substring(startDelimIndex + 1, sName.Length - (startDelimIndex + 1));

            foreach (Canvas Ghrp in Cv_LowSide_Inside.Children)
                if ("Cv_" + diagName + "_Inside" == Ghrp.Name)
                    Ghrp.Visibility = Visibility.Visible;
                else
                    Ghrp.Visibility = Visibility.Collapsed;
        }

        public override void ForceDiagram(int StandardVal, int WindingIndex, string PrimaryDiagram, string SecondaryDiagram)
        {
            // The integer arguments are cast straight to the Standard and Winding enums without a
            // range check.
            m_Standard = (Standard)StandardVal;
            m_Winding = (Winding)WindingIndex;

            string cSt = GetCurrentStandardString();
            Cv_LowSide_Container.Margin = new System.Windows.Thickness(125, 125, 0, 0);

            Collapse_Secondary_Diagrams();

            // The caller passes bare diagram names, and the standard and side prefixes are added
            // here. The IEC case gives, for example, "IEC_HighSide_Y".
            PrimaryDiagram = cSt + "_HighSide_" + PrimaryDiagram;

            SecondaryDiagram = cSt + "_LowSide_" + SecondaryDiagram;

            // This stored name is the format that Expand_Secondary_Diagrams and currentLowSideDiag
            // later parse.
            m_PrimaryReturnValue = "Cv_" + PrimaryDiagram + "_Inside";

            bool wasFound = false;

            // The first pass only checks whether the requested canvas exists, so visibility is
            // changed only after that is known.
            foreach (Canvas Ghrp in Cv_LowSide_Inside.Children)
            {
                if (Ghrp.Name == "Cv_" + SecondaryDiagram + "_Inside")
                {
                    wasFound = true;
                }
            }

            if (wasFound)
            {
                foreach (Canvas Ghrp in Cv_LowSide_Inside.Children)
                {
                    if (Ghrp.Name == "Cv_" + SecondaryDiagram + "_Inside")
                    {
                        Ghrp.Visibility = Visibility.Visible;

                    }
                    else
                    {
                        Ghrp.Visibility = Visibility.Collapsed;
                    }
                }
            }
            else
            {
                // The fallback covers only four IEC high-side names. For any other name the
                // low-side visibility is left unchanged.
                defaultLowSide(PrimaryDiagram);
            }


            // For windings other than secondary and tertiary, labels are not changed and the
            // picker stays collapsed.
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
        /// Replaces every occurrence of one letter in the Content text of the Labels inside each
        /// group's non-arc sub-canvases. A secondary winding turns Y into X and a tertiary winding
        /// turns X into Y.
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

            foreach (Canvas st in GetSecondaryCanvasByStandard().Children)
            {
                foreach (UIElement subst in st.Children)
                {
                    if (subst is Canvas)
                    {
                        Canvas substC = subst as Canvas;

                        // The match is case-sensitive, so only canvases whose names contain "Arcs"
                        // are skipped.
                        if (substC.Name.IndexOf("Arcs") < 0)
                        {
                            foreach (UIElement subsubst in substC.Children)
                            {
                                if (subsubst is Label)
                                {
                                    (subsubst as Label).Content = (subsubst as Label).Content.ToString().Replace(oldLetter, newLetter);
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// the method shows default lowside diagram
        /// </summary>
        private void defaultLowSide(string nameOfHigh)
        {
            // Maps each supported high-side connection to its default low-side diagram, which is
            // shown while all others are hidden.
            if (nameOfHigh == "IEC_HighSide_1P")
            {
                hideLowSideOtherThan("Cv_IEC_LowSide_1P_h0_Inside");
            }

            if (nameOfHigh == "IEC_HighSide_D")
            {
                hideLowSideOtherThan("Cv_IEC_LowSide_D_d0_Inside");
            }

            if (nameOfHigh == "IEC_HighSide_Y")
            {
                hideLowSideOtherThan("Cv_IEC_LowSide_Y_yn0_Inside");
            }

            if (nameOfHigh == "IEC_HighSide_YN")
            {
                hideLowSideOtherThan("Cv_IEC_LowSide_YN_yn0_Inside");
            }
        }

        /// <summary>
        /// the method hides all the diagrams children of Cv_LowSide_Inside, besides cvName
        /// </summary>
        private void hideLowSideOtherThan(string cvName)
        {
            // Each child of Cv_LowSide_Inside must be a Canvas, and exactly the one whose name
            // equals cvName ends up visible.
            foreach (Canvas subGhrp in Cv_LowSide_Inside.Children)
            {
                if (subGhrp.Name == cvName)
                {
                    subGhrp.Visibility = Visibility.Visible;
                }
                else
                {
                    subGhrp.Visibility = Visibility.Collapsed;
                }
            }
        }

        protected override string GetLastSecondaryDiagram()
        {
            string name = "";

            // Returns the name of the last visible canvas in child order, or an empty string when
            // none is visible.
            foreach (Canvas subGhrp in Cv_LowSide_Inside.Children)
                if (subGhrp.Visibility == Visibility.Visible)
                    name = subGhrp.Name;
            
            return name;
        }

    }

}
