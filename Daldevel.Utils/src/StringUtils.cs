/*
 * Small standalone conversions with no shared state: bytes to and from hexadecimal text, a
 * kilobyte count to its largest whole unit, a SecureString to plain text, plus null and indent
 * helpers.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Daldevel.Utils
{
    public static class StringUtils
    {
        public static string ByteArrayToHexString(byte[] bytes)
        {
            if (bytes == null)
            {
                return string.Empty;
            }

            // Each byte becomes exactly two upper-case digits ("X2" turns 10 into "0A"), so the
            // capacity is exact.
            var builder = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                builder.Append(b.ToString("X2", CultureInfo.InvariantCulture));
            }

            return builder.ToString();
        }

        /// <summary>
        /// A size in kilobytes as text, in the largest unit that keeps it at 1 or more.
        /// </summary>
        public static string FormatKiloByteToString(int kiloBytes)
        {
            string[] units = { "Kbytes", "Mbytes", "Gbytes", "Tbytes" };
            double size = kiloBytes;
            int unit = 0;
            // Math.Abs lets negative sizes scale too, and the loop stops at Tbytes however large
            // the value. For example, 1536 divides once to 1.5 and prints as "1.5 Mbytes", with
            // the current culture's decimal separator and at most two decimals.
            while (Math.Abs(size) >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }

            return string.Format(CultureInfo.CurrentCulture, "{0:0.##} {1}", size, units[unit]);
        }

        public static string FromSecureString(SecureString value)
        {
            if (value == null)
            {
                return null;
            }

            // The text is copied to unmanaged memory; the finally block zeroes and frees it even
            // if the conversion throws, though the returned string itself stays in managed memory.
            IntPtr pointer = Marshal.SecureStringToGlobalAllocUnicode(value);
            try
            {
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        public static byte[] HexStringToByteArray(string hex)
        {
            // Two characters make one byte and an odd last character is dropped, so "0A1" gives
            // the single byte 0x0A. Null text throws, and so does a non-hex pair.
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }

            return bytes;
        }

        public static string Indent(string text)
        {
            return "    " + text;
        }

        public static bool IsNullOrEmpty(SecureString value)
        {
            return value == null || value.Length == 0;
        }

        public static string NullToEmpty(string text)
        {
            return text ?? string.Empty;
        }
    }
}
