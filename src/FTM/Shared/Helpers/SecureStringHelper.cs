using System;
using System.Runtime.InteropServices;
using System.Security;

namespace FTM.Shared.Helpers
{
    public static class SecureStringHelper
    {
        /// <summary>
        /// The secret as a plain string, which stays in memory unprotected; null gives null.
        /// </summary>
        public static string DangerousSecureStringToString(SecureString value)
        {
            if (value == null)
            {
                return null;
            }
            IntPtr text = Marshal.SecureStringToGlobalAllocUnicode(value);
            try
            {
                return Marshal.PtrToStringUni(text);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(text);
            }
        }
    }
}
