/*
 * Pairs display text with an optional target and builds hyperlinks from them. BuildParagraph turns
 * a string with placeholders into a Paragraph, calling Initialize on each linked item it uses. A
 * click logs the item's LinkName, then opens a browser for absolute targets or navigates the app
 * frame for relative ones.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Microsoft.Phone.Tasks;

namespace Regulatory
{
    public class RichTextItem
    {
        private string _linkName;
        public string LinkName {
            get { return _linkName; }
            set { _linkName = value; } 
        }

        private Hyperlink _link;
        public Hyperlink Link
        {
            get { return _link; }
            private set { _link = value; }
        }

        private string _text;
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }
        private string _uriString;

        public string UriString
        {
            get { return _uriString; }
            set { _uriString = value; }
        }

        private Uri _uri;
        public Uri Uri
        {
            get { return _uri; }
            private set { _uri = value; }
        }

        /// <summary>
        /// Starts with empty text and target and no link, so an uninitialized item renders as plain
        /// empty text in BuildParagraph.
        /// </summary>
        public RichTextItem()
        {
            this.Link = null;
            this.Text = string.Empty;
            this.UriString = string.Empty;
            this.Uri = null;
        }

        /// <summary>
        /// Creates a new Hyperlink on each call, so every call yields a distinct inline with its
        /// own click handler.
        /// </summary>
        public void Initialize()
        {
            Link = new Hyperlink();
            Link.Inlines.Add(Text);

            if (string.IsNullOrWhiteSpace(UriString))
            {
                Uri = null;
            }
            else
            {
                try
                {
                    // Strings starting with "http" are absolute, anything else relative, such as
                    // "/nip.xaml". A malformed string leaves Uri null, so the link still shows but
                    // a click only logs.
                    Uri = new Uri(UriString, UriString.StartsWith("http") ? UriKind.Absolute : UriKind.Relative);
                }
                catch (UriFormatException)
                {
                    Uri = null;
                }
            }

            Link.Click += Link_Click;
            Link.MouseOverForeground = Application.Current.Resources["PhoneAccentBrush"] as SolidColorBrush;
        }

        /// <summary>
        /// Logging happens before the null check, so a click is recorded even when there is no
        /// target.
        /// </summary>
        void Link_Click(object sender, RoutedEventArgs e)
        {
            App.AnalyticsUserLog(LinkName + "_Click");

            if (Uri == null)
                return;

            if (Uri.IsAbsoluteUri)
            {
                new WebBrowserTask { Uri = Uri }.Show();
            }
            else
            {
                App.RootFrame.Navigate(Uri);
            }
        }

        /// <summary>
        /// Example: "See {0} now" with {0} linked yields the inlines "See ", the hyperlink, " now",
        /// then a line break. The pattern must not match empty text, otherwise current would never
        /// advance.
        /// </summary>
        public static Paragraph BuildParagraph(string text, string pattern, Dictionary<string, RichTextItem> Items)
        {
            Regex rg = new Regex(pattern);
            Paragraph paragraph = new Paragraph();
            int current = 0;

            while (rg.IsMatch(text, current))
            {
                Match match = rg.Match(text, current);
                paragraph.Inlines.Add(text.Substring(current, match.Index - current));

                // Tokens with no entry in Items are kept as their literal text.
                if (Items.ContainsKey(match.Value))
                {
                    if (string.IsNullOrWhiteSpace(Items[match.Value].UriString))
                    {
                        paragraph.Inlines.Add(Items[match.Value].Text);
                    }
                    else
                    {
                        // A fresh Hyperlink per occurrence means a placeholder repeated in the
                        // text gets separate link objects.
                        Items[match.Value].Initialize();
                        paragraph.Inlines.Add(Items[match.Value].Link);
                    }
                }
                else
                {
                    paragraph.Inlines.Add(match.Value);
                }

                current = match.Index + match.Length;
            }

            // Adds the text after the last match, or the whole string if there were no matches,
            // then ends the paragraph with a line break.
            paragraph.Inlines.Add(text.Substring(current));
            paragraph.Inlines.Add(new LineBreak());

            return paragraph;
        }
    }
}
