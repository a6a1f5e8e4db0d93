/*
 * Extends IWin32Window with one method that takes an Action to execute.
 */
using System;
using System.Windows.Forms;

namespace CmnGeneral
{
    public interface IInvokeWindow : IWin32Window
    {
        void ExecWindowThread(Action action);
    }
}
