using System;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    /// <summary>
    /// Static class providing addition extensions
    /// </summary>
    internal static class BluetoothAddressExtensions
    {
        /// <summary>
        /// Converts bluetooth address to ulong
        /// </summary>
        /// <param name="str">String address</param>
        /// <returns>Converted ulong</returns>
        public static ulong ToUlongFromBtAddress(this string str)
        {
            // Zero is the fallback result when the string cannot be parsed as hex.
            var address = 0UL;
            // Null input, non-hex characters or more than 16 hex digits all end in the empty
            // catch, so callers get 0 instead of an exception.
            try
            {
                // Separators and parentheses are removed before parsing, so "(00:11:22:33:44:55)"
                // becomes hex "001122334455", which is 0x001122334455.
                address = Convert.ToUInt64(str.Replace(":", string.Empty).Replace("(", string.Empty).Replace(")", string.Empty), 16);    
            }
            catch{ }
            
            return address;
        }
    }

}
