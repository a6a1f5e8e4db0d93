/*
 * Owns a block of unmanaged memory: the pointer is handed in with the method that allocated it,
 * and Dispose frees it by that same method. An explicit cast yields the raw pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace CmnGeneral
{
    public sealed class UnmanagedPointer : IDisposable
    {
        public enum AllocMethod
        {
            HGlobal
        }

        private IntPtr m_Pointer;
        private readonly AllocMethod m_AllocMethod;

        public UnmanagedPointer(IntPtr pointer, AllocMethod allocMethod)
        {
            m_Pointer = pointer;
            m_AllocMethod = allocMethod;
        }

        public static explicit operator IntPtr(UnmanagedPointer pointer)
        {
            return pointer.m_Pointer;
        }

        public void Dispose()
        {
            if (m_Pointer != IntPtr.Zero)
            {
                switch (m_AllocMethod)
                {
                    case AllocMethod.HGlobal:
                        Marshal.FreeHGlobal(m_Pointer);
                        break;
                }
                m_Pointer = IntPtr.Zero;
            }
        }
    }
}
