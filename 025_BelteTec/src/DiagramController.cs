using System;
using System.Threading;
using System.Runtime.InteropServices;

namespace BelteTec
{
    /// <summary>
    /// Provide wrapper for accessing the diagram selection dialog window; essentially manages the thread that this window runs on
    /// </summary>
    public class DiagramController
    {
        #region Private internal attributes
        /// <summary>
        /// Provide reference to dialogue window
        /// </summary>
        private DiagramWindow m_Window;

        /// <summary>
        /// Provide reference to dialogue windows
        /// </summary>
        private ANSIPrimaryDiagram m_ANSIPrimaryDiagram;

        /// <summary>
        /// Provide reference to dialogue windows
        /// </summary>
        private ANSISecondaryDiagram m_ANSISecondaryDiagram;

        /// <summary>
        /// Provide reference to dialogue windows
        /// </summary>
        private IECPrimaryDiagram m_IECPrimaryDiagram;

        /// <summary>
        /// Provide reference to dialogue windows
        /// </summary>
        private IECSecondaryDiagram m_IECSecondaryDiagram;

        /// <summary>
        /// Provide reference to dialogue windows
        /// </summary>
        private AUSPrimaryDiagram m_AUSPrimaryDiagram;

        /// <summary>
        /// Provide reference to dialogue windows
        /// </summary>
        private AUSSecondaryDiagram m_AUSSecondaryDiagram;

        /// <summary>
        /// Provide notification of thread termination
        /// </summary>
        private Boolean m_bStopThread;

        /// <summary>
        /// Store the thread type to call
        /// </summary>
        private volatile ThreadType m_eType;

        /// <summary>
        /// Store active thread
        /// </summary>
        private Thread m_Thread;

        /// <summary>
        /// Store number of requests to get a diagram selection
        /// </summary>
        private int m_DiagramRequestsActive;

        #region Communication values and flags
        /// <summary>
        /// Store argument in from caller
        /// </summary>
        private string m_PrimaryDiagram;

        /// <summary>
        /// Store argument in from caller
        /// </summary>
        private string m_SecondaryDiagram;

        /// <summary>
        /// Store argument in from caller
        /// </summary>
        private string m_DiagramSelection;

        /// <summary>
        /// Store argument in from caller
        /// </summary>
        private int m_Standard;

        /// <summary>
        /// Store argument in from caller
        /// </summary>
        private int m_WindingIndex;
        #endregion
        #endregion

        #region Dllimports for making the program DPI aware
        enum PROCESS_DPI_AWARENESS
        {
            Process_DPI_Unaware = 0,
            Process_System_DPI_Aware = 1,
            Process_Per_Monitor_DPI_Aware = 2
        }
        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        private delegate IntPtr SetProcessDpiAwareness([In] Int32 awareness);
        private static bool SetProcessDpiAwarenessWrapper(PROCESS_DPI_AWARENESS awareness)
        {
            Boolean bOK = false;
            try
            {
                // Get library handle
                IntPtr hHandle = NativeMethods.LoadLibrary("SHCore.dll");
                if (hHandle != IntPtr.Zero)
                {
                    // Get function handle
                    IntPtr hFunction = NativeMethods.GetProcAddress(hHandle, "SetProcessDpiAwareness");

                    // Create delegate
                    SetProcessDpiAwareness setProcessDpiAwareness = (SetProcessDpiAwareness)Marshal.GetDelegateForFunctionPointer(hFunction, typeof(SetProcessDpiAwareness));

                    // Invoke function with delegate
                    setProcessDpiAwareness((int)awareness);
                    bOK = true;

                    // Free library handle
                    NativeMethods.FreeLibrary(hHandle);
                }
            }
            catch (Exception)
            {
            }
            return bOK;
        }
        #endregion
        
        /// <summary>
        /// Constructor
        /// </summary>
        public DiagramController()
        {
            // Make the program DPI unaware; otherwise the diagrams are heavily buggy and it could also limit the maximum theme sizes
            SetProcessDpiAwarenessWrapper(PROCESS_DPI_AWARENESS.Process_DPI_Unaware);

            // Init attributes
            m_Window = null;
            m_ANSIPrimaryDiagram = null;
            m_ANSISecondaryDiagram = null;
            m_IECPrimaryDiagram = null;
            m_IECSecondaryDiagram = null;
            m_AUSPrimaryDiagram = null;
            m_AUSSecondaryDiagram = null;
            m_DiagramRequestsActive = 0;

            // Init thread mgmt
            m_bStopThread = false;
            m_eType = ThreadType.TT_INIT;
            m_Thread = new Thread(new ThreadStart(this.ThreadSwitch));
            m_Thread.SetApartmentState(ApartmentState.STA);
            m_Thread.IsBackground = true;
            m_Thread.Start();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~DiagramController()
        {
            m_Thread.Abort();
        }

        #region External interface
        /// <summary>
        /// Pass show diagram message to the window's thread and obtain the selection
        /// </summary>
        /// <param name="StandardVal">The standards specifier</param>
        /// <param name="WindingIndex">The Winding specifier</param>
        /// <param name="PrimaryDiagram">The current primary diagram, empty if is new diagram</param>
        /// <param name="SecondaryDiagram">The current secondary diagram, empty if is new diagram</param>
        /// <returns></returns>
        [STAThread]
        public string GetDiagramSelection(int StandardVal, int WindingIndex, string PrimaryDiagram, string SecondaryDiagram)
        {
            // Make the program DPI unaware; otherwise the diagrams are heavily buggy and it could also limit the maximum theme sizes
            SetProcessDpiAwarenessWrapper(PROCESS_DPI_AWARENESS.Process_DPI_Unaware);

            // Inc active request counter
            m_DiagramRequestsActive++;

            // Store currently selected diagrams
            String Ret = PrimaryDiagram + "_" + SecondaryDiagram;

            // If already requestd, exit, returning the current selection
            if (m_DiagramRequestsActive > 1)
            {
                m_DiagramRequestsActive--;
                return Ret;
            }

            // Wait for thread to become idle
            if (m_eType == ThreadType.TT_NONE || m_eType == ThreadType.TT_INIT)
            {
                // Wait for thread to become idle
                do
                {
                    // Wait for worker function to finish; exit loop if thread has stopped
                } while (m_eType != ThreadType.TT_NONE && m_Thread.IsAlive) ;

                // Update communication attributes
                m_Standard = StandardVal;
                m_WindingIndex = WindingIndex;
                m_PrimaryDiagram = PrimaryDiagram;
                m_SecondaryDiagram = SecondaryDiagram;
                m_DiagramSelection = "";

                // Start worker function
                m_eType = ThreadType.TT_WORK;

                // Wait for worker function to finish; exit loop if thread has stopped
                do
                {
                } while (m_eType != ThreadType.TT_NONE && m_Thread.IsAlive) ;

                // Restore thread target
                m_eType = ThreadType.TT_INIT;

                // Read current diagram selection
                Ret = m_DiagramSelection;
            }

            // Dec active request counter
            m_DiagramRequestsActive--;

            // Restore data
            return Ret;
        }

        #region Enums
        /// <summary>
        /// Standards identifier for thread (copy from DiagramWindow)
        /// </summary>
        private enum Standard { STD_ANSI, STD_IEC, STD_AUS };

        /// <summary>
        /// Thread task identifier
        /// </summary>
        private enum ThreadType { TT_INIT = 0, TT_WORK, TT_NONE };

        /// <summary>
        /// Winding identifier for thread (copy from DiagramWindow)
        /// </summary>
        private enum Winding { WND_PRIMARY = 0, WND_SECONDARY, WND_TERTIARY };
        #endregion
        #endregion

        #region Internal methods
        /// <summary>
        /// This function switches between the different handlers for the thread 
        /// </summary>
        public void ThreadSwitch()
        {
            // Make the program DPI unaware; otherwise the diagrams are heavily buggy and it could also limit the maximum theme sizes
            SetProcessDpiAwarenessWrapper(PROCESS_DPI_AWARENESS.Process_DPI_Unaware);

            // Loop till exit requested
            while (!m_bStopThread)
            {
                switch (m_eType)
                {
                    // The INIT Thread type is used for initializing the diagrams
                    case ThreadType.TT_INIT:
                        {
                            InitThreadFunction();

                            // Switch to None
                            m_eType = ThreadType.TT_NONE;
                        }
                        break;

                    // The WORK Thread type is used for showing the diagram and dialog, waiting for the user selection
                    case ThreadType.TT_WORK:
                        {
                            ShowWindow();

                            // Switch to None
                            m_eType = ThreadType.TT_NONE;
                        }
                        break;

                    // The NONE Thread type is currently used for waiting
                    case ThreadType.TT_NONE:
                        {
                            Thread.Sleep(100);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Setup all (well, six) possible diagram controls. This still takes a while
        /// </summary>
        public void InitThreadFunction()
        {
            // Setup the diagram window, if not yet done
            if (m_ANSIPrimaryDiagram == null)
            {
                m_ANSIPrimaryDiagram = new ANSIPrimaryDiagram();
            }
            if (m_ANSISecondaryDiagram == null)
            {
                m_ANSISecondaryDiagram = new ANSISecondaryDiagram();
            }

            if (m_IECPrimaryDiagram == null)
            {
                m_IECPrimaryDiagram = new IECPrimaryDiagram();
            }
            if (m_IECSecondaryDiagram == null)
            {
                m_IECSecondaryDiagram = new IECSecondaryDiagram();
            }

            if (m_AUSPrimaryDiagram == null)
            {
                m_AUSPrimaryDiagram = new AUSPrimaryDiagram();
            }
            if (m_AUSSecondaryDiagram == null)
            {
                m_AUSSecondaryDiagram = new AUSSecondaryDiagram();
            }
        }

        /// <summary>
        /// Handle show diagram request messages
        /// </summary>
        public void ShowWindow()
        {
            // Initialy set window to none
            m_Window = null;

            // Protect from odd errors
            try
            {
                // Setup the diagram window, if not yet done
                switch ((Standard)m_Standard)
                {
                    case Standard.STD_ANSI:
                        {
                            switch ((Winding)m_WindingIndex)
                            {
                                case Winding.WND_PRIMARY:
                                    {
                                        if (m_ANSIPrimaryDiagram == null)
                                        {
                                            m_ANSIPrimaryDiagram = new ANSIPrimaryDiagram();
                                        }
                                        m_Window = m_ANSIPrimaryDiagram;
                                    }
                                    break;
                                case Winding.WND_SECONDARY:
                                case Winding.WND_TERTIARY:
                                    {
                                        if (m_ANSISecondaryDiagram == null)
                                        {
                                            m_ANSISecondaryDiagram = new ANSISecondaryDiagram();
                                        }
                                        m_Window = m_ANSISecondaryDiagram;
                                    }
                                    break;
                            }
                        }
                        break;
                    case Standard.STD_IEC:
                        {
                            switch ((Winding)m_WindingIndex)
                            {
                                case Winding.WND_PRIMARY:
                                    {
                                        if (m_IECPrimaryDiagram == null)
                                        {
                                            m_IECPrimaryDiagram = new IECPrimaryDiagram();
                                        }
                                        m_Window = m_IECPrimaryDiagram;
                                    }
                                    break;
                                case Winding.WND_SECONDARY:
                                case Winding.WND_TERTIARY:
                                    {
                                        if (m_IECSecondaryDiagram == null)
                                        {
                                            m_IECSecondaryDiagram = new IECSecondaryDiagram();
                                        }
                                        m_Window = m_IECSecondaryDiagram;
                                    }
                                    break;
                            }
                        }
                        break;
                    case Standard.STD_AUS:
                        {
                            switch ((Winding)m_WindingIndex)
                            {
                                case Winding.WND_PRIMARY:
                                    {
                                        if (m_AUSPrimaryDiagram == null)
                                        {
                                            m_AUSPrimaryDiagram = new AUSPrimaryDiagram();
                                        }
                                        m_Window = m_AUSPrimaryDiagram;
                                    }
                                    break;
                                case Winding.WND_SECONDARY:
                                case Winding.WND_TERTIARY:
                                    {
                                        if (m_AUSSecondaryDiagram == null)
                                        {
                                            m_AUSSecondaryDiagram = new AUSSecondaryDiagram();
                                        }
                                        m_Window = m_AUSSecondaryDiagram;
                                    }
                                    break;
                            }
                        }
                        break;
                }

                if (m_Window != null)
                {
                    m_Window.ShowDialog(m_Standard, m_WindingIndex, m_PrimaryDiagram, m_SecondaryDiagram);
                    m_DiagramSelection = m_Window.GetLastDiagram();
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
