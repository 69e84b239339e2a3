/*
 * Collects the camera roll's video files, chosen by the ending of their file names, into
 * VideoModel entries that carry the name, the path and a readable stream over a list-view
 * thumbnail.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Windows.Storage;
using System.IO;
using Windows.Storage.FileProperties;
using Telnezo.Common.Model;
using Telnezo.Resources;

namespace Telnezo.Services.Gallery
{
	public class GalleryService : IGalleryService
	{
		public async System.Threading.Tasks.Task<IList<VideoModel>> GetVideosFromGallery()
		{
			var list = new List<VideoModel>();

			var path = KnownFolders.CameraRoll;
			var files = await path.GetFilesAsync();

			// Each thumbnail is awaited before the next file is checked, so the list keeps the
			// camera roll's enumeration order.
			foreach (var file in files)
			{
				if (file.Name.EndsWith(AppResources.VideoExtension))
				{
					var thumb = await file.GetThumbnailAsync(ThumbnailMode.ListView);
					var stream = thumb.GetInputStreamAt(0);

					list.Add(new VideoModel
					{
						Name = file.Name,
						Path = file.Path,
						PreviewImage = stream == null ? null : stream.AsStreamForRead()
					});
				}
			}

			return list;
		}
	}
}
