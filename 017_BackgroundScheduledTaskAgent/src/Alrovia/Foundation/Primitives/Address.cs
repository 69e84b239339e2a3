using System.Device.Location;

namespace Alrovia.Foundation.Primitives
{
    /// <summary>
    /// A place's address: where it lies.
    /// </summary>
    public class Address
    {
        public GeoCoordinate Location { get; set; }
    }
}
