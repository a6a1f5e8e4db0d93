/*
 * Exposes diagram selection to COM clients. Each call is forwarded to one static DiagramController
 * that all instances share, created by the first constructor call.
 */
using System;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace BelteTec
{
    [ComVisible(true)]
    public class Interface
    {
        static DiagramController m_Controller;
        bool m_bEnableDebugger;

        public Interface()
        {
            if (m_bEnableDebugger)
                System.Diagnostics.Debugger.Launch();
            if (m_Controller == null)
                m_Controller = new DiagramController();
        }


        [ComVisible(true)]
        [STAThread]
        public string GetDiagramSelection(int StandardVal, int WindingIndex, string PrimaryDiagram, string SecondaryDiagram)
        {
            // Returns the controller's result unchanged.
            return m_Controller.GetDiagramSelection(StandardVal, WindingIndex, PrimaryDiagram, SecondaryDiagram);
        }
    }
}
