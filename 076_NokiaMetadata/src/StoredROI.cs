namespace Nokia.Metadata
{
    /// <summary>
    /// Represents a crop rectangle that will be stored to the
    /// exif header of the cropped image.
    /// </summary>
    public class StoredROI
    {
        /// <summary>
        /// Title for this crop area.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Crop area height in original image's pixels.
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// Crop area width in original image's pixels.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Crop area top-left x coordinate in original image's pixels.
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Crop area top-left y coordinate in original image's pixels.
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// Angle of the crop area rectangle.
        /// </summary>
        public float Angle { get; set; }

        /// <summary>
        /// Constructor for StoredROI
        /// </summary>
        /// <param name="width">Width of the region</param>
        /// <param name="height">Height of the region</param>
        /// <param name="x">X coordinate of the region's left upper corner</param>
        /// <param name="y">Y coordinate of the region's left upper corner</param>
        /// <param name="angle">Angle of the region</param>
        /// <param name="title">Title, by default null</param>
        public StoredROI(double width, double height, double x, double y, float angle, string title = null)
        {
            // Values are stored as given; no check for negative size or bounds is made.
            Width = width;
            Height = height;
            X = x;
            Y = y;
            Angle = angle;
            Title = title;
        }
    }
}
