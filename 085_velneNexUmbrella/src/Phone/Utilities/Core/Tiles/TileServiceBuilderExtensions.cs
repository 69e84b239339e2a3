/*
 * Lets a tile service builder take an image downloader within a fluent chain: the setter assigns
 * it and returns the same builder so further calls can follow.
 */
using System.Diagnostics.CodeAnalysis;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Utilities.Tiles;
namespace velneNex.Umbrella.Phone.Utilities.Core.Tiles
{
    public static class TileServiceBuilderExtensions
    {
        public static ITileServiceBuilder ConfigureImageDownloader(this ITileServiceBuilder serviceBuilder, ITileImageDownloader imageDownloader)
        {
            serviceBuilder.ImageDownloader = imageDownloader;
            return serviceBuilder;
        }
    }
}
