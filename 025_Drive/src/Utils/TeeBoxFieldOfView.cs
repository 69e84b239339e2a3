using System;
using System.Linq;
using System.Windows;
using Nokia.NMAA;
using Drive.Common.Assets.i18n;

namespace Drive.Utils
{
    /// <summary>
    /// Describes the field of vision in a shape of a T
    /// The "stem" of the T stretches from the center to the front with its width dictated by @StemWidth
    /// The "arc" of the T represents the front-most side of the fov, width is dictated by @BarWidth
    /// </summary>
    public class TeeBoxFieldOfView : FieldOfView
    {
        private const double DEFAULT_STEM_WIDTH = 50;
        private const double DEFAULT_STEM_LENGTH = 50;
        private const double DEFAULT_BAR_WIDTH = 50;
        private const double DEFAULT_BAR_LENGTH = 75;

        private BoundingRectangle stemBounds;
        private BoundingRectangle barBounds;

        public double StemWidth { get; set; }
        public double StemLength { get; set; }
        public double BarWidth { get; set; }
        public double BarLength { get; set; }

        /// <summary>
        /// The base gets 8 points: the stem corners a,b,e,f then the bar corners c,d,g,h, matching
        /// the order GetFovPoints returns.
        /// </summary>
        public TeeBoxFieldOfView()
            : base(8)
        {
            StemWidth = DEFAULT_STEM_WIDTH;
            StemLength = DEFAULT_STEM_LENGTH;
            BarWidth = DEFAULT_BAR_WIDTH;
            BarLength = DEFAULT_BAR_LENGTH;
            
            // Bounding boxes are rebuilt on each position update so Contains checks against the
            // current fov.
            positionUpdated += OnPositionUpdated;
        }

        /// <summary>
        /// Uses nothing but a coordinate, containment check is done against the FOV
        /// </summary>
        /// <param name="coordinate">coordinate to check whether it is contained in the TeeBox</param>
        /// <returns>Whether the @coordinate is inside the fov</returns>
        public override bool Contains(IGeoCoordinates coordinate)
        {
            var placeInFov = GetPoint(coordinate);

            if (stemBounds.Contains(placeInFov)) return true;
            if (barBounds.Contains(placeInFov)) return true;

            return false;
        }

        /// <summary>
        /// Returns the source points for the fov replacement in Points[] property
        /// The replacement points will be where the source points will be mirrored if cutting through the 
        /// antimeridian.
        /// </summary>
        /// <param name="position">Position and direction the fov should be use when calculating source points</param>
        protected override IGeoCoordinates[] GetFovPoints(IGeoCoordinates position)
        {
            // Angles from car
            var leftAngle = NormalizeAngle(position.Course - 90);
            var rightAngle = NormalizeAngle(position.Course + 90);

            // Points for T
            var a = GeoHelper.GetCoordinatesByDistance(position, leftAngle, StemWidth / 2);
            var e = GeoHelper.GetCoordinatesByDistance(position, rightAngle, StemWidth / 2);
            var b = GeoHelper.GetCoordinatesByDistance(a, position.Course, StemLength);
            var f = GeoHelper.GetCoordinatesByDistance(e, position.Course, StemLength);
            // The bar spans BarLength across; each side juts out (BarLength - StemWidth) / 2.
            // Defaults: (75 - 50) / 2 = 12.5 m each side.
            var c = GeoHelper.GetCoordinatesByDistance(b, leftAngle, (BarLength - StemWidth) / 2);
            var g = GeoHelper.GetCoordinatesByDistance(f, rightAngle, (BarLength - StemWidth) / 2);
            // BarWidth is the bar's depth along the course, not its width across.
            var d = GeoHelper.GetCoordinatesByDistance(c, position.Course, BarWidth);
            var h = GeoHelper.GetCoordinatesByDistance(g, position.Course, BarWidth);

            return new[] { a, b, e, f, c, d, g, h };
        }

        void OnPositionUpdated()
        {
            // If fov spans more than 10 degrees of longitude we are crossing the antimeridian
            if (Math.Abs(Points[0].Longitude - Points[3].Longitude) > 10 ||
                Math.Abs(Points[4].Longitude - Points[7].Longitude) > 10)
            {
                crossingAntimeridian = true;
            }
            else
            {
                // Otherwise no drastically changed longitude found, therefore the fov does not cross antimeridian
                crossingAntimeridian = false;
            }

            // Calculate bounding boxes for stem and bar with all the points adjusted to car and mercator projected to screen
            var placesInFov = Points.Select(i => GetPoint(i)).ToArray();

            // The first four points form the stem box and the last four the bar box; changing the
            // order in GetFovPoints breaks this split.
            stemBounds = new BoundingRectangle(placesInFov.Take(4));
            barBounds = new BoundingRectangle(placesInFov.Skip(4));
        }
    }
}
