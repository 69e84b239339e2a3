/*
 * Computes SHA-1 digests of text or bytes and returns them either raw or as hex strings without
 * dashes. Every string overload encodes the text and passes the bytes to the byte-array overload,
 * and each GetHash wraps the matching GetHashAsBytes.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Raldavan.Common
{
    public static class SHAHelper
    {
        /// <summary>
        /// Removes dashes and upper-cases the text, so "0a-1b" becomes "0A1B".
        /// </summary>
        public static string FormatHash(string plainText)
        {
            return plainText.Replace("-", "").ToUpper();
        }

        public static string GetHash(string plainText)
        {
            return BitConverter.ToString(GetHashAsBytes(plainText)).Replace("-", "");
        }

        public static string GetHash(string plainText, Encoding encoding)
        {
            return BitConverter.ToString(GetHashAsBytes(plainText, encoding)).Replace("-", "");
        }

        public static string GetHash(Byte[] bytes)
        {
            return BitConverter.ToString(GetHashAsBytes(bytes)).Replace("-", "");
        }

        public static byte[] GetHashAsBytes(string plainText)
        {
            // Encoding.Unicode is UTF-16 little-endian, so "A" hashes the bytes 41 00 and gives a
            // different digest than the UTF-8 overload.
            Byte[] bytes = Encoding.Unicode.GetBytes(plainText);
            return GetHashAsBytes(bytes);
        }

        public static byte[] GetHashAsBytes(string plainText, Encoding encoding)
        {
            Byte[] bytes = encoding.GetBytes(plainText);
            return GetHashAsBytes(bytes);
        }

        public static byte[] GetHashAsBytes(Byte[] bytes)
        {
            // A new SHA1Managed is created on each call, so no hasher state is shared between
            // calls.
            SHA1Managed sha1 = new SHA1Managed();
            return sha1.ComputeHash(bytes);
        }
    }
}
