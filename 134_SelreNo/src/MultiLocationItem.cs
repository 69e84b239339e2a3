/*
 * An input-assist entry carrying a geocoded address with coordinates and a confidence flag, whose
 * equality looks only at name, city and state.
 */
using System;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace SelreNo
{
    public class MultiLocationItem : InputAssistItem
    {
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public bool bConfidenceHigh { get; set; }
        /// <summary>
        /// Two items match when Name, City and State are equal ignoring case; coordinates, street,
        /// zip and confidence do not count, so entries at different points with the same text are
        /// treated as the same entry.
        /// </summary>
        public override bool Equals(object otherItem)
        {
            MultiLocationItem item = (otherItem as MultiLocationItem);

            // standard equality implementation with type change and base equality checks
            if (Object.ReferenceEquals(item,null))
                return false;
            if (Object.ReferenceEquals(this,item))
                return true;

            // proper comparisons
            return (
                    this.Name.Equals(item.Name, StringComparison.OrdinalIgnoreCase) &&
                    this.City.Equals(item.City, StringComparison.OrdinalIgnoreCase) &&
                    this.State.Equals(item.State, StringComparison.OrdinalIgnoreCase)
                );
        }
        public override int GetHashCode()
        {
            return Name.GetHashCode() ^ City.GetHashCode() ^ State.GetHashCode();
        }
    }
}
