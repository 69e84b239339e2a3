/*
 * Wraps a VideoFilter model for data binding and exposes the model, a preview image URL and a
 * selection flag, each raising a change notification when set. The constructor fills ImagePreview
 * from the model's "image" operation when there is one, so a filter with no such operation has no
 * preview.
 */
using DL.SL.WritableBitmapExtenders;
using System.Windows.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
using Telnezo.Api;
using Telnezo.Api.Model;
using Telnezo.Api.Model.ApiResult;
using Telnezo.Common.Model.Models;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Api.Helpers;
using Telnezo.Common.Model;
using Telnezo.Api.Services.Contracts;

namespace Telnezo.ViewModels
{
	public class VideoFilterViewModel : VMBase
	{

		#region Fields
		VideoFilter _model;
		string _imagePreview;
		bool _selected;
		#endregion

		#region Constructors
        public VideoFilterViewModel(VideoFilter model) 
        {
            this.Model = model;
            // A null model, null Operations or an empty Operations collection skips the lookup and
            // leaves ImagePreview null.
            if (this.Model != null && this.Model.Operations != null && this.Model.Operations.Any())
            {
                if (this.Model.Operations.ContainsKey("image"))
                {
                    var imageOperation = this.Model.Operations["image"];
                    // An "image" key can be present with a null value, so the entry is checked
                    // before its Url is read.
                    if (imageOperation != null)
                    {
                        ImagePreview = imageOperation.Url;
                    }
                }
            }
        }
		#endregion

		public VideoFilter Model
		{
			get { return _model; }
			set
			{
				_model = value;
				RaisePropertyChanged(() => Model);
			}
		}

		public string ImagePreview
		{
			get { return _imagePreview; }
			set
			{
				_imagePreview = value;
				RaisePropertyChanged(() => ImagePreview);
			}
		}

		/// <summary>
		/// Selected is only stored and announced here, for the view or an owning list to read and
		/// set.
		/// </summary>
		public bool Selected
		{
			get { return _selected; }
			set
			{
				_selected = value;
				RaisePropertyChanged("Selected");
			}
		}

	}
}
