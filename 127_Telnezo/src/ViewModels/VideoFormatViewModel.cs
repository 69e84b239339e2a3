/*
 * Wraps a Windows.Foundation.Size video resolution for display, exposing it both unchanged and as
 * a "width X height" title, with equality based on the wrapped size.
 */
using DL.SL.WritableBitmapExtenders;
using System.Windows.Controls;
using System;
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
	public class VideoFormatViewModel : VMBase
	{
        /// <summary>
        /// Set only in the constructor and never changed, so Title and Size need no change
        /// notification.
        /// </summary>
        Windows.Foundation.Size size;

        public VideoFormatViewModel(Windows.Foundation.Size videoFormat) 
        {
            size = videoFormat;
        }

        public string Title
        {
            get
            { 
                // For a size of 1280 by 720 this gives "1280 X 720".
                return String.Format("{0} X {1}", size.Width, size.Height);
            }
        }

        public Windows.Foundation.Size Size { get { return size; } }

        /// <summary>
        /// Two instances are equal when their sizes match in both width and height, so a list
        /// search such as Contains or IndexOf finds a format by value.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }

            return this.size.Equals(((VideoFormatViewModel)obj).size);
        }
	}
}
