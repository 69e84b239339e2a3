/*
 * Shows a swipeable full-screen gallery of place images on a three-item pivot that is reused as a
 * ring. The position in the image list is tracked apart from the pivot selection, and each swipe's
 * direction is worked out from the old and new pivot indexes before the current, next and previous
 * pivot items are refilled. Images come from a MediaNavigationMessage on forward navigation, or
 * from tombstone storage when the page is rebuilt after deactivation. Leaving by Back clears the
 * stored state, and any other exit saves it.
 */
using Microsoft.Phone.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Windows.ApplicationModel;
using Nokia.Maps.Navigation;
using Nokia.Maps.Services;
using Nokia.Maps.Services.Entities;
using Nokia.Maps.Services.Entities.Place;
using Nokia.Maps.OneWorld;
using System.IO;
using System.Windows.Media.Imaging;

namespace Nokia.Maps.UIProcess
{
    public partial class FullScreenImageViewer : PhoneApplicationPage
    {
        #region FIELDS

        public const string PageUrl = "/Nokia.Maps;component/UIProcess/FullScreenImagePage.xaml";
        public const string PlaceIdKey = "placeId";
        public const string PlaceHrefKey = "placeHref";
        public const string IndexKey = "index";
        public const string Type = "type";
        public const string SupplierIndex = "supplier_index";
        /// <summary>
        /// Prefix for the missing-image placeholder; SetFailedImageVisibility appends "dark" or
        /// "light" and ".png".
        /// </summary>
        private const string MissingImageSource = "/Nokia.Maps;component/Images/missing_fullscreenimage_";
        private const string StorageFullScreenImageIndex = "StorageFullScreenImageIndex";
        private const string StorageFullScreenImagePivotIndex = "StorageFullScreenImagePivotIndex";
        private const string StorageFullScreenImageData = "StorageFullScreenImageData";
        /// <summary>
        /// Position in imagesList of the image in the selected pivot item; it wraps at both ends.
        /// </summary>
        private int index;
        /// <summary>
        /// Pivot selection seen by the last SelectionChanged; -1 means the next SelectionChanged
        /// only records the selection and does not move index.
        /// </summary>
        private int oldPivotIndex = -1;
        private List<ImageContent> imagesList;

        #endregion        

        #region CONSTRUCTORS

        /// <summary>
        /// The SelectionChanged handler is attached once here and removed only when the page is
        /// left by Back.
        /// </summary>
        public FullScreenImageViewer()
        {
            InitializeComponent();

            //It is mandatory to set the FlowDirection according to system language since x:uid is used for resoruces.
            LayoutRoot.FlowDirection = ScreenHelper.FlowDirection;

            GalleryPivot.SelectionChanged += OnGalleryPivotSelectionChanged;
        }

        #endregion

        #region OVERRIDED METHODS

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Bindings under LayoutRoot resolve against the page itself.
            LayoutRoot.DataContext = this;
            imagesList = new List<ImageContent>();

            //Register Orientation Changed handler.
            OrientationChanged += OnOrientationChanged;

            // If we are here as the result of tombstoning, retrieve the state serialized on save
            if (e != null && e.NavigationMode == System.Windows.Navigation.NavigationMode.Back &&
                !e.IsNavigationInitiator)
            {
                // Replaces imagesList, index and oldPivotIndex with the stored values, or keeps
                // the current values when nothing was stored.
                RestoreTombstone();
                // The pivot is new, so its selection is tracked afresh as on a first navigation.
                oldPivotIndex = -1;
                UpdatePivotItems();
            }
            else if (NavigationMessage.Current is MediaNavigationMessage )
            {
                MediaNavigationMessage message = (NavigationMessage.Current as MediaNavigationMessage);
                // With a null or empty image array the list stays empty, so every computed list
                // index falls out of range and UpdatePivotItem skips all three items.
                this.index = message.SelectedIndex;
                if (message.Images != null && message.Images.Length > 0)
                {
                    imagesList.AddRange(message.Images);
                }
                UpdatePivotItems();
            }
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // OnNavigatedTo attaches this handler again on each arrival, so detaching it here
            // keeps a single subscription.
            OrientationChanged -= OnOrientationChanged;

            //Check if we are leaving the page and not tombstoning
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                // Otherwise, remove the data we saved on tombstoning
                ClearTombstone();

                // Remove the events handler to avoid memory leaks
                GalleryPivot.SelectionChanged -= OnGalleryPivotSelectionChanged;
            }
            else // Tombstoning
            {
                // Serialize the state which needs to be persisted
                SaveTombstone();
            }
        }

        #endregion

        #region PIVOT CONTENT

        /// <summary>
        /// The pivot items form a ring 0→1→2→0. A step forward in that ring means the next image,
        /// and any other change means the previous one. Example: old 2, new 0 gives index++; old 0,
        /// new 2 gives index--.
        /// </summary>
        private void OnGalleryPivotSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The first change after arriving only records the selection, and nothing moves while
            // the list is empty.
            if (oldPivotIndex != -1 && imagesList.Count > 0)
            {
                // Move prev or next based on swipe direction
                if ((oldPivotIndex == 0 && GalleryPivot.SelectedIndex == 1) ||
                    (oldPivotIndex == 1 && GalleryPivot.SelectedIndex == 2) ||
                    (oldPivotIndex == 2 && GalleryPivot.SelectedIndex == 0))
                    index++;
                else
                    index--;

                // With 5 images, index 4 incremented to 5 wraps to 0, and index 0 decremented to
                // -1 wraps to 4.
                if (index > imagesList.Count - 1)
                    index = 0;
                if (index < 0)
                    index = imagesList.Count - 1;

                UpdatePivotItems();
            }
            oldPivotIndex = GalleryPivot.SelectedIndex;
        }

        /// <summary>
        /// Pairs list positions with pivot positions. Example: 5 images, index 0, selected pivot 1
        /// gives current (1,0), next (2,1) and previous (0,4). With one image the previous and next
        /// indexes are both 0, so all three items show it.
        /// </summary>
        private void UpdatePivotItems()
        {
            int i;
            // Indexes into the list of the Current, Next, and Previous images to show
            int curIndex = i = index;
            int prevIndex = i > 0 ? i - 1 : imagesList.Count - 1;
            int nextIndex = i == imagesList.Count - 1 ? 0 : i + 1;

            // Indexes into the pivot items for the Currently-visible, Next, and Previous images to show
            int curPivotIndex = i = GalleryPivot.SelectedIndex;
            int nextPivotIndex = i == 2 ? 0 : i + 1;// Most of the time.
            int prevPivotIndex = i == 0 ? 2 : i - 1;// Unless we're at the beginning.

            // Showing the three most-likely candidates now helps to avoid some lag when swiping
            UpdatePivotItem(curPivotIndex, curIndex);
            UpdatePivotItem(nextPivotIndex, nextIndex);
            UpdatePivotItem(prevPivotIndex, prevIndex);
        }

        /// <summary>
        /// Relies on the pivot item layout: content Grid child 0 is the image grid, 1 the progress
        /// bar, 2 the portrait caption grid and 3 the landscape caption grid. The casts throw if
        /// that layout changes.
        /// </summary>
        private Grid GetCaptionGrid(int pivotIndex,bool isLandscape=false)
        {
            return (Grid)((Grid)((PivotItem)GalleryPivot.Items[pivotIndex]).Content)
                .Children[isLandscape ? 3 : 2];
        }
        
        private TextBlock GetCaptionTextBlockElement(int pivotIndex, bool isLandscape=false)
        {
            return (TextBlock)GetCaptionGrid(pivotIndex,isLandscape).Children[0];
        }

        /// <summary>
        /// For -1 it returns a detached Image, so setting its Source changes nothing on screen.
        /// Inside the image grid, child 0 is the photo and child 1 the failure placeholder.
        /// </summary>
        private Image GetImageElement(int pivotIndex, bool failedImage = false)
        {
            return pivotIndex == -1 ?
                new Image() : (Image)((Grid)((Grid)((PivotItem)GalleryPivot.Items[pivotIndex]).Content).Children[0]).Children[failedImage? 1 : 0];
        }

        private ProgressBar GetProgressBarElement(int pivotIndex)
        {
            return (ProgressBar)((Grid)((PivotItem)GalleryPivot.Items[pivotIndex]).Content)
                .Children[1];
        }

        private void UpdatePivotItem(int pivotIndex, int listIndex)
        {
            // Items that are out of range or have no dimensions are skipped, and the pivot item
            // keeps whatever it showed before.
            if (listIndex < 0 || listIndex >= imagesList.Count || imagesList[listIndex].Dimensions == null)
                return;

            BitmapImage img;
            // Fullscreen holds either an absolute URI string, loaded through a new BitmapImage, or
            // a BitmapImage already in memory, such as one rebuilt by RestoreTombstone. Any other
            // value gives a null source.
            if (imagesList[listIndex].Dimensions.Fullscreen is string && Uri.IsWellFormedUriString(imagesList[listIndex].Dimensions.Fullscreen as string, UriKind.Absolute))
            {
                img = new BitmapImage(new Uri(imagesList[listIndex].Dimensions.Fullscreen as string));
            }
            else
            {
                img = imagesList[listIndex].Dimensions.Fullscreen as BitmapImage;
            }

            string attribution=null;
            // Falls back to the supplier title when the item's own attribution is null or empty,
            // and stays null if there is neither.
            if(string.IsNullOrEmpty( imagesList[listIndex].Attribution))
            {
                if(imagesList[listIndex].Supplier!=null)
                    attribution = imagesList[listIndex].Supplier.Title;
            }else{
                attribution = imagesList[listIndex].Attribution;
            }
            GetImageElement(pivotIndex).Source = img;
            
            // Items attributed with the custom add-photo string get no progress bar. For all
            // others the bar stays until OnImageOpened or OnImageFailed hides it.
            if (!string.IsNullOrEmpty(attribution) && attribution.Equals(i18n.LocalizedResourceStrings.ADDPHOTO_CUSTOM_ATTRIBUTION))
            {
                SetProgressIndicatorVisibility(pivotIndex, false);
            }
            else
            {
                SetProgressIndicatorVisibility(pivotIndex, true);
            }

            // The placeholder is reset on every refill, so a failure shown for an earlier image
            // doesn't carry over into this pivot item.
            SetFailedImageVisibility(pivotIndex, false);
            // Both caption blocks are filled, so an orientation change only has to switch
            // visibility.
            GetCaptionTextBlockElement(pivotIndex).Text = attribution;
            GetCaptionTextBlockElement(pivotIndex, true).Text = attribution;
        }
                
        private void SetProgressIndicatorVisibility(int pivotIndex, bool visible)
        {
            // BeginInvoke queues the change on the UI dispatcher, so it runs after the current
            // handler returns.
            Dispatcher.BeginInvoke(() => GetProgressBarElement(pivotIndex).Visibility = visible ? Visibility.Visible : Visibility.Collapsed);
        }

        /// <param name="pivotIndex">Item pivot index</param>
        private void SetFailedImageVisibility(int pivotIndex, bool visible)
        {
            Image img = GetImageElement(pivotIndex, true);
            img.Opacity = visible ? 1 : 0;
            // Dark mode holds when PhoneDarkThemeOpacity lies strictly between 0 and 2. For
            // example, 1.0 counts as dark and 0.0 as light.
            bool darkMode = Math.Abs((double)Application.Current.Resources["PhoneDarkThemeOpacity"] - 1) < 1;
            // The source is set even while the placeholder is hidden, so it matches the current
            // theme when it is later shown.
            img.Source = new BitmapImage(new Uri(MissingImageSource + (darkMode ? "dark" : "light") + ".png", UriKind.RelativeOrAbsolute));
        }

        #endregion

        #region TOMBSTONING

        private void SaveTombstone()
        {
            Storage.SetTombstoneKey(StorageFullScreenImageIndex, index);
            Storage.SetTombstoneKey(StorageFullScreenImagePivotIndex, oldPivotIndex);
            // Changes the live items in place: non-string dimensions become null, so after a save
            // the list in memory has lost its in-memory bitmaps too.
            foreach (var item in imagesList.Where(ic => ic.Dimensions != null))
            {
                //Check if the current dimension is a bitmap image..if yes, set the dimensions to null since
                //Bitmap objects can't be serialized.
                if (!(item.Dimensions.Fullscreen is string))
                    item.Dimensions.Fullscreen = null;
                if (!(item.Dimensions.Thumbnail is string))
                    item.Dimensions.Thumbnail = null;
            }

            Storage.SetTombstoneKey(StorageFullScreenImageData, imagesList);
        }

        private void RestoreTombstone()
        {
            index = Storage.GetTombstoneValue<int>(StorageFullScreenImageIndex, index);
            oldPivotIndex = Storage.GetTombstoneValue<int>(StorageFullScreenImagePivotIndex, oldPivotIndex);
            imagesList = Storage.GetTombstoneValue<List<ImageContent>>(StorageFullScreenImageData, new List<ImageContent>());

            foreach (var item in imagesList)
            {
                //Check if the current image content has not any dimensions(in this case image was saved as part
                //of Tombstone. and user added image have attribution like "Added by user" so restore the from stored file.

                if (item.Dimensions != null && (item.Dimensions.Fullscreen == null || item.Dimensions.Thumbnail == null))
                {
                    // Only items with the custom add-photo attribution and a non-empty Href are
                    // reloaded from storage. Other items keep their null dimensions and get a null
                    // image source.
                    if (item.Attribution == i18n.LocalizedResourceStrings.ADDPHOTO_CUSTOM_ATTRIBUTION && !string.IsNullOrEmpty(item.Href))
                    {
                        // Any read or decode exception is swallowed, and the item is left without
                        // a bitmap. On success, the same bitmap serves as both full-screen image
                        // and thumbnail.
                        try
                        {
                            Stream imageStream = Storage.ReadImage(item.Href);
                            if (imageStream != null)
                            {
                                BitmapImage bmpImage = new BitmapImage();
                                bmpImage.SetSource(imageStream);
                                imageStream.Close();
                                item.Dimensions.Fullscreen = bmpImage;
                                item.Dimensions.Thumbnail = bmpImage;
                            }
                        }
                        catch (Exception) { }
                    }
                }
            }
        }

        /// <summary>
        /// Run only when the page is left by Back, so a later fresh visit won't restore stale
        /// images.
        /// </summary>
        private void ClearTombstone()
        {
            Storage.ClearTombstoneKey(StorageFullScreenImageIndex);
            Storage.ClearTombstoneKey(StorageFullScreenImagePivotIndex);
            Storage.ClearTombstoneKey(StorageFullScreenImageData);
        }        
        #endregion

        #region EVENTS HANDLER

        private void OnImageOpened(object sender, RoutedEventArgs e)
        {
            Image img = sender as Image;
            // Images other than the three named pivot images give -1 and are ignored.
            int pivotIndex = GetImagePivotIndex(img);
            if (pivotIndex != -1)
                SetProgressIndicatorVisibility(pivotIndex, false);
        }

        private void OnImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            int pivotIndex = GetImagePivotIndex(sender as Image);
            // The placeholder appears only for the selected item. A failed next or previous image
            // keeps its progress bar until it is refilled.
            if (pivotIndex != -1 && pivotIndex == GalleryPivot.SelectedIndex)
            {
                SetProgressIndicatorVisibility(pivotIndex, false);
                SetFailedImageVisibility(pivotIndex, true);
            }
        }

        private void OnOrientationChanged(object sender, Microsoft.Phone.Controls.OrientationChangedEventArgs e)
        {
            // Landscape, LandscapeLeft and LandscapeRight count as landscape, and every other
            // orientation as portrait.
            bool isLandscape = e.Orientation == PageOrientation.Landscape ||
                                e.Orientation == PageOrientation.LandscapeLeft ||
                                e.Orientation == PageOrientation.LandscapeRight;
            for (int i = 0; i < GalleryPivot.Items.Count; i++)
            {
                GetCaptionGrid(i).Visibility = isLandscape ? Visibility.Collapsed : Visibility.Visible;
                GetCaptionGrid(i, true).Visibility = isLandscape ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion

        private int GetImagePivotIndex(Image img)
        {
            // Compares by reference against the three Image elements named in the page markup.
            if (img == Image0) return 0;
            else if (img == Image1) return 1;
            else if (img == Image2) return 2;
            else
                return -1;
        }
    }
}
