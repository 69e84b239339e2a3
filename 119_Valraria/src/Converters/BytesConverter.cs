namespace Valraria.Converters
{
    using System;

    /// <summary>
    /// Binary units, a factor of 1024 per step. Example: 1,572,864 bytes gives 1.5 with the
    /// megabyte string. Negative counts fall through to the byte branch unchanged.
    /// </summary>
    public class BytesConverter
    {
        private const double conversionValue = 1024.0;

        /// <summary>
        /// Converts size of byte to appropriate usable data size.
        /// Note: as we are limited to doubles, the maximum size measurement is tera bytes regardless of size
        /// </summary>
        /// <param name="bytes">Byte count</param>
        /// <param name="type">Unit in which size is measured ( GB, MB, KB, etc)</param>
        /// <returns></returns>
        public static double ConvertSize(long bytes, out string type)
        {
            // Thresholds are tested largest first, and everything from 1024^4 upward stays in
            // terabytes; 1024^5 bytes is reported as 1024 TB.
            try
            {
                // terrabytes
                if (bytes >= raisePower(4))
                {
                    type = Resources.Localization.AppResources.BYTES_CONVERTER_TERABYTE_STRING;
                    return (double)bytes / raisePower(4);
                }
                // gigabytes
                else if (bytes >= raisePower(3))
                {
                    type = Resources.Localization.AppResources.BYTES_CONVERTER_GIGABYTE_STRING;
                    return (double)bytes / raisePower(3);
                }
                // megabytes
                else if (bytes >= raisePower(2))
                {
                    type = Resources.Localization.AppResources.BYTES_CONVERTER_MEGABYTE_STRING;
                    return (double)bytes / raisePower(2);
                }
                // kilobytes
                else if (bytes >= conversionValue)
                {
                    type = Resources.Localization.AppResources.BYTES_CONVERTER_KILOBYTE_STRING;
                    return (double)(bytes / conversionValue);
                }
                else
                {
                    type = Resources.Localization.AppResources.BYTES_CONVERTER_BYTE_STRING;
                    return bytes;
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine("BytesConverter: {0}", ex.Message);
                type = Resources.Localization.AppResources.BYTES_CONVERTER_BYTE_STRING;
                return bytes;
            }
        }

        /// <summary>
        /// 1024^4 = 1,099,511,627,776 is exact as a double and fits in a long.
        /// </summary>
        public static long raisePower(double p)
        {
            return (long)Math.Pow(conversionValue, p);
        }
    }

}
