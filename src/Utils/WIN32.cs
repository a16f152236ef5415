/*
 * Declares Win32 crypto functions and values for use through P/Invoke: importing a PFX blob into a
 * temporary certificate store, walking the certificates in a store, reading and writing
 * certificate context properties, and acquiring a cryptographic provider context. Each import sets
 * SetLastError, so Marshal.GetLastWin32Error reports why a call failed.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace FortressDesktop.Utils {
    public class WIN32 {

        /// <summary>
        /// Byte count and pointer for a block of unmanaged bytes; the caller allocates and frees
        /// the memory that pbData points to.
        /// </summary>
        public struct CRYPT_DATA_BLOB
        {
            public Int32 cbData;
            public IntPtr pbData;
        }

        public const UInt32 CRYPT_USER_KEYSET = 0x00001000;
        public const UInt32 CERT_KEY_PROV_INFO_PROP_ID = 2;

        [DllImport("crypt32.dll", SetLastError=true)]
        public static extern IntPtr PFXImportCertStore(ref CRYPT_DATA_BLOB pPfx, [MarshalAs(UnmanagedType.LPWStr)] string szPassword, uint dwFlags);

        /// <summary>
        /// Pass IntPtr.Zero as prevCertContext to get the first certificate and each returned
        /// context to get the next; IntPtr.Zero marks the end.
        /// </summary>
        [DllImport("CRYPT32.DLL", SetLastError = true, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CertEnumCertificatesInStore(IntPtr storeProvider, IntPtr prevCertContext);

        /// <summary>
        /// Calling with pvData set to IntPtr.Zero returns the required size in pcbData, so a second
        /// call can fill a buffer of that size.
        /// </summary>
        [DllImport("CRYPT32.DLL", SetLastError = true, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern bool CertGetCertificateContextProperty(IntPtr pCertContext, uint dwPropId, IntPtr pvData, ref uint pcbData);

        [DllImport("CRYPT32.DLL", SetLastError = true, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern bool CertSetCertificateContextProperty(IntPtr pCertContext, Int32 dwPropId, Int32 dwFlags, IntPtr pvData);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool CryptAcquireContext(ref IntPtr phProv, string szContainer, string szProvider, uint dwProvType, uint dwFlags);

        
    }
}
