/*
 * Updates the app's primary live tile through Windows Phone ShellTile and FlipTileData. The tile
 * title comes from the program code in the stored user profile, mapped to string resources.
 * MakeContentForLiveTiles builds the back text from ETA strings and skips a destination when the
 * device is within 304.8 metres of it. FormatETA turns seconds into HH:MM, rounding up to whole
 * minutes. LoadUserProfile reads a protobuf-serialized profile from the service folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Shell;

using Alrovia.Foundation.Primitives;
using Windows.Devices.Geolocation;
using Alrovia.Foundation.Network;
using Alrovia.Common.Presentation;
using Alrovia.UI;
using com.alrovia.cdk.tools;
using com.alrovia.framework.protocol;
using Alrovia.Service;
using ProtoBuf;

namespace BackgroundScheduledTaskAgent
{
    public class BackgroundTileHelper
    {
        #region update tiles

        /// <summary>
        /// ActiveTiles.First() is the app's primary tile; First throws InvalidOperationException on
        /// an empty collection.
        /// </summary>
        public static void UpdateLiveTile(string backContent, string wideBackContent)
        {
            string tileTitle = string.Empty;

            // 加载通知栏标题
            tileTitle = LoadTileTitle();

            // 创建更新内容
            FlipTileData tileData = new FlipTileData()
            {
                Title = tileTitle,
                BackTitle = tileTitle,
                BackContent = backContent,
                WideBackContent = wideBackContent,
                BackBackgroundImage = new Uri("/Assets/Tiles/Medium.png", UriKind.Relative),
                WideBackBackgroundImage = new Uri("/Assets/Tiles/Wide.png", UriKind.Relative),
            };

            // 更新磁贴
            ShellTile appTile = ShellTile.ActiveTiles.First();
            appTile.Update(tileData);
        }

        /// <summary>
        /// Resets the tile faces and clears the count, but only when a user profile could be
        /// loaded; otherwise the tile is left unchanged. Returns whether it was reset.
        /// </summary>
        public static bool UpdateApplicationTile()
        {
            // LoadTileTitle and the following LoadUserProfile call each read and deserialize the
            // profile file, so it is read twice per call.
            ShellTile appTile = ShellTile.ActiveTiles.First();

            // 加载通知栏标题
            string tileTitle = string.Empty;
            tileTitle = LoadTileTitle();

            ProtoUserProfile program = LoadUserProfile();

            if (program != null)
            {
                string programCode = program.programCode;

                // For the "SCOUTWP8PROG" program code the wide image is an empty relative URI;
                // other codes use the large flip-cycle image.
                FlipTileData tileData = new FlipTileData()
                {
                    Title = tileTitle,
                    BackgroundImage = new Uri("/Assets/Tiles/FlipCycleTileMedium.png", UriKind.Relative),
                    SmallBackgroundImage = new Uri("/Assets/Tiles/FlipCycleTileSmall.png", UriKind.Relative),
                    WideBackgroundImage = programCode == "SCOUTWP8PROG" ? new Uri(string.Empty, UriKind.Relative) : new Uri("/Assets/Tiles/FlipCycleTileLarge.png", UriKind.Relative),
                    Count = 0
                };

                appTile.Update(tileData);
            }
            return program != null;
        }

        #endregion

        #region others

        /// <summary>
        /// Returns an empty string when there is no profile or the program code is not one of the
        /// three listed.
        /// </summary>
        private static string LoadTileTitle()
        {
            string tileTitle = string.Empty;
            ProtoUserProfile program = LoadUserProfile();

            if (program != null)
            {
                string programCode = program.programCode;
                if (programCode == "SCOUTWP8PROG")
                {
                    tileTitle = StringResource.GetString("IDS_SCOUT_TITLE_NAME");
                }
                else if (programCode == "ATTNAVPROG")
                {
                    tileTitle = StringResource.GetString("IDS_IXNOTIA_TITLE_NAME");
                }
                else if (programCode == "USCCNAVPROG")
                {
                    tileTitle = StringResource.GetString("IDS_JALVARIA_TITLE_NAME");
                }
            }

            return tileTitle;
        }

        /// <summary>
        /// Needs a non-null etaParams. If both addresses are null it returns the set-up prompt.
        /// Otherwise each entry is label, split, ETA, and entries are joined by "\r\n" whatever
        /// isNewLine is. Example: isNewLine false, homeETA "00:25", workETA "00:40" gives "&lt;home
        /// label&gt;: 00:25\r\n&lt;work label&gt;: 00:40". The result is empty when both entries
        /// are skipped.
        /// </summary>
        public static string MakeContentForLiveTiles(BackgroundETAParameters etaParams, string homeETA, string workETA, Geocoordinate geoCoord, bool isNewLine = true)
        {
            string content = string.Empty;

            string split = isNewLine ? "\r\n" : ": ";

            // 如果没设置，提示用户去设置
            if ((etaParams.HomeAddress == null) &&
                (etaParams.WorkAddress == null))
            {
                content = StringResource.GetString("IDS_SET_HOME_AND_WORK");

                return content;
            }

            // 添加home ETA
            if (etaParams.HomeAddress != null && etaParams.HomeAddress.Address != null && !IsHereNow(etaParams.HomeAddress, geoCoord) && !string.IsNullOrEmpty(homeETA))
            {
                // 在头部显示
                content = StringResource.GetString("IDS_ETA_HOME"); ;
                content += split;
                content += homeETA;
            }

            // 添加work ETA
            if (etaParams.WorkAddress != null && etaParams.WorkAddress.Address != null && !IsHereNow(etaParams.WorkAddress, geoCoord) && !string.IsNullOrEmpty(workETA))
            {
                // The line break goes in only when a home entry is already present.
                if (!string.IsNullOrEmpty(content))
                {
                    content += "\r\n";
                }

                content += StringResource.GetString("IDS_ETA_WORK"); ;
                content += split;
                content += workETA;
            }

            return content;
        }

        /// <summary>
        /// Returns false for a null poi, an unknown stored location or a null location. poi.Address
        /// is dereferenced, so callers check it first, as MakeContentForLiveTiles does.
        /// </summary>
        public static bool IsHereNow(POI poi, Geocoordinate location)
        {
            if ((null != poi) &&
                (!poi.Address.Location.IsUnknown) &&
                (null != location))
            {
                double distance = GetDistance(poi.Address.Location.Latitude,
                                             poi.Address.Location.Longitude,
                                             location.Latitude,
                                             location.Longitude);
                // Strictly less than 304.8 metres counts as being at the place.
                if (distance < 304.8)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Earth radius in metres, so GetDistance returns metres.
        /// </summary>
        private const double EARTH_RADIUS = 6378137;

        /// <summary>
        /// Haversine great-circle distance. Example: two points 0.001 degrees of latitude apart on
        /// the same meridian give about 1.745e-5 rad, times the radius, which is about 111.32 m.
        /// </summary>
        private static double GetDistance(double sourceLat, double sourceLon,
                                            double destinationLat, double destinationLon)
        {
            double rSourceLat = Rad(sourceLat);
            double rDestinationrLat = Rad(destinationLat);
            double a = rSourceLat - rDestinationrLat;
            double b = Rad(sourceLon) - Rad(destinationLon);
            double d = 2 * Math.Asin(Math.Sqrt(Math.Pow(Math.Sin(a / 2), 2) + Math.Cos(rSourceLat) * Math.Cos(rDestinationrLat) * Math.Pow(Math.Sin(b / 2), 2)));
            d = d * EARTH_RADIUS;
            // Rounds to four decimal places of a metre.
            d = Math.Round(d * 10000) / 10000;

            return d;
        }

        private static double Rad(double d)
        {
            return d * Math.PI / 180.0;
        }

        /// <summary>
        /// eta is in seconds. Leftover seconds round the minutes up, and then 60 minutes carry into
        /// the hour. Example: 3599 is 0 h 59 m 59 s, which becomes 0 h 60 m and then "01:00"; 3661
        /// gives "01:02". D2 is a minimum width, so hours above 99 print more digits.
        /// </summary>
        public static string FormatETA(long eta)
        {
            long hour = eta / 3600;
            long min = (eta - hour * 3600) / 60;
            long sec = eta - (hour * 3600) - (min * 60);

            if (0 != sec)
            {
                min++;
            }

            hour += min / 60;
            min = min % 60;

            StringBuilder temp = new StringBuilder();
            temp.AppendFormat("{0:D2}:", hour);
            temp.AppendFormat("{0:D2}", min);

            return temp.ToString();
        }

        /// <summary>
        /// Profile file name inside StorageFolders.Service.
        /// </summary>
        public const string UserProfileFile = "userProfile.bin";

        public static ProtoUserProfile LoadUserProfile()
        {
            // ReadFile<Stream> returns a MemoryStream or null, so this cast holds; a missing file
            // leads to null.
            MemoryStream memoryStream = (MemoryStream)StorageFolders.Service.ReadFile<Stream>(UserProfileFile);
            if (memoryStream != null)
            {
                memoryStream.Position = 0;
                // Disposing the reader also closes memoryStream; the bytes are copied first into a
                // separate stream for deserialization.
                using (BinaryReader reader = new BinaryReader(memoryStream))
                {
                    int length = (int)memoryStream.Length;
                    byte[] data = reader.ReadBytes(length);
                    // An empty file returns null without calling the protobuf deserializer.
                    if (data.Count() > 0)
                    {
                        MemoryStream stream = new MemoryStream(data);

                        ProtoUserProfile userInfo = Serializer.Deserialize<ProtoUserProfile>(stream);

                        if (null != userInfo)
                        {
                            return userInfo;
                        }
                    }
                }
            }

            return null;
        }

        #endregion
    }
}
