/*
 * Checks a file's Authenticode signature with WinVerifyTrust from Wintrust.dll. The action GUID,
 * and a WINTRUST_DATA built around a WINTRUST_FILE_INFO for the path, are copied into HGlobal
 * blocks held by UnmanagedPointer wrappers. The native call then runs with no window handle, and
 * the nested using blocks release everything once it returns. IsTrusted reduces the status to a
 * boolean.
 */
using System;
using System.Runtime.InteropServices;

namespace CmnGeneral
{
    public static class AuthenticodeTools
    {
        [DllImport("Wintrust.dll", PreserveSig = true, SetLastError = false)]
        private static extern uint WinVerifyTrust(
            IntPtr hWnd,
            IntPtr pgActionID,
            IntPtr pWinTrustData);

        /// <summary>
        /// Returns the raw WinVerifyTrust status: zero means the check passed, and any other value
        /// is a failure or error code.
        /// </summary>
        private static uint WinVerifyTrust(String fileName)
        {
            Guid action = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}");
            uint hr = 0;
            using (WINTRUST_FILE_INFO fileInfo = new WINTRUST_FILE_INFO(fileName, Guid.Empty))
            {
                using (WINTRUST_DATA data = new WINTRUST_DATA(fileInfo))
                {
                    using (UnmanagedPointer guidPtr = new UnmanagedPointer(Marshal
                            .AllocHGlobal(Marshal.SizeOf(typeof(Guid))),
                            UnmanagedPointer.AllocMethod.HGlobal))
                    using (UnmanagedPointer wvtDataPtr = new UnmanagedPointer(Marshal
                            .AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_DATA))),
                            UnmanagedPointer.AllocMethod.HGlobal))
                    {
                        IntPtr pGuid = (IntPtr)guidPtr;
                        IntPtr pData = (IntPtr)wvtDataPtr;
                        Marshal.StructureToPtr(action, pGuid, true);
                        Marshal.StructureToPtr(data, pData, true);
                        hr = WinVerifyTrust(
                            IntPtr.Zero,
                            pGuid,
                            pData);
                    }
                }
            }
            return hr;
        }

        public static bool IsTrusted(string fileName)
        {
            return (WinVerifyTrust(fileName) == 0);
        }
    }

    /// <summary>
    /// Native layout: cbStruct holds this struct's marshalled size, the path marshals as a platform
    /// string, and hFile stays zero so that only the path identifies the file.
    /// </summary>
    internal struct WINTRUST_FILE_INFO : IDisposable
    {
        public UInt32 cbStruct;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pcwszFilePath;
        public IntPtr hFile;
        public IntPtr pgKnownSubject;
        public WINTRUST_FILE_INFO(string fileName, Guid subject)
        {
            cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO));
            pcwszFilePath = fileName;
            // A subject GUID gets its own HGlobal block only when it is non-empty; Dispose frees
            // that block, so a copy of the struct must be disposed only once.
            if (subject != Guid.Empty)
            {
                pgKnownSubject = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
                Marshal.StructureToPtr(subject, pgKnownSubject, true);
            }
            else
            {
                pgKnownSubject = IntPtr.Zero;
            }
            hFile = IntPtr.Zero;
        }
        public void Dispose()
        {
            Dispose(true);
        }
        private void Dispose(bool disposing)
        {
            if (pgKnownSubject != IntPtr.Zero)
            {
                Marshal.DestroyStructure(this.pgKnownSubject,
                        typeof(Guid));
                Marshal.FreeHGlobal(this.pgKnownSubject);
            }
        }
    }

    /// <summary>
    /// Native layout of the WinVerifyTrust data block for a file check: no UI, no revocation
    /// check, the file info marshalled to its own HGlobal block that Dispose frees.
    /// </summary>
    internal struct WINTRUST_DATA : IDisposable
    {
        public UInt32 cbStruct;
        public IntPtr pPolicyCallbackData;
        public IntPtr pSIPClientData;
        public UInt32 dwUIChoice;
        public UInt32 fdwRevocationChecks;
        public UInt32 dwUnionChoice;
        public IntPtr pFile;
        public UInt32 dwStateAction;
        public IntPtr hWVTStateData;
        public IntPtr pwszURLReference;
        public UInt32 dwProvFlags;
        public UInt32 dwUIContext;
        public WINTRUST_DATA(WINTRUST_FILE_INFO fileInfo)
        {
            cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA));
            pPolicyCallbackData = IntPtr.Zero;
            pSIPClientData = IntPtr.Zero;
            dwUIChoice = 2;             // WTD_UI_NONE
            fdwRevocationChecks = 0;    // WTD_REVOKE_NONE
            dwUnionChoice = 1;          // WTD_CHOICE_FILE
            pFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
            Marshal.StructureToPtr(fileInfo, pFile, false);
            dwStateAction = 0;          // WTD_STATEACTION_IGNORE
            hWVTStateData = IntPtr.Zero;
            pwszURLReference = IntPtr.Zero;
            dwProvFlags = 0x10;         // WTD_REVOCATION_CHECK_NONE
            dwUIContext = 0;            // WTD_UICONTEXT_EXECUTE
        }
        public void Dispose()
        {
            if (pFile != IntPtr.Zero)
            {
                Marshal.DestroyStructure(pFile, typeof(WINTRUST_FILE_INFO));
                Marshal.FreeHGlobal(pFile);
                pFile = IntPtr.Zero;
            }
        }
    }
}
