/*
 * Runs as a phone background task that picks a random guide topic and shows its title on the back
 * of the app's live tiles. OnInvoke awaits GetItems, which reads html/index.xml from isolated
 * storage, collects the topic elements under the first element carrying an id attribute, keeps
 * those with an image and a target, and sorts them by priority. A randomly chosen item's title
 * becomes the back content of a flip tile update. That update is applied to the first active tile
 * and to a tile whose navigation URI contains the main panorama page path. OnInvoke ends by
 * calling NotifyComplete whether or not items were found, and exceptions inside its try block are
 * logged rather than rethrown.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Microsoft.Phone.Scheduler;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using SharedModel.Models;
using System.Threading.Tasks;

namespace OnboardingTileScheduledTask
{
    public class ScheduledAgent : ScheduledTaskAgent
    {
        /// <summary>
        /// Relative path inside the application's isolated store; when it is absent, GetItems
        /// yields a null result and OnInvoke finishes without touching tiles.
        /// </summary>
        private const string USER_GUIDE_PATH = "html/index.xml";
        public System.Globalization.CultureInfo Culture { get; private set; }

        static ScheduledAgent()
        {
        }

        /// <summary>
        /// Logs the full exception text and, when a debugger is attached, breaks so the failure can
        /// be inspected.
        /// </summary>
        private static void UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            string msg = "ScheduledAgent::UnhandledException e=" + e.ToString();
            NCEtwLogWinPrt.CEtwLogging.Instance().NCError(msg);

            if (System.Diagnostics.Debugger.IsAttached)
            {
                // If an unhandled exception occurs, break into the debugger.
                System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// Agent that runs a scheduled task
        /// </summary>
        /// <param name="task">
        /// The invoked task
        /// </param>
        /// <remarks>
        /// This method is called when a periodic or resource intensive task is invoked
        /// </remarks>
        protected async override void OnInvoke(ScheduledTask task)
        {
            // get a random tile content

            NCEtwLogWinPrt.CEtwLogging.Instance().NCInfo("ScheduledAgent::OnInvoke");
            try
            {
                // GetItems completes synchronously, so this await does not yield.
                this.TipsAndTricksItems = await GetItems();
                // Null means the guide file is missing, and an empty list means no topic had both
                // an image and a target; either way the agent reports completion without updating
                // tiles.
                if (this.TipsAndTricksItems == null || this.TipsAndTricksItems.Count < 1)
                {
                    NotifyComplete();
                    return;
                }
                DateTime now = DateTime.Now;
                // Next(Int32.MaxValue) returns 0 to Int32.MaxValue-1, and the modulo folds it into
                // a valid index: with 5 items and a draw of 12, 12 % 5 = 2 picks the third item.
                int randIndex = (new Random(now.GetHashCode())).Next(Int32.MaxValue)
                                   % (this.TipsAndTricksItems.Count);
                GuideItem randGuideItem = this.TipsAndTricksItems[randIndex];

                IEnumerable<ShellTile> tiles =  ShellTile.ActiveTiles;
                ShellTile mainTile = null;
                // If several tiles match, the last one in the enumeration is kept.
                foreach (ShellTile tile in tiles)
                {
                    if (tile.NavigationUri.ToString().Contains("/Pages/MainPanorama.xaml"))
                        mainTile = tile;
                }
                ShellTile firstTile = ShellTile.ActiveTiles.FirstOrDefault();
                if (firstTile != null)
                {
                    // Front and back titles are the application name; only the back content
                    // changes between runs, showing the chosen topic title on normal and wide tile
                    // sizes.
                    FlipTileData tiledata = new FlipTileData
                    {
                        
                                Title = Resources.AppResources.NwwpUGApplicationTitleText,
                                BackTitle = Resources.AppResources.NwwpUGApplicationTitleText,
                                BackContent = randGuideItem.Title,
                                WideBackContent = randGuideItem.Title,
                                SmallBackgroundImage = new Uri("/Assets/Tiles/App_icon_159x159.png", UriKind.Relative),
                                BackgroundImage = new Uri("/Assets/Tiles/App_icon_336x336.png", UriKind.Relative),
                                WideBackgroundImage = new Uri("/Assets/Tiles/App_icon_691x336.png", UriKind.Relative),
                                WideBackBackgroundImage = new Uri("/Assets/Tiles/App_icon_691x336_second.png", UriKind.Relative),
                                BackBackgroundImage = new Uri("/Assets/Tiles/App_icon_336x336_secondary.png", UriKind.Relative)
                    };
     

                    firstTile.Update(tiledata);
                    // The matching tile, when found, receives the same data, so both tiles show
                    // the same tip.
                    if (mainTile != null)
                        mainTile.Update(tiledata);
                }
            }
            catch (Exception e)
            {
                
                // A failure in loading, parsing or updating is logged and swallowed so that
                // NotifyComplete below still runs.
                string msg = "ScheduledAgent::OnInvoke: Exception= " + e.ToString();
                NCEtwLogWinPrt.CEtwLogging.Instance().NCError(msg);
            }
            // Reached after the catch as well as after a normal run.
            NotifyComplete();
           
        }

        public List<GuideItem> TipsAndTricksItems { get; set; }

        /// <summary>
        /// Builds the list synchronously and returns it in an already completed task; an absent
        /// file gives a null result rather than an empty list.
        /// </summary>
        private Task<List<GuideItem>> GetItems()
        {
            TaskCompletionSource<List<GuideItem>> tcs = new TaskCompletionSource<List<GuideItem>>();

            IsolatedStorageFile storeForApplication = IsolatedStorageFile.GetUserStoreForApplication();

            // Stays empty, so the filter below accepts the first element that has an id attribute.
            string topicsId = string.Empty;

            if (!storeForApplication.FileExists(USER_GUIDE_PATH))
            {
                tcs.SetResult(null);
                return tcs.Task;
            }

            System.IO.Stream xmlFileStream = storeForApplication.OpenFile(USER_GUIDE_PATH, System.IO.FileMode.Open);
            XDocument xDoc = XDocument.Load(xmlFileStream);
            xmlFileStream.Close();

            List<GuideItem> tipsAndTricks = new List<GuideItem>();
            // Descendants walks in document order, so the first id-bearing element is chosen and
            // the break ends the search; topics outside that element are ignored.
            foreach (XElement parentElement in xDoc.Descendants())
            {
                XAttribute infoTypeAttribute = parentElement.Attribute(XName.Get("id"));
                if (infoTypeAttribute == null) continue;
                if (string.IsNullOrWhiteSpace(topicsId) || infoTypeAttribute.Value == topicsId)
                {
                    // Each topic element below the chosen element, at any depth, becomes a
                    // GuideItem; items missing an image or a target are dropped.
                    tipsAndTricks.AddRange(parentElement.Descendants(XName.Get("topic"))
                        .Select((XElement child) =>
                        {
                            return new GuideItem(child);
                        }).Where((GuideItem item) => { return item.Image != null && item.Target != null; }));
                    break;
                }
            }

            // OrderBy sorts ascending by Priority and keeps document order for ties; the sorted
            // list replaces the property value and becomes the task result.
            TipsAndTricksItems = new List<GuideItem>(tipsAndTricks.OrderBy((GuideItem gi) =>
            {
                return gi.Priority;
            }));
            tcs.SetResult(TipsAndTricksItems);
            return tcs.Task;
        }
    }
}
