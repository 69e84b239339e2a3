/*
 * Holds one reading-list entry (a whole issue, or an article excerpt at a given page) as a
 * bindable view model whose setters raise PropertyChanged only when the stored value really
 * changes. An entry's identity is its publication, issue and excerpt IDs plus its page number.
 * IsSameAsItem compares on that identity, and IsAlreadyBookmarked uses it to search
 * SettingManager.Instance.Bookmarks. The two bookmark-image properties build an isolated-storage
 * file name from the same four values. ToXmlElement writes the constructor-supplied fields, but
 * not IsLatestIssue, as flat child elements; Articles and IsTOCDownloaded are neither serialized
 * nor copied.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using FenreVo.Model.Library;
using FenreVo.Util;

namespace FenreVo.ViewModels
{
    public class ReadingListItemViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Leaves every string null, PageNumber 0 and Created at DateTime's default, so the ID
        /// properties must be set before IsSameAsItem is called, since it calls Equals on them.
        /// </summary>
        public ReadingListItemViewModel()
        {

        }

        /// <summary>
        /// Writes the backing fields directly, so no PropertyChanged is raised while constructing.
        /// PageNumber defaults to 1 here; Articles stays null and IsTOCDownloaded keeps the enum
        /// default, Visibility.Visible.
        /// </summary>
        public ReadingListItemViewModel(int index, string publicationId, string issueId, string catId, string catName, string excerptId, bool isIssue, bool isLatestIssue, string productUrl, string publicationName, string blurb, string displayDate, string coverDate, string displayName, string thumbnail, DateTime created, int pageNumber = 1, bool savedForOffline = false)
        {
            this._index = index;
            this._publicationId = publicationId;
            this._issueId = issueId;
            this._catId = catId;
            this._catName = catName;
            this._excerptId = excerptId;
            this._isIssue = isIssue;
            this._isLatestIssue = isLatestIssue;
            this._productUrl = productUrl;
            this._publicationName = publicationName;
            this._blurb = blurb;
            this._displayDate = displayDate;
            this._coverDate = coverDate;
            this._displayName = displayName;
            this._thumbnail = thumbnail;
            this._pageNumber = pageNumber;
            this._savedForOffline = savedForOffline;
            this._created = created;
        }

        /// <summary>
        /// Builds a new instance through the main constructor from the same fields. Articles,
        /// IsTOCDownloaded and any PropertyChanged subscribers are not carried over to the copy.
        /// </summary>
        public ReadingListItemViewModel Copy()
        {
            return new ReadingListItemViewModel(_index, _publicationId, _issueId, _catId,
                _catName, _excerptId, _isIssue, _isLatestIssue, _productUrl, _publicationName,
                _blurb, _displayDate, _coverDate, _displayName, _thumbnail, _created, _pageNumber, _savedForOffline);
        }

        /// <summary>
        /// Two entries match only when all three IDs and the page number agree; index, category,
        /// dates and the offline flag are ignored. For example, pages 3 and 4 of the same excerpt
        /// count as different items. A null item argument throws, as does a null ID on this
        /// instance; a null ID on the item only gives false.
        /// </summary>
        public bool IsSameAsItem(ReadingListItemViewModel item)
        {
            if (this.PublicationId.Equals(item.PublicationId) &&
                this.IssueId.Equals(item.IssueId) &&
                this.ExcerptId.Equals(item.ExcerptId))
            {
                if (this.PageNumber.Equals(item.PageNumber))
                    return true;
            }

            return false;
        }

        public bool IsAlreadyBookmarked()
        {
            // Linear scan of the shared bookmark list that stops at the first match, so duplicates
            // in the list do not change the result.
            foreach (ReadingListItemViewModel bm in SettingManager.Instance.Bookmarks)
            {
                if (this.IsSameAsItem(bm))
                    return true;
            }

            return false;
        }

        public BitmapImage LeftBookmarkImage
        {
            get
            {
                // The name is the three IDs joined with no separator, then the page number and
                // "L.jpg". For example, IDs "P", "I", "E" on page 3 give "PIE3L.jpg".
                string fileName = this.PublicationId + this.IssueId + this.ExcerptId + string.Format("{0}L.jpg", PageNumber);
                string bookmarkPath = SettingManager.Instance.BookmarksFolderPath + "\\" + fileName;
                // A new BitmapImage is made on every read and nothing is cached. When no file
                // exists, the empty image is returned rather than null.
                BitmapImage retVal = new BitmapImage();

                using(var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if(isoStore.FileExists(bookmarkPath))
                    {
                        // The stream is closed as soon as SetSource returns, and the store is
                        // released after that.
                        using(var fs = isoStore.OpenFile(bookmarkPath, FileMode.Open))
                        {
                            retVal.SetSource(fs);
                        }
                    }
                }

                return retVal;
            }
        }

        public BitmapImage RightBookmarkImage
        {
            get
            {
                // Same lookup as LeftBookmarkImage, differing only in the "R.jpg" suffix, so both
                // images of one bookmark share the same ID and page prefix.
                string fileName = this.PublicationId + this.IssueId + this.ExcerptId + string.Format("{0}R.jpg", PageNumber);
                string bookmarkPath = SettingManager.Instance.BookmarksFolderPath + "\\" + fileName;
                BitmapImage retVal = new BitmapImage();

                using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (isoStore.FileExists(bookmarkPath))
                    {
                        using (var fs = isoStore.OpenFile(bookmarkPath, FileMode.Open))
                        {
                            retVal.SetSource(fs);
                        }
                    }
                }

                return retVal;
            }
        }

        int _index;
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                // The setters all share this pattern. For strings, != compares by value, so
                // assigning an equal string raises no event.
                if (value != _index)
                {
                    _index = value;
                    this.NotifyPropertyChanged("Index");
                }
            }
        }

        string _publicationId;
        public string PublicationId
        {
            get
            {
                return _publicationId;
            }
            set
            {
                if (value != _publicationId)
                {
                    _publicationId = value;
                    this.NotifyPropertyChanged("PublicationId");
                }
            }
        }

        string _issueId;
        public string IssueId
        {
            get
            {
                return _issueId;
            }
            set
            {
                if (value != _issueId)
                {
                    _issueId = value;
                    this.NotifyPropertyChanged("IssueId");
                }
            }
        }

        string _catId;
        public string CatId
        {
            get
            {
                return _catId;
            }
            set
            {
                if (value != _catId)
                {
                    _catId = value;
                    this.NotifyPropertyChanged("CatId");
                }
            }
        }

        string _catName;
        public string CatName
        {
            get
            {
                return this._catName;
            }
            set
            {
                if (value != _catName)
                {
                    _catName = value;
                    this.NotifyPropertyChanged("CatName");
                }
            }
        }

        string _excerptId;
        public string ExcerptId
        {
            get
            {
                return _excerptId;
            }
            set
            {
                if (_excerptId != value)
                {
                    _excerptId = value;
                    this.NotifyPropertyChanged("ExcerptId");
                }
            }
        }

        /// <summary>
        /// Derived from _isIssue. The IsIssue setter raises only "IsIssue", so bindings to
        /// IsArticle are not told when it changes.
        /// </summary>
        public bool IsArticle
        {
            get
            {
                return !_isIssue;
            }
        }

        /// <summary>
        /// False unless set by the constructor or the setter; written to XML as "True" or "False".
        /// </summary>
        private bool _savedForOffline = false;
        public bool SavedForOffline
        {
            get
            {
                return this._savedForOffline;
            }
            set
            {
                if(value != _savedForOffline)
                {
                    this._savedForOffline = value;
                    this.NotifyPropertyChanged("SavedForOffline");
                }
            }
        }

        bool _isIssue;
        /// <summary>
        /// Setting this flips IsArticle as well, since IsArticle is computed from the same field.
        /// </summary>
        public bool IsIssue
        {
            get
            {
                return _isIssue;
            }
            set
            {
                if (value != _isIssue)
                {
                    _isIssue = value;
                    this.NotifyPropertyChanged("IsIssue");
                }
            }
        }

        bool _isLatestIssue;
        public bool IsLatestIssue
        {
            get
            {
                return _isLatestIssue;
            }
            set
            {
                if (value != _isLatestIssue)
                {
                    _isLatestIssue = value;
                    this.NotifyPropertyChanged("IsLatestIssue");
                }
            }
        }

        string _productUrl;
        public string ProductUrl
        {
            get
            {
                return _productUrl;
            }
            set
            {
                if (value != _productUrl)
                {
                    _productUrl = value;
                    this.NotifyPropertyChanged("ProductUrl");
                }
            }
        }

        /// <summary>
        /// Not passed to the constructor, not copied by Copy and not written by ToXmlElement, so it
        /// exists only on this instance.
        /// </summary>
        ObservableCollection<TextArticle> _articles;
        public ObservableCollection<TextArticle> Articles
        {
            get
            {
                return _articles;
            }
            set
            {
                // Compares collection references, so replacing the collection with another that
                // has the same contents still raises the event.
                if (value != _articles)
                {
                    _articles = value;
                    this.NotifyPropertyChanged("Articles");
                }
            }
        }

        string _publicationName;
        public string PublicationName
        {
            get
            {
                return _publicationName;
            }
            set
            {
                if (value != _publicationName)
                {
                    _publicationName = value;
                    this.NotifyPropertyChanged("PublicationName");
                }
            }
        }

        string _blurb;
        public string Blurb
        {
            get
            {
                return _blurb;
            }
            set
            {
                if (value != _blurb)
                {
                    _blurb = value;
                    this.NotifyPropertyChanged("Blurb");
                }
            }
        }

        string _displayDate;
        public string DisplayDate
        {
            get
            {
                return _displayDate;
            }
            set
            {
                if (value != _displayDate)
                {
                    _displayDate = value;
                    this.NotifyPropertyChanged("DisplayDate");
                }
            }
        }

        string _coverDate;
        public string CoverDate
        {
            get
            {
                return _coverDate;
            }
            set
            {
                if (value != _coverDate)
                {
                    _coverDate = value;
                    this.NotifyPropertyChanged("CoverDate");
                }
            }
        }

        string _displayName;
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                if (value != _displayName)
                {
                    _displayName = value;
                    this.NotifyPropertyChanged("DisplayName");
                }
            }
        }

        string _thumbnail;
        public string Thumbnail
        {
            get
            {
                return _thumbnail;
            }
            set
            {
                if (value != _thumbnail)
                {
                    _thumbnail = value;
                    this.NotifyPropertyChanged("Thumbnail");
                }
            }
        }

        /// <summary>
        /// Holds a Visibility value rather than a bool; it starts as Visibility.Visible and is
        /// neither serialized nor copied.
        /// </summary>
        Visibility _isTOCDownloaded;
        public Visibility IsTOCDownloaded
        {
            get
            {
                return _isTOCDownloaded;
            }
            set
            {
                if (value != _isTOCDownloaded)
                {
                    _isTOCDownloaded = value;
                    this.NotifyPropertyChanged("IsTOCDownloaded");
                }
            }
        }

        private int _pageNumber;
        /// <summary>
        /// Part of the entry's identity and of both bookmark image file names, so changing it
        /// points those properties at different files.
        /// </summary>
        public int PageNumber
        {
            get
            {
                return _pageNumber;
            }
            set
            {
                if (value != _pageNumber)
                {
                    _pageNumber = value;
                    this.NotifyPropertyChanged("PageNumber");
                }
            }
        }

        private DateTime _created;
        public DateTime Created
        {
            get
            {
                return this._created;
            }
            set
            {
                // DateTime inequality compares ticks only, so a value that differs just in Kind
                // does not raise the event.
                if (value != _created)
                {
                    _created = value;
                    this.NotifyPropertyChanged("Created");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            // Copying the delegate into a local keeps the null check and the call on the same
            // list, even if a handler unsubscribes in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns a detached element, named "item" unless told otherwise, with one child per field
        /// in a fixed order, e.g.
        /// &lt;item&gt;&lt;index&gt;2&lt;/index&gt;&lt;blurb&gt;…&lt;/blurb&gt;…&lt;/item&gt;.
        /// Setting XElement.Value to null throws ArgumentNullException, so every string field
        /// written here must be non-null.
        /// </summary>
        public XElement ToXmlElement(string elName = "item")
        {
            XElement root = new XElement(elName);

            //index
            XElement indexEle = new XElement("index");
            // Formats the int through string.Format, so index 2 is written as "2".
            indexEle.Value = string.Format("{0}", _index);
            root.Add(indexEle);

            //blurb
            XElement blurbEle = new XElement("blurb");
            blurbEle.Value = _blurb;
            root.Add(blurbEle);

            //publication id
            XElement pubIdEle = new XElement("publicationId");
            pubIdEle.Value = _publicationId;
            root.Add(pubIdEle);

            //issue id
            XElement issueIdEle = new XElement("issueId");
            issueIdEle.Value = _issueId;
            root.Add(issueIdEle);

            //cat id
            XElement catIdEle = new XElement("catId");
            catIdEle.Value = _catId;
            root.Add(catIdEle);

            //cat name
            XElement catNameEle = new XElement("catName");
            catNameEle.Value = _catName;
            root.Add(catNameEle);

            //excerpt id
            XElement exerptIdEle = new XElement("excerptId");
            // Reads through the property, which returns the same _excerptId field the other lines
            // read directly.
            exerptIdEle.Value = this.ExcerptId;
            root.Add(exerptIdEle);

            //is issue
            XElement isIssueEle = new XElement("isIssue");
            // Formatting a bool yields "True" or "False", with a capital first letter.
            isIssueEle.Value = string.Format("{0}", _isIssue);
            root.Add(isIssueEle);

            //product url
            XElement productUrlEle = new XElement("productUrl");
            productUrlEle.Value = _productUrl;
            root.Add(productUrlEle);

            //publication name
            XElement pubNameEle = new XElement("publicationName");
            pubNameEle.Value = _publicationName;
            root.Add(pubNameEle);

            //display date
            XElement displayDateEle = new XElement("displayDate");
            displayDateEle.Value = _displayDate;
            root.Add(displayDateEle);

            //cover date
            XElement coverDateEle = new XElement("coverDate");
            coverDateEle.Value = _coverDate;
            root.Add(coverDateEle);

            // display name
            XElement displayNameEle = new XElement("displayName");
            displayNameEle.Value = _displayName;
            root.Add(displayNameEle);

            //thumbnail
            XElement thumbnailEle = new XElement("thumbnail");
            thumbnailEle.Value = _thumbnail;
            root.Add(thumbnailEle);

            //page num
            XElement pageNumEle = new XElement("pageNum");
            // Written under the element name "pageNum", not the property's name.
            pageNumEle.Value = string.Format("{0}", _pageNumber);
            root.Add(pageNumEle);

            // created
            XElement createdEle = new XElement("created");
            // Sub-second parts and DateTimeKind are dropped, so a time of 14:05:09.750 is written
            // as "14:05:09". The ':' in a custom format string is the current culture's time
            // separator.
            createdEle.Value = this.Created.ToString("yyyy-MM-dd HH:mm:ss");
            root.Add(createdEle);

            // saved for offline
            XElement offlineEle = new XElement("savedForOffline");
            // bool.ToString gives "True" or "False", the same form as isIssue.
            offlineEle.Value = this._savedForOffline.ToString();
            root.Add(offlineEle);

            // The element is not attached to any document; the caller decides where to add it.
            return root;
        }
    }
}
