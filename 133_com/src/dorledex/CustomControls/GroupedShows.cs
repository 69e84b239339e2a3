/*
 * Groups items under a string Key for grouped list display. Its read-only helpers turn an empty
 * group into gray, faded styling.
 */
using System.Collections.ObjectModel;
using Microsoft.Phone.Marketplace;

namespace dorledex.CustomControls
{
    public class GroupedShows<T> : ObservableCollection<T>
    {
        private string groupBackground = "#FFE8168B";

        public GroupedShows(Show show)
        {
            // Key is the first character of the title, so case matters. An empty title makes
            // Substring throw, and a null title throws too.
            this.Key = show.Title.Substring(0, 1);
        }

        public GroupedShows(string newGroupKey)
        {
            this.Key = newGroupKey;
        }

        public string Key { get; set; }

        /// <summary>
        /// This is derived from Count on each read. The empty private setter means nothing can
        /// store a value here.
        /// </summary>
        public bool HasItems
        {
            get
            {
                if (this.Count == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            private set { }
        }
        public string GroupBackground
        {
            get
            {
                if (this.Count > 0)
                {
                    return this.groupBackground;
                }
                else
                {
                    return "#FF808080";
                }                
            }
            // The stored color shows only while the group has items. An empty group reads as gray
            // whatever was set.
            set
            {
                this.groupBackground = value;
            }
        }
        public double GroupOpacity
        {
            get
            {
                return (this.Count > 0) ? 1 : 0.3;
            }
        }
    }

}
