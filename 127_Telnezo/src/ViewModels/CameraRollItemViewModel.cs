/*
 * Wraps a video model for display in a list, turning the model's raw preview data into a bitmap
 * once, when the item is built.
 */
using System.Windows.Media.Imaging;
using Telnezo.Api.Model;
using Telnezo.Common.Model;
using Telnezo.Common.ViewModels.Base;

namespace Telnezo.ViewModels
{
    public class CameraRollItemViewModel : VMBase
    {
        public VideoModel Model { get; set; }
        public BitmapImage PreviewImage { get; set; }

        public CameraRollItemViewModel(VideoModel model)
        {
            Model = model;

            // With no model or no preview data, PreviewImage stays null.
            if (Model != null && Model.PreviewImage != null)
            {
                var obj = new BitmapImage();
                obj.SetSource(Model.PreviewImage);
                PreviewImage = obj;
            }
        }
    }
}
