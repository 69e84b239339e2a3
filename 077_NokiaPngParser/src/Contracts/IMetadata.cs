namespace Nokia.PngParser.Contracts
{
    /// <summary>
    /// Basic image information as a metadata set;
    /// </summary>
    public interface IMetadata
    {
        /// <summary>
        /// Image width in pixels;
        /// </summary>
        int ImageWidth
        {
            get;
        }

        /// <summary>
        /// Image height in pixels;
        /// </summary>
        int ImageHeight
        {
            get;
        }

        /// <summary>
        /// Gamma correction of image;
        /// </summary>
        float Gamma
        {
            get;
        }

        /// <summary>
        /// Number of bits per single pixel component;
        /// </summary>
        byte BitDepth
        {
            get;
        }

        CompressionMethod Compression
        {
            get;
        }

        FilterMethod Filtering
        {
            get;
        }

        InterlaceMode Interlace
        {
            get;
        }

        ColorMode ColorMode
        {
            get;
        }
    }
}
