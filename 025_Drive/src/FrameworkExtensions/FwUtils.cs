/*
 * Gathers static helpers for the phone UI: orientation and right-to-left checks, visual tree
 * searches, brush comparison and hex formatting, and loading images, bytes and files from packaged
 * resources. Tombstone state goes through dictionary extensions that consume entries on load and
 * skip default values on save. Text helpers turn <br> and <b> markup into newlines and runs, and
 * shrink a TextBlock's font to fit a box. The rest opens links, sets the light-theme background
 * and queues work on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Device.Location;
using System.IO;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using System.Windows.Resources;
using System.Xml.Serialization;
using System.Runtime.Serialization.Json;
using System.Linq.Expressions;
using System.Collections;
using Drive.Model;
using Drive.Model.Interfaces;

namespace Drive.FrameworkExtensions
{
    public static class FwUtils
    {
        public static bool IsLandscape()
        {
            // The root visual must already be the PhoneApplicationFrame whose orientation is read.
            var rootFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            return IsLandscape(rootFrame.Orientation);
        }

        public static bool IsLandscape(this PageOrientation orientation)
        {
            switch (orientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Searches depth first: each child is tested, then its subtree is searched before the next
        /// sibling, and the first match wins. obj itself is never tested, and a null obj or no
        /// match returns null.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            if (obj == null)
                return null;

            for (var  i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var  child = VisualTreeHelper.GetChild(obj, i);
                if (child is T)
                    return child as T;

                var childOfChild = FindVisualChild<T>(child);
                if (childOfChild != null)
                    return childOfChild;
            }

            return null;
        }

        /// <summary>
        /// Collects every descendant of type T in the same depth-first order, leaving out obj
        /// itself; an element with no children gives an empty list.
        /// </summary>
        public static IList<T> GetChildrenRecursive<T>(DependencyObject obj) where T : DependencyObject
        {
            var  list = new List<T>();
            int  count = VisualTreeHelper.GetChildrenCount(obj);

            for (var  i = 0; i < count; ++i)
            {
                var  child = VisualTreeHelper.GetChild(obj, i);

                if (child is T)
                {
                    list.Add((T)child);
                }

                //recursion
                list.AddRange(GetChildrenRecursive<T>(child));
            }
            return list;
        }

        public static bool AreEquals(SolidColorBrush brush1, SolidColorBrush brush2)
        {
            // The same reference, including two nulls, counts as equal, and one null does not.
            // Otherwise only Color is compared, so separate brushes of one color are equal and
            // Opacity is ignored.
            return brush1 == brush2 || (brush1 == null || brush2 == null ? false : brush1.Color == brush2.Color);
        }

        public static string GetRGBString(SolidColorBrush brush)
        {
            return GetRGBString(brush.Color);
        }

        public static string GetRGBString(Color color)
        {
            // Alpha is dropped: R=255, G=128, B=0 gives "#FF8000".
            return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }

        public static BitmapImage GetBitmapImage(this string imagePath)
        {
            // Paths are relative to /Assets/Images/, so "icon.png" becomes
            // "/Assets/Images/icon.png". CreateOptions None makes the image load at once instead
            // of being delayed.
            return new BitmapImage(new Uri("/Assets/Images/" + imagePath, UriKind.Relative))
            {
                CreateOptions = BitmapCreateOptions.None
            };
        }

        public static byte[] ReadImageData(string iconPath)
        {
            StreamResourceInfo sri = Application.GetResourceStream(new Uri(iconPath, UriKind.Relative));
            Stream sr = sri.Stream;
            byte[] rawimg;

            using (BinaryReader br = new BinaryReader(sr))
                rawimg = br.ReadBytes((int)sr.Length);

            return rawimg;
        }

        public static T LoadValueFrom<T>(this IDictionary<string, object> state, string key)
        {
            return LoadValueFrom<T>(state, key, default(T));
        }

        public static T LoadValueFrom<T>(this IDictionary<string, object> state, string key, T defaultValue)
        {
            // Reading consumes the entry: the key is removed, so a second load of it returns the
            // default. The stored object must cast to T; a boxed int cannot be read as double.
            T value = defaultValue;
            if (state.ContainsKey(key))
            {
                value = (T)state[key];
                state.Remove(key);
            }

            return value;
        }

        public static void SaveValueTo<T>(this IDictionary<string, object> state, string key, T value)
        {
            // Null and default values are not written and leave any earlier entry in place. Saving
            // 0 for an int stores nothing, so a later LoadValueFrom with default 5 returns 5.
            if (value == null
                || value.Equals(default(T)))
            {
                return;
            }

            state[key] = value;
        }

        public static string ReplaceBreakTags(this string translation)
        {
            var caption = translation;

            // Only these three lowercase spellings become newlines; "<BR>" stays as it is.
            caption = caption.Replace("<br>", "\n");
            caption = caption.Replace("<br/>", "\n");
            caption = caption.Replace("<br />", "\n");

            return caption;
        }

        /// <summary>
        /// Splits text on &lt;b&gt;...&lt;/b&gt; into runs, giving bold runs the Segoe WP Bold font
        /// family rather than a weight. For example, "a&lt;b&gt;bc&lt;/b&gt;d" gives "a", bold "bc"
        /// and "d", while "x&lt;b&gt;y" gives "x" and then a plain "y".
        /// </summary>
        public static Run[] SplitI18nToRuns(string translation)
        {
            var content = translation;

            var runs = new List<Run>();

            var boldFontFamily = new FontFamily("Segoe WP Bold");

            int mainIndex;
            while((mainIndex = content.IndexOf("<b>")) != -1 )
            {
                if (mainIndex != 0)
                {
                    string nonBoldText = content.Substring(0, mainIndex);
                    runs.Add(new Run()
                    {
                        Text = nonBoldText
                    });
                }

                mainIndex = mainIndex + 3;
                var boldStartIndex = content.IndexOf("</b>", mainIndex);
                if (boldStartIndex == -1)
                {
                    // No closing tag: the remaining text becomes a plain run.
                    content = content.Substring(mainIndex);
                    break;
                }
                string boldText = content.Substring(mainIndex, boldStartIndex - mainIndex);

                runs.Add(new Run()
                {
                    Text = boldText,
                    FontFamily = boldFontFamily
                });

                // Drops the bold text and the four-character "</b>", so the loop searches the
                // remainder for the next tag.
                content = content.Substring(boldStartIndex + 4);
            }

            if (!string.IsNullOrEmpty(content))
            {
                runs.Add(new Run()
                {
                    Text = content
                });
            }

            return runs.ToArray();
        }
        
            /// <summary>
            /// Copies a packaged resource into isolated storage under targetFolderPath, keeping
            /// only its file name. Returns true whenever the resource was found, whether an
            /// existing target was kept or rewritten. Returns false when the resource is missing or
            /// an IOException occurs.
            /// </summary>
            public static bool CopyFileToIsolatedStorage(
            string originalFilePath
            , string targetFolderPath
            , bool forceRewrite = false
            )
        {
            var result = false;
            try
            {
                StreamResourceInfo sr = Application.GetResourceStream(
                    new Uri(originalFilePath, UriKind.RelativeOrAbsolute));
                if ((sr != null) && (sr.Stream != null))
                {
                    // Only a backslash splits the path: "Data\a.xml" gives "a.xml". A path without
                    // one is kept whole, since LastIndexOf returns -1 and Remove(0, 0) removes
                    // nothing.
                    int lastIndex = originalFilePath.LastIndexOf("\\");
                    string fileName = originalFilePath.Remove(0, lastIndex + 1);

                    string filePath = (string.IsNullOrEmpty(targetFolderPath) ?
                        "" : targetFolderPath + @"\") + fileName;

                    using (IsolatedStorageFile isolatedStore =
                        IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        // An existing file is kept unless forceRewrite is set, and FileMode.Create
                        // then truncates it before the copy.
                        if (!isolatedStore.FileExists(filePath) || forceRewrite)
                        {
                            BinaryReader br = new BinaryReader(sr.Stream);

                            using (IsolatedStorageFileStream fileToWrite =
                                isolatedStore.OpenFile(filePath, FileMode.Create, FileAccess.Write))
                            {
                                try
                                {
                                    br.BaseStream.CopyTo(fileToWrite);
                                }
                                catch (EndOfStreamException)
                                {
                                }
                                finally
                                {
                                    br.Close();
                                }
                            }
                        }
                    }

                    sr.Stream.Close();
                    result = true;
                }
            }
            catch (IOException)
            {
                // An I/O failure is recorded as ErrorDiskFull, but only while the application is
                // not yet initialized.
                var appModel = ApplicationModel.Instance;
                if (appModel.AppInitializationState != AppInitializationState.Initialized)
                {
                    appModel.AppInitializationState = AppInitializationState.ErrorDiskFull;
                }
            }

            return result;
        }

        /// <summary>
        /// Shrinks the text until it fits maxTextSize or the font reaches minFontSize. The width is
        /// fixed to the limit and the height left unbounded, so DesiredSize.Height gives the
        /// wrapped height.
        /// </summary>
        public static void AdjustTextBlockFontSize(TextBlock textBlock, Size maxTextSize, double minFontSize = 16)
        {
            const double step = 0.25;
            double height = 0.0;
            double currentFontSize = textBlock.FontSize;

            Size minSize = new Size(maxTextSize.Width, double.PositiveInfinity);
            textBlock.MaxWidth = maxTextSize.Width;
            textBlock.Measure(minSize);
            height = textBlock.DesiredSize.Height;
            
            if (height <= maxTextSize.Height
                && currentFontSize >= minFontSize)
            {
                // Measurement complete
                return;
            }

            // Text likely wraps, use LineHeight
            textBlock.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
            // Pins each line to the current font size, so every wrapped line adds a fixed height.
            textBlock.LineHeight = currentFontSize;

            textBlock.Measure(new Size(maxTextSize.Width, double.PositiveInfinity));
            height = textBlock.DesiredSize.Height;

            // Each pass lowers every inline's font by 0.25 and measures again, so going from 20
            // down to a minimum of 16 takes at most 16 passes.
            while (height > maxTextSize.Height && currentFontSize > minFontSize)
            {
                foreach (var inline in textBlock.Inlines)
                {
                    inline.FontSize = inline.FontSize - step;
                }

                currentFontSize -= step;
                textBlock.Measure(minSize);
                height = textBlock.DesiredSize.Height;
            }

            // Measurement complete
        }

        public static void OpenExternalLink(Uri uri)
        {
            try
            {
                var webBrowserTask = new Microsoft.Phone.Tasks.WebBrowserTask
                {
                    Uri = uri,
                };

                webBrowserTask.Show();
            }
            catch (TypeInitializationException tie)
            {
                if (tie.InnerException is IOException)
                {
                    // Intentionally swallowed.
                    // As a workardound for known WP issue. 
                    // In some cicumstances, WebBrowsTask still launch the URL.
                }
                else
                {
                    // Any other type initialization failure goes on to the caller.
                    throw tie;
                }
            }
        }

        public static void AddDarkTheme()
        {
            // Only the light theme is changed, where the root control gets the application
            // background brush.
            var isLightTheme = IsLightTheme();
            if (isLightTheme)
            {
                var control = Application.Current.RootVisual as Control;
                if (control == null)
                {
                    // The root visual is not a Control yet, so the whole check is queued again and
                    // retried until it is.
                    Deferred.Execute(AddDarkTheme, 0);
                    return;
                }

                var appUiBackgroundBrush = AppResources.Get<SolidColorBrush>("UI_Application_Background_Brush");
                control.Background = appUiBackgroundBrush;
            }
        }

        [Obsolete("NOA Handles background internal automagically")]
        public static void RemoveDarkTheme()
        {
            // Reverses AddDarkTheme in the light theme by clearing the root control's background.
            var isLightTheme = IsLightTheme();
            if (isLightTheme)
            {
                var control = Application.Current.RootVisual as Control;
                control.Background = null;
            }
        }

        public static bool IsRightToLeft()
        {
            var frame = Application.Current.RootVisual as FrameworkElement;
            return frame.FlowDirection == FlowDirection.RightToLeft;
        }

        public static void RunInUiThread(Action action)
        {
            // Queues the action on the UI dispatcher and returns at once, even when called from
            // the UI thread.
            Deployment.Current.Dispatcher.BeginInvoke(action);
        }

        private static bool IsLightTheme()
        {
            // PhoneLightThemeVisibility is the platform resource that is Visible under the light
            // theme.
            var darkVisibility = AppResources.Get<Visibility>("PhoneLightThemeVisibility");
            return darkVisibility == Visibility.Visible;
        }
    }
}
