using System.Collections.Generic;

namespace Nokia.Maps.OneWorld.Venue.Dto
{
    /// <summary>
    /// The bounding box of one building in the buildings index: BoundingPoints[0] is the north-west
    /// corner (latitude, longitude), BoundingPoints[1] the south-east corner.
    /// </summary>
    public class BuildingBox
    {
        public List<double[]> BoundingPoints { get; set; }

        private double North { get { return BoundingPoints[0][0]; } }

        private double West { get { return BoundingPoints[0][1]; } }

        private double South { get { return BoundingPoints[1][0]; } }

        private double East { get { return BoundingPoints[1][1]; } }

        /// <summary>
        /// The index order: by the south edge, then the north edge, from south to north.
        /// </summary>
        public static int Compare(BuildingBox x, BuildingBox y)
        {
            var result = x.South.CompareTo(y.South);
            return result != 0 ? result : x.North.CompareTo(y.North);
        }

        /// <summary>
        /// 0 when the latitude ranges of the two boxes overlap; otherwise below 0 when x lies south of y.
        /// </summary>
        public static int CompareLatitudes(BuildingBox x, BuildingBox y)
        {
            if (x.North < y.South)
            {
                return -1;
            }
            return x.South > y.North ? 1 : 0;
        }

        /// <summary>
        /// Whether the longitude ranges of this box and the other overlap.
        /// </summary>
        public bool CompareLongitudes(BuildingBox other)
        {
            return West <= other.East && East >= other.West;
        }
    }
}
