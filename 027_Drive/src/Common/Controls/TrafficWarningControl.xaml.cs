/*
 * Defines the warning levels a traffic display can take, ordered from normal traffic through a
 * warning to a blocked route.
 */
using System.Windows.Controls;
using Drive.Common.Assets.i18n;
using Drive.Common.Entities;
using Drive.Utils;
using Drive.Entities;
using System.Windows;

namespace Drive.Common.Controls
{
    public enum WarningLevel
    {
        Normal,
        TrafficWarning,
        Blocked
    }
}
