using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace BelteTec
{
    /// <summary>
    /// Base class to \ref DiagramControllerInterface_cs "DiagramController"'s diagram controls
    /// 
    /// This class encapsulates all neccessary parts for the common dialog window the diagrams are embedded into, including the initalisation,
    /// the standard and winding enums, the active flag preventing the window being shown multiple times, the standard string getter and the 
    /// SomeEvent. Therefore, it also exposes its three virtual functions to be overloaded (ForceDiagram, 
    /// GetLastPrimaryDiagram and GetLastSecondaryDiagram) and the window deactivation function (Exit).
    /// </summary>
    public class DiagramWindow : Window
    {
        [SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly")]
        public delegate void MyEventHandler(Object sender, EventArgs e);


        #region Attributes
        /// <summary>
        /// Current standard, encapsulate usage in defined accessor
        /// </summary>
        public Standard m_Standard;

        /// <summary>
        /// Current winding, encapsulate usage in defined accessor
        /// </summary>
        public Winding m_Winding;
        #endregion
        

        #region Internal attributes
        // Create the event from the delegate and event arguments.
        public event MyEventHandler SomeEvent;
        #endregion

        #region Functions

        /// <summary>
        /// Constructor
        /// </summary>
        public DiagramWindow()
        {
            ShowInTaskbar = false;
        }

        /// <summary>
        /// Force window to selection and show dialog
        /// </summary>
        /// <param name="StandardVal">The standard specifier</param>
        /// <param name="WindingIndex">The winding specifier</param>
        /// <param name="PrimaryDiagram">The currently selected primary diagram, string.empty if no selection exists</param>
        /// <param name="SecondaryDiagram">The currently selected secondary diagram, string.empty if no selection exists</param>
        public void ShowDialog(int StandardVal, int WindingIndex, String PrimaryDiagram, String SecondaryDiagram)
        {
            // Embed shower in function to prevent thread sync issues
            DependencyPropertyChangedEventHandler Shower = new DependencyPropertyChangedEventHandler(this.ActivateWrapper);

            // Force activation
            m_bWindowIsActive = true;

            // Force the diagram here, guaranteeing that is has happened at the next possible time
            ForceDiagram(StandardVal, WindingIndex, PrimaryDiagram, SecondaryDiagram);

            // Set function to run once window is shown
            IsVisibleChanged += Shower;

            // Show window in dialog mode
            ShowDialog();

            // Release function
            IsVisibleChanged -= Shower;
        }

        /// <summary>
        /// Force keyboard focus on this window and all child objects on Active
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void Window_Activated(object sender, EventArgs e)
        {
            Focus();
        }

        /// <summary>
        /// Deactivate the window if necessary; calls Exit().
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void Window_Deactivated(object sender, EventArgs e)
        {
            Exit();
        }

        /// <summary>
        /// Embedding function to force window show and activation after window is drawn
        /// </summary>
        private void ActivateWrapper(Object sender, DependencyPropertyChangedEventArgs e)
        {
            Activate();
        }
        #endregion

        #region Accessors
        /// <summary>
        /// Retrieves string Indicator for current Standard. Used for result output ("ANSI"/"IEC"/"Aus")
        /// </summary>
        /// <returns>String indicating the current Standard</returns>
        protected string GetCurrentStandardString()
        {
            string sRet = "";

            if (m_Standard == Standard.STD_ANSI)
            { 
                sRet = "ANSI"; 
            }
            else if (m_Standard == Standard.STD_IEC)
            { 
                sRet = "IEC"; 
            }
            else if (m_Standard == Standard.STD_AUS)
            {
                sRet = "Aus";
            }

            return sRet;
        }

        #region Virtual functions
        /// <summary>
        /// Force matching diagrams setup (parent ref dialog items interface)
        /// </summary>
        /// <param name="StandardVal">The standard specifier</param>
        /// <param name="WindingIndex">The winding specifier</param>
        /// <param name="PrimaryDiagram">The currently selected primary diagram, string.empty if no selection exists</param>
        /// <param name="SecondaryDiagram">The currently selected secondary diagram, string.empty if no selection exists</param>
        public virtual void ForceDiagram(int StandardVal, int WindingIndex, String PrimaryDiagram, String SecondaryDiagram)
        {
        }

        /// <summary>
        /// Deactivate the window.
        /// </summary>
        protected void Exit()
        {
            if (m_bWindowIsActive)
            {
                m_bWindowIsActive = false;
                Hide();
            }
        }

        /// <summary>
        /// Get the current primary diagram
        /// </summary>
        /// <returns>Current primary diagram descriptor string</returns>
        protected virtual string GetLastPrimaryDiagram()
        {
            return m_PrimaryReturnValue;
        }

        /// <summary>
        /// Get the current secondary diagram
        /// </summary>
        /// <returns>Current secondary diagram descriptor string</returns>
        protected virtual string GetLastSecondaryDiagram()
        {
            return m_SecondaryReturnValue;
        }
        #endregion

        /// <summary>
        /// On diagram selection process end, \ref DiagramControllerInterface_cs "DiagramController" calls this function.
        /// It combines the two strings with "_", replaces the current standard and all transformer extensions with "" and returns them.
        /// </summary>
        public String GetLastDiagram()
        {
            // Combine diagram strings
            string Tmp = GetLastPrimaryDiagram() + "_" + GetLastSecondaryDiagram();

            // Remove all unneded data
            string CStd = GetCurrentStandardString();
            Tmp = Tmp.Replace(CStd, "").Replace("Cv_", "").Replace("_HighSide_", "").Replace("_LowSide_", "").Replace("_Inside", "");

            // Restore string
            return Tmp;
        }
        #endregion
        #region Variables
        #region Internal members
        #region Communication attributes
        /// <summary>
        /// Store primary selection
        /// </summary>
        public String m_PrimaryReturnValue;
        
        /// <summary>
        /// Store secondary selection
        /// </summary>
        public String m_SecondaryReturnValue;
        
        /// <summary>
        /// Store autotransformer configuration.
        /// </summary>
        public bool m_bAutoTransformer;
        
        /// <summary>
        /// Indicate if the window is active
        /// </summary>
        public bool m_bWindowIsActive;
        #endregion
        #endregion

        #region Public members
        #region Enums
        /// <summary>
        /// Standards identifier
        /// </summary>
        public enum Standard { STD_ANSI, STD_IEC, STD_AUS };

        /// <summary>
        /// Winding identifier
        /// </summary>
        public enum Winding { WND_PRIMARY = 0, WND_SECONDARY, WND_TERTIARY };
        #endregion
        #endregion
        #endregion
    }
}
