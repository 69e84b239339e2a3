/*
 * Appends a position as a block of NMEA sentences to a per-source file in isolated storage.
 * LogLocation serializes writers with a named mutex, opens the file named after the source with an
 * .nme extension in append mode, and writes the text built by GetNMEARecord. GetNMEARecord formats
 * latitude and longitude in degrees-and-minutes form and ends each sentence it builds with a
 * GetChecksum value.
 */
using System;
using System.Device.Location;
using System.Text;
using System.Threading;
using Microsoft.Phone.Info;
using System.IO.IsolatedStorage;
using System.IO;
using System.Globalization;

namespace Drive.Utils
{
    public class GPSLogger
    {
        /// <summary>
        /// One static mutex is shared by every caller, so concurrent writes through this class wait
        /// for each other rather than interleaving.
        /// </summary>
        static Mutex mutex = new Mutex(false, "GPS log mutex");

        public static void LogLocation(GeoCoordinate location, string source)
        {
            try
            {
                mutex.WaitOne();
                using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // FileMode.Append creates the file on first use and adds to its end
                    // afterwards.
                    using (IsolatedStorageFileStream dataFile = new IsolatedStorageFileStream(source + ".nme", FileMode.Append, FileAccess.Write, isolatedStorage))
                    {
                        using (StreamWriter isolatedStorageWriter = new StreamWriter(dataFile))
                        {
                            isolatedStorageWriter.WriteLine(GetNMEARecord(location));
                        }
                    }
                }
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        private static string GetNMEARecord(GeoCoordinate location)
        {
            // Degrees become the ddmm.mmm form NMEA expects: 60.5 gives 60*100 + 0.5*60 = 6030,
            // written 6030.000. The sign is dropped and carried by the hemisphere letter instead.
            var lat = Math.Floor(Math.Abs(location.Latitude));
            var latfinal = (lat * 100) + (Math.Abs(location.Latitude) - lat) * 60.0;
            string strlat = latfinal.ToString("0000.000", CultureInfo.InvariantCulture);

            // Only positive values count as north, so exactly 0 is written with S; the same holds
            // for E and W below.
            if (location.Latitude > 0)
            {
                strlat += ",N,";
            }
            else
            {
                strlat += ",S,";
            }

            var lon = Math.Floor(Math.Abs(location.Longitude));
            var lonfinal = (lon * 100) + (Math.Abs(location.Longitude) - lon) * 60.0;
            // Longitude degrees take three digits, hence one more leading zero than latitude:
            // 24.75 gives 2400 + 45 = 2445, written 02445.000.
            string strlon = lonfinal.ToString("00000.000", CultureInfo.InvariantCulture);

            if (location.Longitude > 0)
            {
                strlon += ",E,";
            }
            else
            {
                strlon += ",W,";
            }

            // One UTC timestamp is shared by the GLL, GGA and RMC sentences, so they describe the
            // same instant.
            string time = DateTime.UtcNow.ToString("HHmmss.fff");

            //NMEA sentence: $GPGLL,5300.97916,N,00259.98174,W,125926,A,,*42
            //GLL is very similar to $GPRMC but without any date or speed information.

            StringBuilder gllSentence = new StringBuilder();
            gllSentence.Append("$GPGLL,");
            gllSentence.Append(strlat);
            gllSentence.Append(strlon);
            gllSentence.Append(time);
            gllSentence.Append(",A,,*");
            // The checksum is taken over the text built so far, so it must be appended last, after
            // the '*'.
            gllSentence.Append(GetChecksum(gllSentence.ToString()));

            //NMEA sentence: $GPGGA,125926.752,5300.97916,N,00259.98174,W,0,00,1.0,0.0,M,0.0,M,,,*4f
            var ggaSentence = new StringBuilder();
            ggaSentence.Append("$GPGGA,");
            ggaSentence.Append(time);
            ggaSentence.Append(",");
            ggaSentence.Append(strlat);
            ggaSentence.Append(strlon);
            ggaSentence.Append("49,08,1.0,0.0,M,0.0,M,,*");
            ggaSentence.Append(GetChecksum(ggaSentence.ToString()));

            //NMEA sentence: $GPGSA,A,3,25,20,23,24,16,13,11,1,4,,,,1.763,0.931,1.497*33
            string gsaSentence = "$GPGSA,A,3,25,20,23,24,16,13,11,1,4,,,,1.763,0.931,1.497*33";

            //NMEA sentence: $GPRMC,125927,A,5300.97916,N,00259.98174,W,000.0,360.0,120598,,,A*51
            StringBuilder rmcSentence = new StringBuilder();
            rmcSentence.Append("$GPRMC,");
            rmcSentence.Append(time);
            rmcSentence.Append(",A,");
            rmcSentence.Append(strlat);
            rmcSentence.Append(strlon);

            var speed = location.Speed;
            if (Double.IsNaN(speed))
            {
                speed = 0.0;
            }

            // GeoCoordinate speed is in metres per second, and dividing by 0.514444 gives knots:
            // 10 m/s becomes 019.4.
            rmcSentence.Append((speed / 0.514444).ToString("000.0", CultureInfo.InvariantCulture));

            rmcSentence.Append(",");

            var course = location.Course;
            if (Double.IsNaN(course))
            {
                course = 0.0;
            }

            rmcSentence.Append((course).ToString("000.0", CultureInfo.InvariantCulture));
            rmcSentence.Append(",");
            rmcSentence.Append(DateTime.UtcNow.ToString("ddMMyy"));
            rmcSentence.Append(",0.0,E,*");
            rmcSentence.Append(GetChecksum(rmcSentence.ToString()));

            return gllSentence + Environment.NewLine + ggaSentence + Environment.NewLine + gsaSentence + Environment.NewLine + rmcSentence;
        }

        static string GetChecksum(string sentence)
        {
            // XOR of every character strictly between '$' and '*': for "$AB*", 0x41 ^ 0x42 = 0x03,
            // formatted as "03".
            int checksum = Convert.ToByte(sentence[sentence.IndexOf('$') + 1]);

            for (int i = sentence.IndexOf('$') + 2; i < sentence.IndexOf('*'); i++)
            {
                checksum ^= (Convert.ToByte(sentence[i]));
            }
            return checksum.ToString("X2");
        }
    }
}
