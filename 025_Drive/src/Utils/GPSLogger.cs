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
        /// A named mutex serializes appends, so handlers on different threads do not interleave
        /// lines in the log files.
        /// </summary>
        static Mutex mutex = new Mutex(false, "GPS log mutex");

        public static void LogLocation(GeoCoordinate location, string source)
        {
            try
            {
                mutex.WaitOne();
                using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // One file per source, opened in append mode; every call adds four sentences.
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
            // Degrees become NMEA ddmm.mmm: 60.5 gives 60*100 + 0.5*60 = 6030.000.
            var lat = Math.Floor(Math.Abs(location.Latitude));
            var latfinal = (double)((lat * 100) + (Math.Abs(location.Latitude) - lat) * 60.0);
            string strlat = latfinal.ToString("0000.000", CultureInfo.InvariantCulture);

            // Exactly 0 is written as S (or W below); only positive values get N or E.
            if (location.Latitude > 0)
            {
                strlat += ",N,";
            }
            else
            {
                strlat += ",S,";
            }

            var lon = Math.Floor(Math.Abs(location.Longitude));
            var lonfinal = (double)((lon * 100) + (Math.Abs(location.Longitude) - lon) * 60.0);
            string strlon = lonfinal.ToString("00000.000", CultureInfo.InvariantCulture);

            if (location.Longitude > 0)
            {
                strlon += ",E,";
            }
            else
            {
                strlon += ",W,";
            }

            // One timestamp serves all sentences, so they describe the same instant.
            string time = DateTime.UtcNow.ToString("HHmmss.fff");

            //NMEA sentence: $GPGLL,5300.97916,N,00259.98174,W,125926,A,,*42
            //GLL is very similar to $GPRMC but without any date or speed information.

            StringBuilder string1 = new StringBuilder();
            string1.Append("$GPGLL,");
            string1.Append(strlat);
            string1.Append(strlon);
            string1.Append(time);
            string1.Append(",A,,*");
            string1.Append(GetChecksum(string1.ToString()));

            //NMEA sentence: $GPGGA,125926.752,5300.97916,N,00259.98174,W,0,00,1.0,0.0,M,0.0,M,,,*4f
            var strace = new StringBuilder();
            strace.Append("$GPGGA,");
            strace.Append(time);
            strace.Append(",");
            strace.Append(strlat);
            strace.Append(strlon);
            strace.Append("49,08,1.0,0.0,M,0.0,M,,*");
            strace.Append(GetChecksum(strace.ToString()));

            //NMEA sentence: $GPGSA,A,3,25,20,23,24,16,13,11,1,4,,,,1.763,0.931,1.497*33
            string string2 = "$GPGSA,A,3,25,20,23,24,16,13,11,1,4,,,,1.763,0.931,1.497*33";

            //NMEA sentence: $GPRMC,125927,A,5300.97916,N,00259.98174,W,000.0,360.0,120598,,,A*51
            StringBuilder string3 = new StringBuilder();
            string3.Append("$GPRMC,");
            string3.Append(time);
            string3.Append(",A,");
            string3.Append(strlat);
            string3.Append(strlon);

            var speed = location.Speed;
            if (Double.IsNaN(speed))
            {
                speed = 0.0;
            }

            // Speed in m/s divided by 0.514444 gives knots: 10 m/s is 019.4.
            string3.Append((speed / 0.514444).ToString("000.0", CultureInfo.InvariantCulture));

            string3.Append(",");

            var course = location.Course;
            if (Double.IsNaN(course))
            {
                course = 0.0;
            }

            string3.Append((course).ToString("000.0", CultureInfo.InvariantCulture));
            string3.Append(",");
            string3.Append(DateTime.UtcNow.ToString("ddMMyy"));
            string3.Append(",0.0,E,*");
            string3.Append(GetChecksum(string3.ToString()));

            return string1 + Environment.NewLine + strace + Environment.NewLine + string2 + Environment.NewLine + string3;
        }

        /// <summary>
        /// XOR of every character between '$' and '*', written as two hex digits; "$AB*" gives
        /// 'A'^'B' = 03.
        /// </summary>
        static string GetChecksum(string sentence)
        {
            int checksum = Convert.ToByte(sentence[sentence.IndexOf('$') + 1]);

            for (int i = sentence.IndexOf('$') + 2; i < sentence.IndexOf('*'); i++)
            {
                checksum ^= (Convert.ToByte(sentence[i]));
            }
            return checksum.ToString("X2");
        }
    }
}
