// Stands in for the native engine Nokia.NMAA: a place the engine knows (search and reverse geocoding).
namespace Nokia.NMAA
{
    public enum LocationType { Base, Street, Place, City, Country }

    public interface ILocation
    {
        LocationType Type { get; }
        IGeoCoordinates GeoCoordinate { get; }
        string PlaceName { get; }
        string PlaceCategoryId { get; }
        string StreetName { get; }
        string HouseNumber { get; }
        string DistrictName { get; }
        string TownshipName { get; }
        string CityName { get; }
        string PostalCode { get; }
        string StateCode { get; }
        string CountryCode { get; }
    }
}
