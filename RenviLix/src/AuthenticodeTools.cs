using System;
using System.Runtime.InteropServices;

namespace RenviLix
{
    /// <summary>Authenticode check of a file with WinVerifyTrust (WINTRUST_ACTION_GENERIC_VERIFY_V2).</summary>
    public static class AuthenticodeTools
    {
        /// <summary>
        /// Unicode makes pcwszFilePath marshal as a wide-character pointer, which is what
        /// WinVerifyTrust expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WINTRUST_FILE_INFO
        {
            public uint cbStruct;
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        /// <summary>
        /// Field order and sizes must match the native WINTRUST_DATA. cbStruct tells the API how
        /// much of the structure is filled in.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WINTRUST_DATA
        {
            public uint cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public uint dwUIChoice;
            public uint fdwRevocationChecks;
            public uint dwUnionChoice;
            public IntPtr pFile;
            public uint dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public uint dwProvFlags;
            public uint dwUIContext;
            public IntPtr pSignatureSettings;
        }

        private static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");
        /// <summary>
        /// Passing -1 as the window handle tells WinVerifyTrust there is no interactive user, so no
        /// dialog is shown.
        /// </summary>
        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern uint WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref WINTRUST_DATA pWVTData);

        /// <summary>True only when WinVerifyTrust returns 0 for the file's signature.</summary>
        public static bool IsTrusted(string fileName)
        {
            IntPtr pFile = IntPtr.Zero;
            try
            {
                var fileInfo = new WINTRUST_FILE_INFO { cbStruct = (uint)Marshal.SizeOf<WINTRUST_FILE_INFO>(), pcwszFilePath = fileName };
                pFile = Marshal.AllocHGlobal(Marshal.SizeOf<WINTRUST_FILE_INFO>());
                Marshal.StructureToPtr(fileInfo, pFile, false);
                var data = new WINTRUST_DATA
                {
                    cbStruct = (uint)Marshal.SizeOf<WINTRUST_DATA>(),
                    dwUIChoice = 2,          // WTD_UI_NONE
                    fdwRevocationChecks = 0, // WTD_REVOKE_NONE
                    dwUnionChoice = 1,       // WTD_CHOICE_FILE
                    pFile = pFile,
                    dwStateAction = 0,       // WTD_STATEACTION_IGNORE
                };
                // Any nonzero result counts as not trusted, whatever the reason: an unsigned file,
                // a bad signature or a provider error.
                return WinVerifyTrust(INVALID_HANDLE_VALUE, WINTRUST_ACTION_GENERIC_VERIFY_V2, ref data) == 0;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
                return false;
            }
            finally
            {
                if (pFile != IntPtr.Zero)
                {
                    // Frees the native copy of the path string that StructureToPtr allocated. This
                    // must run before FreeHGlobal releases the block that holds the pointer to it.
                    Marshal.DestroyStructure<WINTRUST_FILE_INFO>(pFile);
                    Marshal.FreeHGlobal(pFile);
                }
            }
        }
    }
}
