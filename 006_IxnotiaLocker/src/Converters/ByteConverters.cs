/*
 * Formats byte counts as localized size strings, converts bytes to gigabytes using 1024-based
 * units, and computes a rounded-up percentage.
 */
using System;

namespace Ixnotia.Locker.Converters
{
    public static class ByteConverters
    {
        public static string FormatBytes(double bytes)
        {
            var locStrings = new string[] { Strings.GB, Strings.MB, Strings.KB, Strings.Bytes };
            // Starts at 1024^3 for the first unit and divides by 1024 per step, testing units from
            // largest to smallest; e.g. 1536 bytes fails GB and MB, passes KB (1536 > 1024) and
            // prints "1.5" with the KB label.
            var divisor = Math.Pow(1024, locStrings.Length - 1);
            foreach (string locString in locStrings)
            {
                if (bytes > divisor)
                {
                    return String.Format("{0:##.##} {1}", bytes / divisor, locString);
                }
                else
                {
                    divisor /= 1024;
                }
            }
            // Reached only when bytes is not above 1, including 0 and negatives.
            return string.Format("0 {0}", Strings.KB);
        }

        public static string FormatBytes(long bytes)
        {
            return FormatBytes(Convert.ToDouble(bytes));
        }

        public static double ToGigabytes(double bytes)
        {
            return bytes / Math.Pow(1024, 3);
        }

        public static int ToGigabytesFloor(long bytes)
        {
            return (int)Math.Floor(bytes / Math.Pow(1024, 3));
        }

        /// <summary>
        /// Gets a rounded percentage from a numerator and denomenator
        /// </summary>
        /// <param name="numerator"></param>
        /// <param name="denomenator"></param>
        /// <returns></returns>
        public static int GetPercentage(double numerator, double denomenator)
        {
            // A zero or negative denominator throws; otherwise the ratio is raised to the next
            // whole percent, e.g. 1 of 3 gives 33.33 and then 34.
            if (denomenator <= 0)
            {
                throw new ArgumentOutOfRangeException("denomenator");
            }

            // Do not round down, because we should err on the higher side
            return (int)Math.Round(Math.Ceiling(numerator / denomenator * 100));
        }
    }
}
