using System;
using System.Device.Location;
using System.Globalization;

namespace Drive.Entities
{
    /// <summary>
    /// A place the user can drive to: its position, address and titles, and, for a favourite, its
    /// local and remote ids. Two destinations are equal when they are at the same position with the
    /// same address.
    /// </summary>
    public class Destination : IEquatable<Destination>
    {
        public Destination()
        {
            CategoryId = -1;
        }

        public string Title { get; set; }
        public string CustomTitle { get; set; }
        public string Type { get; set; }
        public int CategoryId { get; set; }
        public string PlaceId { get; set; }
        public int FavoriteId { get; set; }
        public string RemoteId { get; set; }
        public Address Address { get; set; }
        public GeoCoordinate Position { get; set; }

        /// <summary>The name to show: the user's title, the place's name, else the street and house, city or country, else the coordinates.</summary>
        public string AddressTitle
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(CustomTitle)) return CustomTitle;
                if (!string.IsNullOrWhiteSpace(Title)) return Title;
                if (Address != null)
                {
                    if (!string.IsNullOrWhiteSpace(Address.StreetName))
                        return string.IsNullOrWhiteSpace(Address.HouseNumber) ? Address.StreetName : Address.StreetName + " " + Address.HouseNumber;
                    if (!string.IsNullOrWhiteSpace(Address.City)) return Address.City;
                    if (!string.IsNullOrWhiteSpace(Address.Country)) return Address.Country;
                }
                return Position == null ? "" : string.Format(CultureInfo.InvariantCulture, "{0:0.#####}, {1:0.#####}", Position.Latitude, Position.Longitude);
            }
        }

        /// <summary>The line under the title: the city and country of the address, when the title is not already them.</summary>
        public string AddressSubTitle
        {
            get
            {
                if (Address == null) return "";
                string title = AddressTitle;
                string city = Address.City == title ? null : Address.City;
                string country = Address.Country == title ? null : Address.Country;
                return string.Join(", ", new[] { city, country }).Trim(',', ' ');
            }
        }

        /// <summary>A hash of the title and position that stays the same from run to run (the launch URI carries it).</summary>
        public int GetCustomHashCode()
        {
            string text = AddressTitle + "|" + (Position == null ? "" : Position.Latitude.ToString("0.#####", CultureInfo.InvariantCulture) + "," + Position.Longitude.ToString("0.#####", CultureInfo.InvariantCulture));
            int hash = 17;
            foreach (char c in text)
                hash = unchecked(hash * 31 + c);
            return hash;
        }

        public bool Equals(Destination other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            bool samePosition = Position == null ? other.Position == null
                : other.Position != null && Math.Abs(Position.Latitude - other.Position.Latitude) < 1e-5 && Math.Abs(Position.Longitude - other.Position.Longitude) < 1e-5;
            bool sameAddress = Address == null || other.Address == null ? Address == other.Address || (Address ?? other.Address).IsEmpty() : Address.Equals(other.Address);
            return samePosition && sameAddress;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Destination);
        }

        public override int GetHashCode()
        {
            return Position == null ? 0 : Math.Round(Position.Latitude, 4).GetHashCode() ^ Math.Round(Position.Longitude, 4).GetHashCode();
        }

        public override string ToString()
        {
            return AddressTitle;
        }
    }
}
