using System;
using System.Collections.Generic;
using System.Linq;
using System.Device.Location;
using ExifLibrary;

namespace MetaDataLibrary
{
    /// <summary>
    /// An object that stores the metadata extracted from a Jpeg image.
    /// </summary>
    public class MetaData
    {
        /// <summary>
        /// Gets the Streetname and Number of the camera location
        /// </summary>
        public String CameraLocationString { get; private set; }

        /// <summary>
        /// Gets the GeoCoordinate of camera location
        /// </summary>
        public GeoCoordinate CameraGeoCoordinate { get; private set; }

        /// <summary>
        /// Gets the angle that the image is rotated
        /// </summary>
        public int ImageOrientation { get; private set; }

        /// <summary>
        /// Gets a list of PoI.
        /// <seealso cref="MetaDataLibrary.PointOfInterest"/>
        /// </summary>
        public List<PointOfInterest> PointOfInterest { get; private set; }

        /// <summary>
        /// The values are read once, here. Later changes to the source object are not reflected,
        /// except through PointOfInterest, which shares the same list reference as PoiList.
        /// </summary>
        public MetaData(MetaDataLib metadatalib)
        {
            if (metadatalib != null)
            {
                this.CameraLocationString = metadatalib.GetCameraLocationString();
                this.CameraGeoCoordinate = metadatalib.GetGPSLocation();
                // The raw orientation tag is turned into an angle here, so callers only ever see
                // the converted value.
                this.ImageOrientation = metadatalib.ConvertToRotationAngle(metadatalib.GetExifOrientation());
                this.PointOfInterest = metadatalib.PoiList;
            }
            else
            {
                // A null source is rejected, so none of the properties is ever left unset by a
                // silent fallback.
                throw new ArgumentNullException("metadatalib");
            }

        }
    }
}
