/*
 * Wraps a WPF window as a Windows Forms owner and runs actions on its dispatcher.
 */
using CmnGeneral;
using System;
using System.Windows;
using System.Windows.Interop;

namespace PrilelixEnhSyncLoader
{
	/// <summary>
	/// A wrapper to present a WPF window in winforms.
	/// </summary>
	public class Wpf32Window : IInvokeWindow, System.Windows.Forms.IWin32Window
	{
		public Window WpfWindow { get; private set; }
		public WindowInteropHelper Helper { get; private set; }
		public IntPtr Handle { get; private set; }

		public Wpf32Window(Window wpfWindow)
		{
			WpfWindow = wpfWindow;
			Helper = new WindowInteropHelper(wpfWindow);
			// Read once here, so the window needs a native handle, meaning it is shown, before
			// construction.
			Handle = Helper.Handle;
		}

		public void ExecWindowThread(Action action)
		{
			WpfWindow.Dispatcher.Invoke(action);
		}
	}
}
