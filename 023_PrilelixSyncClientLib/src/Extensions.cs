/*
 * Small helpers shared by the client and server halves: this process's ID, the user32 call that
 * lets another process bring its window to the front, activating the helper's window for an
 * operation, and joining a path onto a URI.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace PrilelixSyncClientLib
{
	public static class Extensions
	{
		public static int ProcessID { get; } = Process.GetCurrentProcess().Id;

		[DllImport("user32.dll", SetLastError = true)]
		public static extern bool AllowSetForegroundWindow(int processID);

		/// <summary>
		/// Lets the helper process take the foreground, then asks it to activate the operation's
		/// window.
		/// </summary>
		public static void DoActivate(this IBaseIPC operationInterface, Guid operationID)
		{
			AllowSetForegroundWindow(operationInterface.GetProcessID());
			operationInterface.Activate(operationID);
		}

		/// <summary>
		/// Joins with exactly one slash: "http://h/a/" or "http://h/a" with "/b" or "b" gives
		/// "http://h/a/b".
		/// </summary>
		public static Uri Append(this Uri uri, string path)
		{
			return new Uri(uri.AbsoluteUri.TrimEnd('/') + "/" + path.TrimStart('/'));
		}
	}
}
