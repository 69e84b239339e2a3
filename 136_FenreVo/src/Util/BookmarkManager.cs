/*
 * Keeps the user's bookmark list and the JPEG thumbnails stored for each bookmark in step.
 * AddBookmark puts a copy of the item at the front of SettingManager.Instance.Bookmarks, renders
 * the left and right pages of the folio from their per-page PDFs into BookmarksFolder, and then
 * saves the list. DeleteBookmark removes the item, saves, and deletes both thumbnails. Both paths
 * build the thumbnail file name from the same key, so the naming in GenerateBookmarkThumbs and
 * DeleteImages must stay identical.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;

using FenreVo.PdfRasterization;
using FenreVo.ViewModels;
using FenreVo.Model.Library;
using System.Windows.Media.Imaging;

namespace FenreVo.Util
{
    public class BookmarkManager
    {
        //Singleton 
        private static BookmarkManager _instance;

        /// <summary>
        /// Created on first read, with Init run once on that new instance; the setter ignores null,
        /// so reads never return null.
        /// </summary>
        public static BookmarkManager Instance
        {
            get 
            {
                if (_instance == null)
                {
                    _instance = new BookmarkManager();
                    _instance.Init();
                }
                return _instance; 
            }
            set
            {
                if (value != null) _instance = value;
            }
        }

        private BookmarkManager()
        {
        }

        private void Init()
        {
        }

        /// <summary>
        /// 添加书签
        /// </summary>
        public async void AddBookmark(ReadingListItemViewModel bookmarkItem, FolioPair fp, string pdfPassword)
        {
            // Nothing is inserted, rendered or saved when the item is already bookmarked, so
            // repeated calls do not add duplicates.
            if (!bookmarkItem.IsAlreadyBookmarked())
            {
                // A copy is stored, so later changes to the caller's view model do not alter the
                // saved bookmark. Because the method is async void, callers cannot await the
                // thumbnail work or the save.
                SettingManager.Instance.Bookmarks.Insert(0, bookmarkItem.Copy());

                await GenerateBookmarkThumbs(bookmarkItem, fp, pdfPassword);

                // Saving runs only after both thumbnails have been attempted, even when some of
                // them failed.
                SettingManager.Instance.SaveBookmarks();
                
            }      
        }

        private async System.Threading.Tasks.Task GenerateBookmarkThumbs(ReadingListItemViewModel bookmarkItem, FolioPair fp, string pdfPassword)
        {
            // Thumbnails are 30% of the page size; for example, a 600x800 page gives a 180x240
            // image after truncation to int.
            double scale = 0.3;

            string target;
            // Issue pages are read from the user directory as Publication\Issue, and excerpt pages
            // from the excerpts folder as Publication\Issue\Excerpt.
            if (bookmarkItem.IsIssue)
                target = SettingManager.Instance.CurrentUserDirectory.Path + @"\" + bookmarkItem.PublicationId + @"\" + bookmarkItem.IssueId;
            else
                target = SettingManager.Instance.ExcerptsFolder.Path + @"\" + bookmarkItem.PublicationId + @"\" + bookmarkItem.IssueId + @"\" + bookmarkItem.ExcerptId;

            if (fp.LeftPage != null)
            {
                Page lp = fp.LeftPage;

                // Key is PublicationId + IssueId + ExcerptId + PageNumber, and "L" marks the left
                // page; DeleteImages rebuilds the same name.
                string lthumbName = bookmarkItem.PublicationId + bookmarkItem.IssueId + bookmarkItem.ExcerptId + string.Format("{0}", bookmarkItem.PageNumber) + "L.jpg";
                string lPdfName = string.Format("page{0}.pdf", lp.Number);

                using (PdfDocument lpdf = await PdfDocument.CreatePdfDocument(target + @"\" + lPdfName, pdfPassword))
                {
                    // A null document skips this page, so no left thumbnail is written.
                    if (lpdf != null)
                    {
                        // The measured PDF size is written back onto the caller's Page object as a
                        // side effect.
                        lp.Width = lpdf.PageWidth;
                        lp.Height = lpdf.PageHeight;
                        int scaleWidth = (int)(lp.Width * scale);
                        int scaleHeight = (int)(lp.Height * scale);
                        WriteableBitmap lthumb = await lpdf.render(scaleWidth, scaleHeight);

                        // Failures while creating or writing the file are swallowed, and the
                        // bookmark is still saved without this image.
                        try
                        {
                            StorageFile thumbnail = await SettingManager.Instance.BookmarksFolder.CreateFileAsync(lthumbName, CreationCollisionOption.ReplaceExisting);
                            using (Stream sw = await thumbnail.OpenStreamForWriteAsync())
                            {
                                // Saves the image at its full rendered size with quality 100.
                                lthumb.SaveJpeg(sw, lthumb.PixelWidth, lthumb.PixelHeight, 0, 100);
                                sw.Close();
                            }
                        }
                        catch (Exception)
                        {
                            
                        }
                    }
                }
            }

            // The right page goes through the same steps with an "R" suffix; a single-page folio
            // produces only one file.
            if (fp.RightPage != null)
            {
                Page rp = fp.RightPage;

                string rthumbName = bookmarkItem.PublicationId + bookmarkItem.IssueId + bookmarkItem.ExcerptId + string.Format("{0}", bookmarkItem.PageNumber) + "R.jpg";
                string rPdfName = string.Format("page{0}.pdf", rp.Number);

                using (PdfDocument rpdf = await PdfDocument.CreatePdfDocument(target + @"\" + rPdfName, pdfPassword))
                {
                    if (rpdf != null)
                    {
                        rp.Width = rpdf.PageWidth;
                        rp.Height = rpdf.PageHeight;
                        int scaleWidth = (int)(rp.Width * scale);
                        int scaleHeight = (int)(rp.Height * scale);
                        WriteableBitmap rthumb = await rpdf.render(scaleWidth, scaleHeight);

                        try
                        {
                            StorageFile thumbnail = await SettingManager.Instance.BookmarksFolder.CreateFileAsync(rthumbName, CreationCollisionOption.ReplaceExisting);
                            using (Stream sw = await thumbnail.OpenStreamForWriteAsync())
                            {
                                rthumb.SaveJpeg(sw, rthumb.PixelWidth, rthumb.PixelHeight, 0, 100);
                                sw.Close();
                            }
                        }
                        catch (Exception)
                        {
                            
                        }
                    }
                }
            }
        }

        public async void DeleteBookmark(ReadingListItemViewModel bookmark)
        {
            // The bookmark is found and removed through the list's own equality; if it is not
            // found, nothing happens.
            if (SettingManager.Instance.Bookmarks.Contains(bookmark))
            {
                SettingManager.Instance.Bookmarks.Remove(bookmark);
                SettingManager.Instance.SaveBookmarks();

                // Runs after the save, so the list stays consistent even if deleting the images
                // fails.
                await DeleteImages(bookmark);
            }
        }

        public static async Task DeleteImages(ReadingListItemViewModel bookmark)
        {
            string bkey = bookmark.PublicationId + bookmark.IssueId + bookmark.ExcerptId + string.Format("{0}", bookmark.PageNumber);
            string lthumbName = bkey + "L.jpg";
            string rthumbName = bkey + "R.jpg";

            //Delete file
            try
            {
                // A missing file throws and is ignored, so each image is deleted independently of
                // the other.
                StorageFile lthumb = await SettingManager.Instance.BookmarksFolder.GetFileAsync(lthumbName);
                await lthumb.DeleteAsync();
            }
            catch { }

            try
            {
                StorageFile rthumb = await SettingManager.Instance.BookmarksFolder.GetFileAsync(rthumbName);
                await rthumb.DeleteAsync();
            }
            catch { }

        }
    }
}
