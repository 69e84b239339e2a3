/*
 * Holds the parts of a postal address as independent nullable strings and compares them loosely.
 * IsEmpty checks all ten parts, while Equals compares only seven of them and treats null, empty
 * and whitespace-only as the same value; County, Township and PostCode never affect equality.
 */
using System;

namespace Drive.Entities
{
    public class Address : IEquatable<Address>
    {
        /// <summary>
        /// e.g. Finland
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        /// e.g. Uusimaa
        /// </summary>
        public string County { get; set; }

        /// <summary>
        /// e.g. FIN
        /// </summary>
        public string CountryCode { get; set; }

        /// <summary>
        /// e.g. US-TX (Texas)
        /// </summary>
        public string StateCode { get; set; }

        public string District { get; set; }

        /// <summary>
        /// e.g. Helsinki
        /// </summary>
        public string City { get; set; }

        public string Township { get; set; }

        public string PostCode { get; set; }

        public string StreetName { get; set; }

        public string HouseNumber { get; set; }

        /// <summary>
        /// True only when every one of the ten parts is null or empty; a part holding only spaces
        /// makes the address non-empty, even though Equals treats such a part as blank.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(Country)
                && string.IsNullOrEmpty(County)
                && string.IsNullOrEmpty(CountryCode)
                && string.IsNullOrEmpty(StateCode)
                && string.IsNullOrEmpty(District)
                && string.IsNullOrEmpty(City)
                && string.IsNullOrEmpty(Township)
                && string.IsNullOrEmpty(PostCode)
                && string.IsNullOrEmpty(StreetName)
                && string.IsNullOrEmpty(HouseNumber);
        }

        public override string ToString()
        {
            // Lists only four of the parts, one per line.
            return string.Format(
                "Country = {0}\n City = {1}\n StreetName = {2}\n HouseNumber = {3}\n",
                Country, City, StreetName, HouseNumber);
        }

        /// <summary>
        /// Strings compare ordinally with ==, so case matters: "Helsinki" and "helsinki" are
        /// unequal.
        /// </summary>
        public bool Equals(Address other)
        {
            if (other == null)
                return false;

            if (object.ReferenceEquals(this, other))
                return true;

            // Each part matches when the strings are equal or both are blank; e.g. Country null
            // against "  " matches, but "FI" against "fi" does not. Township and PostCode are
            // skipped, so two addresses that differ only in post code are equal.
            return (Country == other.Country || string.IsNullOrWhiteSpace(Country) && string.IsNullOrWhiteSpace(other.Country))
                && (CountryCode == other.CountryCode || string.IsNullOrWhiteSpace(CountryCode) && string.IsNullOrWhiteSpace(other.CountryCode))
                && (StateCode == other.StateCode || string.IsNullOrWhiteSpace(StateCode) && string.IsNullOrWhiteSpace(other.StateCode))
                && (City == other.City || string.IsNullOrWhiteSpace(City) && string.IsNullOrWhiteSpace(other.City))
                && (District == other.District || string.IsNullOrWhiteSpace(District) && string.IsNullOrWhiteSpace(other.District))
                && (StreetName == other.StreetName || string.IsNullOrWhiteSpace(StreetName) && string.IsNullOrWhiteSpace(other.StreetName))
                && (HouseNumber == other.HouseNumber || string.IsNullOrWhiteSpace(HouseNumber) && string.IsNullOrWhiteSpace(other.HouseNumber));
        }
    }
}
