using System.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Nokia.Maps.Services;

namespace Nokia.Maps.UIProcess
{
    // Pages of the full maps app that this fragment does not hold; the app only tells them apart by type.
    public class PlaceDetails : AppBasePage { }
    public class Nearby : AppBasePage { }
    public class Directions : AppBasePage { }
    public class ManageMapsPage : AppBasePage { }
    public class WalkGuidancePage : AppBasePage { }

    /// <summary>The What's New screen (not in this fragment): shown when its page version is newer than the last one seen.</summary>
    public class WhatsNewPage : PhoneApplicationPage
    {
        public static bool ShowWhatsNew
        {
            get
            {
                var settings = SettingsService.Current.ApplicationSettings;
                return settings.WhatsNewPageVersion > settings.LastWhatsNewVersion;
            }
        }
    }

    /// <summary>The feedback survey's menu item; the survey component is not part of this fragment, so the item is removed.</summary>
    public class FeedbackHelper
    {
        public void SetFeedbackMenuItemVisibility(IApplicationBar appBar, object feedbackMenuItem)
        {
            if (appBar != null && appBar.MenuItems.Contains(feedbackMenuItem))
            {
                appBar.MenuItems.Remove(feedbackMenuItem);
            }
        }

        public void ShowNPSComponent(System.Windows.Navigation.NavigationService navigationService)
        {
        }
    }
}

namespace Nokia.Maps
{
    /// <summary>The map pages' frame (its page transitions are not drawn here).</summary>
    public class MapTransitionFrame : PhoneApplicationFrame
    {
    }

    /// <summary>The screen's layout: the reading direction of the UI language and the display's scale.</summary>
    public static class ScreenHelper
    {
        public static System.Windows.FlowDirection FlowDirection
        {
            get
            {
                return System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft
                    ? System.Windows.FlowDirection.RightToLeft : System.Windows.FlowDirection.LeftToRight;
            }
        }

        public static double ScaleFactor
        {
            get { return System.Windows.Application.Current.Host.Content.ScaleFactor / 100.0; }
        }
    }

    /// <summary>The maps settings of the device: maps can be turned off by the device's variant.</summary>
    public static class MapsSettings
    {
        public static bool IsMapsDisabled
        {
            get { return false; }
        }
    }

    public partial class App
    {
        /// <summary>Makes the main page the root: the pages behind it leave the back stack.</summary>
        internal void SetMainAsRoot()
        {
            while (RootFrame.BackStack.Any())
            {
                RootFrame.RemoveBackEntry();
            }
        }
    }
}
