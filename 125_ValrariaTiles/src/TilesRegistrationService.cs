/*
 * Declares three flip tiles in a single Build call on the tile service. The primary tile (empty
 * id) is fed by the first video of the "staffpicks" channel. The "Channel" tile is fed by the
 * channel that its parent tile id names. The "MyVideos" tile is fed by the current user's videos.
 * Each data source asks the authenticated service for one video and wraps it in TileWrapper, and
 * the image selectors pass that wrapper to a VideoTile view for rendering. When there is no video,
 * they pass a wrapper holding a bundled background image instead, and ElementOrEmpty picks between
 * the two for the array-based tiles.
 */
using Valraria.Client.Contracts;
using Valraria.Entities;
using velneNex.Umbrella;
using velneNex.Umbrella.Phone.Utilities.Core;
using velneNex.Umbrella.Utilities.Tiles;
using System;
using System.Linq;
namespace Valraria.Tiles
{
    internal class TilesRegistrationService : ITilesRegistrationService
    {
        /// <summary>
        /// Receives the whole tile configuration through the one Build call in RegisterTiles.
        /// </summary>
        private readonly ITileService _tileService;
        /// <summary>
        /// Only the Source, Title and BackTitle lambdas use it, so its queries run when the tile
        /// service pulls tile data, not while tiles are being declared.
        /// </summary>
        private readonly IAuthenticatedService _authenticatedService;

        public TilesRegistrationService(ITileService tileService, IAuthenticatedService authenticatedService)
        {
            _tileService = tileService;
            _authenticatedService = authenticatedService;
        }

        public void RegisterTiles()
        {
            // Image paths are relative URIs into the app's Resources/Tiles folder, with one file
            // per tile size (159x159 small, 336x336 medium, 691x336 wide), and each tile turns on
            // wide support.
            _tileService.Build(b =>
                {
                    // The primary tile's data is a single TileWrapper: FirstOrDefault gives a
                    // wrapper with Video null when the list is empty, so the back title becomes an
                    // empty string and both back images swap in a wrapper carrying the Main
                    // background. The Channel and MyVideos tiles use TileWrapper[] built with
                    // Take(1), so the array holds zero or one wrapper. ElementOrEmpty at index 0
                    // then yields that wrapper or an EmptyChannel/EmptyVideos background wrapper.
                    // The Channel tile reads tb.Parent.TileId each time, passing it both to
                    // GetChannelVideos and to GetChannel for the front and back titles.
                    b
                    .DeclareFlipTile("",
                                     tb =>
                                     tb.SmallImage(new Uri("Resources/Tiles/159x159_Main.png",UriKind.Relative))
                                       .FrontImage(new Uri("Resources/Tiles/336x336_Main.png", UriKind.Relative))
                                       .FrontWideImage(new Uri("Resources/Tiles/691x336_Main.png", UriKind.Relative))
                                       .SupportsWide()                                       
                                       .UsingData((IFlipDataTileBuilder<TileWrapper> db) =>
                                                  db
                                                      .Source(() => _authenticatedService.GetChannelVideos("staffpicks", 1).Select(videos => videos.Select(e => new TileWrapper { Video = e }).FirstOrDefault() ?? new TileWrapper()))
                                                      .BackTitle(video => video.Video != null ? video.Video.Title : String.Empty)
                                                      .BackImageFromView(() => new VideoTile(), videos => (videos.Video != null) ? videos : new TileWrapper { BackgroundImage = new Uri("Resources/Tiles/336x336_Main.png", UriKind.Relative) })
                                                      .BackWideImageFromView(() => new VideoTile(), videos => (videos.Video != null) ? videos : new TileWrapper { BackgroundImage = new Uri("Resources/Tiles/691x336_Main.png", UriKind.Relative) })
                                              ))
                    .DeclareFlipTile("Channel",
                                 tb =>
                                 tb.SmallImage(new Uri("Resources/Tiles/159x159_Channel.png", UriKind.Relative))
                                   .SupportsWide()
                                   .UsingData((IFlipDataTileBuilder<TileWrapper[]> db) =>
                                              db
                                                  .Source(() => _authenticatedService.GetChannelVideos(tb.Parent.TileId, 1).Select(videos => videos.Take(1).Select(e => new TileWrapper { Video = e }).ToArray()))
                                                  .Title(videos => _authenticatedService.GetChannel(tb.Parent.TileId).Select(c => c.Name))
                                                  .FrontImageFromView(() => new VideoTile(), videos => ElementOrEmpty(videos, 0, v => v, new TileWrapper { BackgroundImage = new Uri("Resources/Tiles/336x336_EmptyChannel.png", UriKind.Relative) }))
                                                  .FrontWideImageFromView(() => new VideoTile(), videos => ElementOrEmpty(videos, 0, v => v, new TileWrapper { BackgroundImage = new Uri("Resources/Tiles/691x336_EmptyChannel.png", UriKind.Relative) }))
                                                  .BackTitle(videos => _authenticatedService.GetChannel(tb.Parent.TileId).Select(c => c.Name))
                                                  .BackImage(videos => new Uri("Resources/Tiles/336x336_EmptyChannel.png", UriKind.Relative))
                                                  .BackWideImage(videos => new Uri("Resources/Tiles/691x336_EmptyChannel.png", UriKind.Relative))
                                  ))
                    .DeclareFlipTile("MyVideos",
                                     tb =>
                                     tb.SmallImage(new Uri("Resources/Tiles/159x159_Videos.png", UriKind.Relative))
                                       .SupportsWide()
                                       .Title("My Videos")
                                       .UsingData((IFlipDataTileBuilder<TileWrapper[]> db) =>
                                                  db
                                                      .Source(() => _authenticatedService.GetCurrentUserVideos(1).Select(
                                                          videos =>
                                                          videos.Take(1).Select(e =>
                                                          new TileWrapper { Video = e }).ToArray
                                                              ()))
                                                      .FrontImageFromView(() => new VideoTile(), videos => ElementOrEmpty(videos, 0, v=>v, new TileWrapper { BackgroundImage = new Uri("Resources/Tiles/336x336_EmptyVideos.png", UriKind.Relative) }))
                                                      .FrontWideImageFromView(() => new VideoTile(), videos => ElementOrEmpty(videos, 0, v => v, new TileWrapper { BackgroundImage = new Uri("Resources/Tiles/691x336_EmptyVideos.png", UriKind.Relative) }))
                                                      .BackTitle(videos => "My Videos")
                                                      .BackImage(videos => new Uri("Resources/Tiles/336x336_EmptyVideos.png", UriKind.Relative))
                                                      .BackWideImage(videos => new Uri("Resources/Tiles/691x336_EmptyVideos.png", UriKind.Relative))
                                  ))

                ;
                });
        }

        private static Uri VideoImageUrl(Video video, Boolean wide)
        {
            var builder = new UwsImage("Valraria.VideoTile", new Version(1, 0))
                .JpegFormat()
                .Param("nb_comments", video.Comments)
                .Param("nb_likes", video.Likes)
                .Param("image_url", video.ThumbnailUrl);
            return wide ? builder.WideTile() : builder.MediumTile();
        }

        /// <summary>
        /// Returns valueSelector applied to array[index] when index lies below the array length,
        /// otherwise emptyValue without calling the selector. The tiles pass v =&gt; v, so the
        /// selector only forwards the element.
        /// </summary>
        static TResult ElementOrEmpty<TArray, TResult>(
            TArray[] array,
            int index,
            Func<TArray, TResult> valueSelector,
            TResult emptyValue)
        {
            // Example: an empty array with index 0 gives 0 >= 0, so the fallback wrapper is
            // returned; a one-element array gives 0 < 1 and returns element 0.
            if (index >= array.Length)
            {
                return emptyValue;
            }

            return valueSelector(array[index]);
        }
    }
}
