using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using EvvaTo.Windows.Controls.LinkLabelElements;

namespace EvvaTo.Windows.Controls
{
    /// <summary>
    /// Text whose links can be tapped: [link="uri" action="value"]text[/link] (the link pattern)
    /// and plain http addresses (the uri pattern). Each link is a button; tapping it raises
    /// LinkClick with the link's address and action.
    /// </summary>
    public class LinkLabel : ContentControl
    {
        private static readonly Regex LinkPattern = new Regex("\\[link(?:=\"(?<uri>[^\"]*)\")?(?:\\s+action=\"(?<action>[^\"]*)\")?\\](?<text>.*?)\\[/link\\]");
        private static readonly Regex UriPattern = new Regex("https?://[^\\s\\[\\]]+");

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(LinkLabel), new PropertyMetadata(null, OnTextChanged));

        public event EventHandler<LinkClickEventArgs> LinkClick;

        public LinkLabel()
        {
            LinkMatchMethod = LinkMatchMethod.ByUriAndLinkPattern;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public LinkMatchMethod LinkMatchMethod { get; set; }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LinkLabel)d).Build((string)e.NewValue ?? string.Empty);
        }

        /// <summary>The text becomes runs of plain text and link buttons, in order.</summary>
        private void Build(string text)
        {
            LinkCollection links = new LinkCollection();
            StackPanel panel = new StackPanel();
            int at = 0;
            for (Match m = NextLink(text, 0); m != null; m = NextLink(text, at))
            {
                AddText(panel, text.Substring(at, m.Index - at));
                Link link = m.Groups["text"].Success
                    ? new Link(m.Groups["text"].Value, m.Groups["uri"].Length > 0 ? new Uri(m.Groups["uri"].Value, UriKind.RelativeOrAbsolute) : null, m.Groups["action"].Success ? m.Groups["action"].Value : null)
                    : new Link(m.Value, new Uri(m.Value));
                links.Add(link);
                HyperlinkButton button = new HyperlinkButton { Content = link.Text };
                button.Click += (s, e) =>
                {
                    EventHandler<LinkClickEventArgs> handler = LinkClick;
                    if (handler != null)
                        handler(this, new LinkClickEventArgs { NavigateUri = link.NavigateUri, Action = link.Action, OriginalSource = button });
                };
                panel.Children.Add(button);
                at = m.Index + m.Length;
            }
            AddText(panel, text.Substring(at));
            Content = panel;
        }

        private Match NextLink(string text, int from)
        {
            Match byLink = LinkMatchMethod != LinkMatchMethod.ByUriPattern ? LinkPattern.Match(text, from) : Match.Empty;
            Match byUri = LinkMatchMethod != LinkMatchMethod.ByLinkPattern ? UriPattern.Match(text, from) : Match.Empty;
            if (byUri.Success && byLink.Success && byUri.Index >= byLink.Index && byUri.Index < byLink.Index + byLink.Length)
                byUri = Match.Empty;
            Match first = !byLink.Success ? byUri : !byUri.Success || byLink.Index <= byUri.Index ? byLink : byUri;
            return first.Success ? first : null;
        }

        private static void AddText(StackPanel panel, string text)
        {
            if (text.Length > 0)
                panel.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap });
        }
    }
}
