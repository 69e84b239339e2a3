using System.Collections.Generic;

namespace Nokia.Maps.OneWorld.Venue.Dto
{
    /// <summary>
    /// Compares building boxes by latitude only: overlapping boxes are equal.
    /// </summary>
    public class BuildingBoxLatitudeComparer : IComparer<BuildingBox>
    {
        public int Compare(BuildingBox x, BuildingBox y)
        {
            return BuildingBox.CompareLatitudes(x, y);
        }
    }
}
