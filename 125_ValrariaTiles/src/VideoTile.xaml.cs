/*
 * Renders a TileWrapper into the tile's image view and returns an async value that completes once
 * the chosen image has loaded.
 */
using System;
using velneNex.Umbrella;
using velneNex.Umbrella.Utilities.Tiles.Layouts;
using velneNex.Umbrella.Views.Extensions;
using Valraria.Entities;

namespace Valraria.Tiles
{
	public partial class VideoTile : ICompositionSource<TileWrapper>
	{
		public VideoTile()
		{
			InitializeComponent();
		}
		public IAsyncValue<System.Reactive.Unit> Render(TileWrapper data)
		{
            // Binding the wrapper lets the markup's overlay elements display the video's data.
            DataContext = data;
            
		    // A wrapper with a background image is a fallback: the info and bottom overlays are
		    // hidden and only that image loads.
		    if (data.BackgroundImage != null)
			{
			    info.Visibility = System.Windows.Visibility.Collapsed;
                bottom.Visibility = System.Windows.Visibility.Collapsed;
                return img.ObserveImageLoaded(data.BackgroundImage);
			}
            else
            {
                // Otherwise the video's thumbnail address is loaded.
                return img.ObserveImageLoaded(new Uri(data.Video.GetVideoThumbnail));
            }
		}
	}
}
