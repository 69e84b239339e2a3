using System.Collections.Generic;

namespace EvvoLor.DataModel
{
    /// <summary>A favourite place of the user: its name, kind, location and categories.</summary>
    [MelsanorDataModel("favoritePlace", Sync = true, SoftDelete = true)]
    public class FavoritePlace : MelsanorObject
    {
        public string name { get; set; }
        public string attribution { get; set; }
        public string placesId { get; set; }
        public Location location { get; set; }
        public List<Category> categories { get; set; }
    }

    public class Location
    {
        public Address address { get; set; }
        public GeoCoordinate position { get; set; }
    }

    public class Address
    {
        public string city { get; set; }
        public string country { get; set; }
        public string countryCode { get; set; }
        public string state { get; set; }
        public string county { get; set; }
        public string district { get; set; }
        public string house { get; set; }
        public string postalCode { get; set; }
        public string street { get; set; }
    }

    public class GeoCoordinate
    {
        public double latitude { get; set; }
        public double longitude { get; set; }
    }

    public class Category
    {
        public string categoryId { get; set; }
    }
}
