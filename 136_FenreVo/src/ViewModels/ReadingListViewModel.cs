/*
 * Builds the reading list shown to the user from two sources: excerpts from the explore feed whose
 * category matches an interest the user selected, and, for signed-in users, the non-archived
 * issues in their library. LoadData rebuilds Items, sorts the excerpts newest first, and prunes
 * unsaved offline entries that are no longer listed. It then starts background downloads for the
 * top entries and finally calls AddLibraryToList, which merges issue entries into the same Items
 * collection. Issue entries stay subscribed to their IssueInfo until it has enough articles to
 * fill a preview.
 */
using Microsoft.Phone.Net.NetworkInformation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Collections.ObjectModel;
using FenreVo.Model.Explore;
using System.Windows;
using FenreVo.Util;
using FenreVo.Services;
using System.IO.IsolatedStorage;
using FenreVo.Model.Library;
using FenreVo.Common;

namespace FenreVo.ViewModels
{
    public class ReadingListViewModel : INotifyPropertyChanged
    {
        #region Private Fields
        /// <summary>
        /// Stays null until LoadData first runs, so bound views see nothing before then.
        /// </summary>
        private ObservableCollection<ReadingListItemViewModel> _items;
        /// <summary>
        /// Set to true at the end of LoadData; nothing in this class sets it back to false.
        /// </summary>
        private bool _isDataLoaded;
        #endregion

        #region Constructor
        public ReadingListViewModel()
        {
        }
        #endregion

        #region Properties
        public ObservableCollection<ReadingListItemViewModel> Items
        {
            get
            {
                return _items;
            }
            set
            {
                // Raises a change only when a different collection instance is assigned, not when
                // items inside it change.
                if (value != _items)
                {
                    _items = value;
                    NotifyPropertyChanged("Items");
                }
            }
        }
        public bool IsDataLoaded
        {
            get
            {
                return _isDataLoaded;
            }
            set
            {
                if (value != _isDataLoaded)
                {
                    _isDataLoaded = value;
                    NotifyPropertyChanged("IsDataLoaded");
                }
            }
        }
        #endregion

        #region Data Handling
        public async Task LoadData(DependencyObject page = null)
        {
            // A fresh collection replaces any earlier load and raises "Items" so bound lists
            // rebind before anything is added.
            Items = new ObservableCollection<ReadingListItemViewModel>();

            // Explore
            Explore explore = await AppManager.Instance.GetExplore();
            List<ReadingListItemViewModel> list = new List<ReadingListItemViewModel>();
            List<Interest> interests = new List<Interest>();
            List<string> interestIds = new List<string>();
            IsolatedStorageSettings userSettings = IsolatedStorageSettings.ApplicationSettings;
            // With no stored interests the list stays empty, no category matches, and no excerpts
            // are listed.
            if (userSettings.Contains("INTERESTS"))
            {
                interests = (List<Interest>)userSettings["INTERESTS"];
            }
            foreach (Interest interest in interests)
            {
                if (interest.IsSelected)
                {
                    interestIds.Add(interest.Id);
                }
            }
            List<string> excerptIds = new List<string>
            {
            };
            foreach (ExcerptCategoryPreview catPrev in explore.Categories)
            {
                // Only categories whose Id equals a selected interest Id contribute excerpts.
                if (interestIds.Contains(catPrev.Id))
                {
                    foreach (FeaturedExcerpt excerpt in catPrev.Excerpts)
                    {
                        // An excerpt found in several selected categories is listed once, with
                        // CatId and CatName from the first category reached.
                        if (!excerptIds.Contains(excerpt.Id))
                        {
                            excerptIds.Add(excerpt.Id);

                            string month = "";
                            try
                            {
                                Convert.ToInt32(excerpt.PublicationInfo.IssueInfo.CoverDateMonth);
                            }
                            catch { }

                            // Pads single-digit months so the date string sorts correctly, for
                            // example 3 becomes "03" and 11 stays "11".
                            month = excerpt.PublicationInfo.IssueInfo.CoverDateMonth < 10 ? String.Format("0{0}", excerpt.PublicationInfo.IssueInfo.CoverDateMonth) : String.Format("{0}", excerpt.PublicationInfo.IssueInfo.CoverDateMonth);

                            list.Add(
                                new ReadingListItemViewModel
                                {
                                    Index = 0,
                                    IsTOCDownloaded = Visibility.Collapsed,
                                    IsIssue = false,
                                    PublicationId = excerpt.PublicationInfo.Id,
                                    IssueId = excerpt.PublicationInfo.IssueInfo.Id,
                                    CatId = catPrev.Id,
                                    CatName = catPrev.DisplayName.ToUpper(),
                                    ExcerptId = excerpt.Id,
                                    ProductUrl = excerpt.PublicationInfo.AtomLink.Href,
                                    DisplayName = excerpt.DisplayName,
                                    PublicationName = excerpt.PublicationInfo.DisplayName,
                                    Thumbnail = excerpt.ThumbnailURL.Href,
                                    Blurb = excerpt.Lead,
                                    DisplayDate = excerpt.PublicationInfo.IssueInfo.DisplayedDate,
                                    CoverDate = string.Format("{0}-{1}-{2:00}", excerpt.PublicationInfo.IssueInfo.CoverDateYear, month, excerpt.PublicationInfo.IssueInfo.CoverDateDay)
                                }
                            );
                        }
                    }
                }
            }
            // Sorts newest first by comparing the date strings; because month and day are
            // zero-padded, text order follows date order.
            list.Sort((x, y) => y.CoverDate.CompareTo(x.CoverDate));

            // Index records each item's position after sorting and is what limits the downloads
            // further down.
            int index = 0;
            foreach (ReadingListItemViewModel item in list)
            {
                item.Index = index;
                Items.Add(item);

                index++;
            }

            // Collects offline entries that were not explicitly saved and whose excerpt is no
            // longer in the new list, so they can be dropped together.
            ObservableCollection<ReadingListItemViewModel> toDelete = new ObservableCollection<ReadingListItemViewModel>();
            foreach (ReadingListItemViewModel offItem in SettingManager.Instance.Offline)
            {
                if (!offItem.SavedForOffline)
                {
                    bool good = false;
                    foreach (ReadingListItemViewModel item in Items)
                    {
                        if (item.ExcerptId == offItem.ExcerptId)
                        {
                            good = true;
                            break;
                        }
                    }
                    if (!good)
                    {
                        toDelete.Add(offItem);
                    }
                }
            }
            // Removal happens after the loop so SettingManager.Instance.Offline is not changed
            // while it is being enumerated.
            SettingManager.Instance.RemoveFromOffline(toDelete);

            // Starts downloads only for items with Index below 20, which are the 20 newest. The
            // calls are not awaited, so they run alongside the rest of this method.
            foreach (ReadingListItemViewModel item in Items)
            {
                if (item.Index >= 20)
                {
                    break;
                }
                DownloadArticle(item);
            }

            // Library issues are merged only for a signed-in user; otherwise Items holds excerpts
            // alone.
            if (SettingManager.Instance.IsUserSignIn)
            {
                if (page != null)
                {
                    ProgressIndicatorHelper.ShowProgressIndicator(page, "adding issues to reading list...");
                }
                await AddLibraryToList();
            }

            // Marked loaded only after the optional library merge, so a page waiting on this flag
            // sees the final order.
            IsDataLoaded = true;
            if (page != null)
            {
                ProgressIndicatorHelper.HideProgressIndicator(page);
            }
        }
        /// <summary>
        /// Does nothing while offline. Otherwise it fetches the excerpt's feed and starts an
        /// IssueContentDownloader for that item without waiting for it to finish.
        /// </summary>
        private async Task DownloadArticle(ReadingListItemViewModel item)
        {
            if (DeviceNetworkInformation.IsNetworkAvailable)
            {
                Issue i = await WebServiceHelper.Instance.GetExcerptDataFeed(item.PublicationId, item.IssueId, item.ExcerptId);
                IssueContentDownloader issueContentDownloader = new IssueContentDownloader(i, true, item, false);
                issueContentDownloader.DownloadAsync();
            }
        }
        /// <summary>
        /// Rebuilds Items as the current excerpt entries plus library issue entries. If GetLibrary
        /// returns null, Items is left unchanged.
        /// </summary>
        public async Task AddLibraryToList()
        {
            Library library = await AppManager.Instance.GetLibrary();
            if (library != null)
            {
                List<ReadingListItemViewModel> latestIssues = new List<ReadingListItemViewModel>();
                // Starts from the excerpts already in Items so they are re-sorted together with
                // the issues.
                latestIssues.AddRange(Items);

                bool hasLatestIssue = false;
                ReadingListItemViewModel latestIssue = null;
                foreach (IssueInfo issue in library.IssueInfos)
                {
                    if (!issue.IsArchived)
                    {
                        // Each non-archived issue is watched so its entry can be filled in once
                        // its contents arrive (see IssueInfo_PropertyChanged).
                        issue.PropertyChanged += IssueInfo_PropertyChanged;

                        ReadingListItemViewModel item = new ReadingListItemViewModel()
                        {
                            IsTOCDownloaded = issue.IsTOCDownloaded ? Visibility.Visible : Visibility.Collapsed,
                            IsIssue = true,
                            PublicationId = issue.PubId,
                            IssueId = issue.IssueId,
                            DisplayName = issue.PublicationDisplayName,
                            PublicationName = issue.PublicationDisplayName,
                            Thumbnail = issue.Thumbnail,
                            Blurb = issue.Tagline,
                            DisplayDate = issue.IssueTitle,
                            CoverDate = issue.IssueDate
                        };
                        // The first non-archived issue in library order is held aside and kept out
                        // of the sort.
                        if (!hasLatestIssue)
                        {
                            latestIssue = item;
                            hasLatestIssue = true;
                        }
                        else
                        {
                            latestIssues.Add(item);
                        }
                    }
                }

                // Sorts excerpts and issues together by CoverDate text, newest first. Issue dates
                // come from IssueDate as they are stored.
                latestIssues.Sort((x, y) => y.CoverDate.CompareTo(x.CoverDate));
                if (latestIssue != null)
                {
                    latestIssue.IsLatestIssue = true;
                    // The held-aside issue is flagged and placed at position 0, so it heads the
                    // list whatever its date.
                    latestIssues.Insert(0, latestIssue);
                }

                // Insert
                Items.Clear();
                int index = 0;
                foreach (ReadingListItemViewModel item in latestIssues)
                {
                    // Index is reassigned to match the merged order.
                    item.Index = index;
                    Items.Add(item);

                    index++;
                }
            }
        }
        private void IssueInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to the two download-related properties; other changes are ignored.
            if (e.PropertyName.Equals("IsPackingListDownloaded") || e.PropertyName.Equals("IsTOCDownloaded"))
            {
                IssueInfo issue = (IssueInfo)sender;
                foreach (ReadingListItemViewModel rl in Items)
                {
                    // An entry is updated only once the issue has at least five articles. Until
                    // then the handler stays subscribed and waits for a later change.
                    if (rl.IsIssue && rl.IssueId.Equals(issue.IssueId) && issue.Articles != null && issue.Articles.Count >= 5)
                    {
                        // Unsubscribing once the preview has been filled means later changes on
                        // this IssueInfo no longer touch the entry.
                        issue.PropertyChanged -= IssueInfo_PropertyChanged;
                        rl.IsTOCDownloaded = issue.IsTOCDownloaded ? Visibility.Visible : Visibility.Collapsed;
                        ObservableCollection<TextArticle> oc = new ObservableCollection<TextArticle>();
                        // Copies exactly the first five articles as the preview shown for the
                        // entry.
                        for (int i = 0; i < 5; i++)
                        {
                            oc.Add(issue.Articles[i]);
                        }
                        rl.Articles = oc;
                    }
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            // Copies the delegate to a local so a handler removed between the null check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
