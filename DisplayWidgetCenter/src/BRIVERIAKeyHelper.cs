/*
 * Exposes three functions of the native BRIVERIALogHelper library and wraps each to fill a
 * fixed-size buffer: 32 bytes for the key, 16 for the IV, and 16 bytes decoded as UTF-8 for the
 * string form.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace DisplayWidgetCenter
{
    public class BRIVERIAKeyHelper
    {
        [DllImport("BRIVERIALogHelper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetKey([Out] byte[] buffer, int bufSize);

        [DllImport("BRIVERIALogHelper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetIV([Out] byte[] buffer, int bufSize);

        [DllImport("BRIVERIALogHelper.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetStringKey([Out] byte[] buffer, int bufSize);

        public static byte[] GetAesKey()
        {
            byte[] key = new byte[32];
            BRIVERIAKeyHelper.GetKey(key, key.Length);
            return key;
        }

        public static byte[] GetAesIV()
        {
            byte[] iv = new byte[16];
            BRIVERIAKeyHelper.GetIV(iv, iv.Length);
            return iv;
        }

        /// <summary>
        /// All 16 bytes are decoded, so any zero padding stays in the returned string.
        /// </summary>
        public static string GetAesIVString()
        {
            byte[] iv = new byte[16];
            BRIVERIAKeyHelper.GetStringKey(iv, iv.Length);
            return Encoding.UTF8.GetString(iv);
        }
    }
}
