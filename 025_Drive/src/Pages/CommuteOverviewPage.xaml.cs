/*
 * Code-behind for a page that hands its map, its track browser and a traffic timestamp text to
 * callers through ICommuteOverviewPage, and slides the bottom panel in or out. SlideInTrackBrowser
 * and SlideOutTrackBrowser both go through ExecuteSlideAnimation, which retargets one shared
 * storyboard.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Microsoft.Phone.Controls;
using Drive.Utils;

namespace Drive.Pages
{
    public partial class CommuteOverviewPage : ApplicationPage, ICommuteOverviewPage
    {
        public IRichMap MapControl
        {
            get { return Map; }
        }

        public TrackBrowser TrackBrowserControl
        {
            get { return MyRouteTrackBrowserControl; }
        }

        public string TrafficUpdateInfo
        {
            set { TimestampTextBlock.Text = value; }
        }

        public CommuteOverviewPage()
        {
            InitializeComponent();
        }

        public void SlideInTrackBrowser()
        {
            ExecuteSlideAnimation(false);
        }

        public void SlideOutTrackBrowser()
        {
            ExecuteSlideAnimation(true);
        }

        /// <summary>
        /// With hide true, the Y animation runs from 0 to the panel's current ActualHeight, e.g. 0
        /// to 300 for a 300-pixel panel. With hide false it runs from that height back to 0.
        /// </summary>
        private void ExecuteSlideAnimation(bool hide)
        {
            double from, to;
            if (hide)
            {
                from = 0;
                to = BottomPanel.ActualHeight;
            }
            else
            {
                from = BottomPanel.ActualHeight;
                to = 0;
            }

            // Stopping first lets a new call replace a slide that is still running before From and
            // To are changed.
            SlideStoryboard.Stop();
            SlideYAnimation.Duration = TimeSpan.FromMilliseconds(AppResources.Get<double>("UI_Animation_Duration"));
            SlideYAnimation.From = from;
            SlideYAnimation.To = to;
            SlideStoryboard.Begin();
        }
    }
}
