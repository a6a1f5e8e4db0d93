using System;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;
using ATL;

/// <summary>
/// Managed stand-ins for the native module functions of the original C++/CLI build: pp and pt
/// copy and clear a smart handle, and ks waits on a wait handle while window messages keep flowing.
/// </summary>
internal static class Module1
{
    public static unsafe void pp(NativeHandle* target, NativeHandle* source)
    {
        *target = *source;
    }

    public static unsafe void pt(NativeHandle* handle)
    {
        *handle = default(NativeHandle);
    }

    public static unsafe void ks(void* handle)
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
