using Drive.Entities;
using Drive.Services.Interfaces;

namespace Drive.Services
{
    /// <summary>
    /// The place found at a position, or why there is none.
    /// </summary>
    public class ReverseGeoCodeResult
    {
        public Destination Destination { get; set; }
        public SearchDoneError Error { get; set; }
    }
}
