/*
 * Serves the current position's latitude and longitude as text for the daylight info page, reading
 * them from the positioning service on each access. A helper turns a decimal degree value into a
 * degrees:minutes:seconds string.
 */
using Drive.Pages.Debug.Interfaces;
using Drive.Presenters.Pages.Interfaces;
using Drive.Services.Interfaces;
using System;
using System.Security.Cryptography;

namespace Drive.Presenters.Pages
{
    public class DaylightInfoPagePresenter : IDaylightInfoPagePresenter
    {
        private readonly IDaylightInfoPage daylightInfoPage;
        private readonly IPositioningService positioningService;

        public DaylightInfoPagePresenter(IDaylightInfoPage page)
        {
            daylightInfoPage = page;

            positioningService = ApplicationContext.Services.Positioning;
        }

        public string Latitude
        {
            // Formatted with the current culture, so the decimal separator follows the phone's
            // regional settings.
            get { return positioningService.Position.Latitude.ToString(); }
        }

        public string Longitude
        {
            get { return positioningService.Position.Longitude.ToString(); }
        }

        /// <summary>
        /// Truncates at each step: 12.5125 gives degrees 12, remainder 0.5125 × 60 = 30.75, so
        /// minutes 30, seconds 0.75 × 60 = 45, giving "12:30:45". For a negative value only the
        /// degrees carry the sign, since the remainder uses Math.Abs: -12.5125 gives "-12:30:45".
        /// </summary>
        private string showDegrees(double value)
        {
            long degrees = (long)value;
            double remainder = (Math.Abs(value - degrees)) * 60;
            long minutes = (long)remainder;
            long seconds = (long)((Math.Abs(remainder - minutes)) * 60);
            return degrees + ":" + minutes + ":" + seconds;
        }        
    }
}
