/*
 * Turns a map-library location result into the app's Destination entity and supplies a current
 * position. The conversion copies address fields into an Address, looks up the country name from
 * the country code, and converts the coordinate to the system type. It also derives the
 * destination type and a numeric category from the location's contents.
 */
using System.Device.Location;
using Drive.Entities;
using Drive.Model;
using Drive.Model.Interfaces;
using Nokia.NMAA;

namespace Drive.Utils
{
    public class LocationHelper
    {
        static IApplicationModel applicationModel = ApplicationModel.Instance;

        public static Destination ConvertToDestination(ILocation location)
        {
            return GetDestinationFromFinderResult(location);
        }

        public static GeoCoordinate GetCurrentPosition()
        {
            // Falls back to the model's last known map center whenever the positioning service has
            // no position yet.
            GeoCoordinate coord = ApplicationContext.Services.Positioning.Position ?? ApplicationModel.Instance.LastKnownMapCenter;
            return coord;
        }

        #region Private

        static Destination GetDestinationFromFinderResult(ILocation location)
        {
            GeoCoordinate point = location.GeoCoordinate.ToSystemCoordinates();

            return new Destination
            {
                Address = new Address
                {
                    City = location.CityName,
                    Country = CountryHelper.GetCountryByCountryCode(location.CountryCode),
                    CountryCode = location.CountryCode,
                    StateCode = location.StateCode,
                    District = location.DistrictName,
                    HouseNumber = location.HouseNumber,
                    PostCode = location.PostalCode,
                    StreetName = location.StreetName,
                    Township = location.TownshipName,
                },
                Position = point,
                CategoryId = GetCategoryIdByLocation(location),
                Type = GetDestinationTypeByLocation(location),
                Title = location.PlaceName
            };
        }

        private static string GetDestinationTypeByLocation(ILocation location)
        {
            // Base locations get an empty type before any other field is examined.
            if (location.Type == LocationType.Base)
            {
                return "";
            }
            // A result with no street or place name is an area. No city name gives "Country", and
            // a city name alone gives "City"; any street or place name gives "Street".
            if (string.IsNullOrEmpty(location.StreetName) && string.IsNullOrEmpty(location.PlaceName))
            {
                if (string.IsNullOrEmpty(location.CityName))
                {
                    return "Country";
                }
                else
                {
                    return "City";
                }
            }
            else
                return "Street";
        }

        static int GetCategoryIdByLocation(ILocation location)
        {
            int categoryId = 0;
            const int DEFAULT_POI_CATEGORY_ID = 9000284;

            // A null, empty or non-numeric category id falls back to the default constant.
            if (!int.TryParse(location.PlaceCategoryId, out categoryId))
            {
                categoryId = DEFAULT_POI_CATEGORY_ID;
            }

            return categoryId;
        }

        #endregion
    }
}
