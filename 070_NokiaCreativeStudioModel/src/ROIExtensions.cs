/*
 * Adds a Clone extension that copies a RegionOfInterest's center, size and angle into a new
 * instance, and rejects null.
 */
using SinglePhotoViewerUserControl;
using System;

namespace Nokia.CreativeStudio.Model
{
    public static class ROIExtensions
    {
        public static RegionOfInterest Clone(this RegionOfInterest obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            return new RegionOfInterest(obj.Center, obj.Size, obj.Angle);
        }
    }
}
