/*
 * Holds the data for links in a link label. Each Link stores a key, a target Uri, an optional
 * action string and a target name. Its Text falls back to the Key when no text is set.
 * LinkCollection keeps Links in order, and LinkMatchMethod names three matching modes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace EvvaTo.Windows.Controls.LinkLabelElements
{
    class LinkCollection:Collection<Link>{

        public LinkCollection():base() {
            
        }
    }

    class Link
    {
        string text;

        public Link(string key, Uri navigateUri)
        {
            Key = key;
            NavigateUri = navigateUri;
        }

        /// <summary>
        /// Chains to the two-argument constructor first, which sets Key and NavigateUri, then adds
        /// Action.
        /// </summary>
        public Link(string key, Uri navigateUri, string action)
            :this(key,navigateUri)
        {

            Action = action;
        }

        public string Key { get; set; }
        /// <summary>
        /// Lets NavigateUri be assigned from a string, such as a XAML attribute.
        /// </summary>
        [TypeConverter(typeof(System.UriTypeConverter))]
        public Uri NavigateUri { get; set; }
        public string Action { get; set; }

        /// <summary>
        /// Stays "_self" unless assigned.
        /// </summary>
        string targetName = "_self";
        public string TargetName {
            get { return targetName; }
            set { targetName = value; }
        }
        public string Text
        {
            get
            {
                // A null or empty value shows Key instead, so setting Text to "" brings Key back.
                if (string.IsNullOrEmpty(text))
                    return Key;
                return text;
            }
            set
            {
                text = value;
            }
        }

    }

    public enum LinkMatchMethod
    {
        /// <summary>
        /// Matching only by Text patterns
        /// </summary>
        ByLinkPattern,
        /// <summary>
        /// Matching only by Uri patterns
        /// </summary>
        ByUriPattern,
        /// <summary>
        /// Matching by both Text and Uri patterns
        /// </summary>
        ByUriAndLinkPattern
    }
}
