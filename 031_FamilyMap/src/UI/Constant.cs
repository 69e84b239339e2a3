/*
 * Shared app-wide values: a maximum child count, brushes for the default, error and correct
 * states, application bar colors, map view names and the locator URL, plus one writable logout
 * flag.
 */
using System;
using Microsoft.Phone.Maps.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Media;
using System.Windows;
using CyvoTro;
using FamilyMap.Resources;
using System.Windows.Controls;
using Microsoft.Phone.Shell;
using FamilyMap.UI;

namespace FamilyMap.UI
{
    internal class Constant
    {
        public Constant()
        {
        }
        /// <summary>
        /// The only writable member here; any code can set it, so it holds whatever value was
        /// written last.
        /// </summary>
        public static Boolean logOutRequest = false;
        public static readonly int MaxChildLimit = 5;
        public static readonly SolidColorBrush ColorDefault = new SolidColorBrush(Color.FromArgb(255, 204, 204, 204));
        public static readonly SolidColorBrush ColorError = new SolidColorBrush(Color.FromArgb(255, 212, 2, 2));
        public static readonly SolidColorBrush ColorCorrect = new SolidColorBrush(Color.FromArgb(255, 12, 189, 3));
        /// <summary>
        /// Both bar colors are fully opaque (alpha 255), and ApplicationSettingsPage applies them
        /// to its bar.
        /// </summary>
        public static readonly System.Windows.Media.Color ApplicationBarBackgroundColor = System.Windows.Media.Color.FromArgb(255,220,220,220);
        public static readonly System.Windows.Media.Color ApplicationBarForegroundColor = System.Windows.Media.Color.FromArgb(255,0, 0, 0);
        /// <summary>
        /// Uses Constants.LOCATE_URL when it has at least one character and the fixed locator path
        /// otherwise; LoggingInCalls passes this value to LoadBaseURL.
        /// </summary>
        public static readonly String LOCATE_URL = Constants.LOCATE_URL.Length > 0 ? Constants.LOCATE_URL : "http://finder-api.example/finder-api-locator/finderApiPaths.json";
        public static readonly String ROAD_VIEW = "roadview";
        public static readonly String AERIAL_VIEW = "aerial";
        public static readonly String HYBIRD_VIEW = "hybrid";
        public static readonly String TERRIAN_VIEW = "terrain";
        public static readonly String KEY_RES_EMPTY_STRING = "";
    }
}
