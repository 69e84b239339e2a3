using System;
using System.Collections.Generic;
using System.Device.Location;
using Nokia.Maps.Services.Entities.Place;
using Nokia.Maps.UIComponents.InfoBubble.Data;

namespace Nokia.Maps.Services.Entities
{
    /// <summary>A user's collection of favourite places; collections are the same when their ids are.</summary>
    public class Collection
    {
        public Collection()
        {
        }

        public Collection(string name, string iconPath, DateTime lastUpdated)
        {
            Name = name;
            IconPath = iconPath;
            LastUpdated = lastUpdated;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string IconPath { get; set; }
        public DateTime LastUpdated { get; set; }
        public int NumberOfPlaces { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as Collection;
            return other != null && other.Id == Id && other.Name == Name;
        }

        public override int GetHashCode()
        {
            return Id;
        }
    }
}

namespace Nokia.Maps.Services.Entities.Place
{
    public enum PlaceType
    {
        Place,
        Address,
        AutoSuggest
    }

    /// <summary>The address of a place.</summary>
    public class Address
    {
        public string Street { get; set; }
        public string House { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }

        /// <summary>The address as lines of text for a view (the format's name picks the layout; one layout here).</summary>
        public static string[] GetFormattedAddress(Address address, string format)
        {
            string street = string.Join(" ", new[] { address.Street, address.House }).Trim();
            string city = string.Join(" ", new[] { address.PostalCode, address.City }).Trim();
            return new[] { string.Join("\n", new[] { street, city, address.Country }).Trim('\n') };
        }
    }

    /// <summary>A place found by a search, a reverse geocoding or the user's favourites.</summary>
    public class SearchResult
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string IconPath { get; set; }
        public GeoCoordinate Location { get; set; }
        public Address Address { get; set; }
        public PlaceType Type { get; set; }
        public int FavoriteId { get; set; }
        public string FavoriteTitle { get; set; }
        public DateTime FavoriteSaveDate { get; set; }
        public List<Collection> Collections { get; set; }

        /// <summary>The title was given by the app that opened the map, not found by the geocoding.</summary>
        public bool HasOverridenTitle { get; set; }

        /// <summary>The query that found the place, and its rank among the results (-1: none).</summary>
        public string RequestQuery { get; set; }
        public int Rank { get; set; } = -1;

        /// <summary>A saved favourite has its id in the sync service's store.</summary>
        public bool IsFavorite
        {
            get { return FavoriteId > 0; }
        }

        public PlaceInfoBubbleData GetPlaceInfoBubbleData()
        {
            return new PlaceInfoBubbleData(this);
        }

        /// <summary>Two results are the same place when their ids are, else their locations.</summary>
        public override bool Equals(object obj)
        {
            var other = obj as SearchResult;
            if (other == null)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(Id) || !string.IsNullOrEmpty(other.Id))
            {
                return Id == other.Id;
            }
            return Location != null && Location.Equals(other.Location);
        }

        public override int GetHashCode()
        {
            return Id != null ? Id.GetHashCode() : (Location != null ? Location.GetHashCode() : 0);
        }
    }

    public class Place : SearchResult
    {
    }

    /// <summary>A category of places to explore.</summary>
    public class ExploreResult
    {
        public string Id { get; set; }
        public string Title { get; set; }
    }

    /// <summary>What a reverse geocoding found at a location.</summary>
    public class RevGeoEntity
    {
        public GeoCoordinate Location { get; set; }
        public string Title { get; set; }
        public Address Address { get; set; }
    }
}

namespace Nokia.Maps.UIComponents.InfoBubble.Data
{
    /// <summary>The data of an info bubble on the map.</summary>
    public class InfoBubbleData : Nokia.Maps.OneWorld.IMarker
    {
        public GeoCoordinate Location { get; set; }
        public string Title { get; set; }
    }

    /// <summary>A place's info bubble (and pin).</summary>
    public class PlaceInfoBubbleData : InfoBubbleData
    {
        private SearchResult searchResult;

        public PlaceInfoBubbleData(SearchResult searchResult)
        {
            SearchResult = searchResult;
        }

        public SearchResult SearchResult
        {
            get { return searchResult; }
            set
            {
                searchResult = value;
                Location = value != null ? value.Location : null;
                Title = value != null ? value.FavoriteTitle ?? value.Title : null;
            }
        }
    }
}
