/*
 * Converts strings to and from Base64 through the platform's default text encoding, so Decode
 * gives back the original string only under that same encoding.
 */
using System;
using System.Text;

namespace IceEngine.Utils
{
    public sealed class Base64Util
    {
        private Base64Util()
        {
        }

        public static string Encode(string source)
        {
            return Convert.ToBase64String(Encoding.Default.GetBytes(source));
        }

        public static string Decode(string str)
        {
            return Encoding.Default.GetString(Convert.FromBase64String(str));
        }
    }
}
