/*
 * Clears the Win32 fAbortOnError flag of a serial port before IPSC opens it, so that one line
 * error does not leave the port failing every later read and write. Ports on other systems
 * (Mono on Linux) have no such flag, so there is nothing to clear there.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace AldeVan
{
    public class SerialPortFixer
    {
        /// <summary>
        /// Throws IOException when the port cannot be opened or its state cannot be set.
        /// </summary>
        public static void Execute(string portName)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }

            // GENERIC_READ | GENERIC_WRITE, OPEN_EXISTING, FILE_FLAG_OVERLAPPED
            IntPtr hPort = CreateFile(@"\\.\" + portName, 0xC0000000, 0, IntPtr.Zero, 3, 0x40000000, IntPtr.Zero);
            if (hPort == new IntPtr(-1))
            {
                throw new IOException(portName + ": " + new Win32Exception().Message);
            }
            try
            {
                // DCB: DCBlength at 0, the flag bits at 8; fAbortOnError is bit 14.
                byte[] dcb = new byte[28];
                BitConverter.GetBytes(dcb.Length).CopyTo(dcb, 0);
                uint uErrors;
                ClearCommError(hPort, out uErrors, IntPtr.Zero);
                if (!GetCommState(hPort, dcb))
                {
                    throw new IOException(portName + ": " + new Win32Exception().Message);
                }
                uint uFlags = BitConverter.ToUInt32(dcb, 8) & ~(1u << 14);
                BitConverter.GetBytes(uFlags).CopyTo(dcb, 8);
                if (!SetCommState(hPort, dcb))
                {
                    throw new IOException(portName + ": " + new Win32Exception().Message);
                }
            }
            finally
            {
                CloseHandle(hPort);
            }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, int dwShareMode, IntPtr lpSecurityAttributes, int dwCreationDisposition, int dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetCommState(IntPtr hFile, byte[] lpDCB);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetCommState(IntPtr hFile, byte[] lpDCB);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool ClearCommError(IntPtr hFile, out uint lpErrors, IntPtr lpStat);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);
    }
}
