using System;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;
using ATL;

/// <summary>
/// Managed stand-ins for the native module functions of the original C++/CLI build: CopyHandle and
/// ClearHandle copy and clear a smart handle, and WaitPumpingMessages waits on a wait handle while
/// window messages keep flowing.
/// </summary>
internal static class Module1
{
    public static unsafe void CopyHandle(NativeHandle* target, NativeHandle* source)
    {
        *target = *source;
    }

    public static unsafe void ClearHandle(NativeHandle* handle)
    {
        *handle = default(NativeHandle);
    }

    public static unsafe void WaitPumpingMessages(void* handle)
    {
        using (var waitHandle = new NativeWaitHandle((IntPtr)handle))
        {
            while (!waitHandle.WaitOne(20))
            {
                Application.DoEvents();
            }
        }
    }

    /// <summary>
    /// Waits on a handle that its owner keeps and closes.
    /// </summary>
    private sealed class NativeWaitHandle : WaitHandle
    {
        public NativeWaitHandle(IntPtr handle)
        {
            SafeWaitHandle = new SafeWaitHandle(handle, false);
        }
    }
}
