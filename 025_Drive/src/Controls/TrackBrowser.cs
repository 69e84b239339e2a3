/*
 * Hosts track items in a grid and keeps their orientation and size in step. ReorientateItems
 * stores the orientation, passes it to every child and then calls ResizeItems, which reads item
 * height and width from app resources for the stored orientation. Every child is enumerated as
 * ITrackBrowserItem, so any other element added through AddElement makes both loops throw.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Drive.Common;
using Drive.Controls.Interfaces;
using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework;

namespace Drive.Controls
{
    public class TrackBrowser : Grid, ITrackBrowser
    {
        /// <summary>
        /// Holds the enum's default value until the first ReorientateItems call on a non-empty
        /// grid.
        /// </summary>
        private PageOrientation itemOrientation;

        #region Constructor

        public TrackBrowser()
        {
        }

        #endregion

        #region Methods

        public void AddElement(UIElement element, string name)
        {
            element.SetValue(NameProperty, name);
            this.Children.Add(element);
        }

        public void ResizeItems()
        {
            bool isLandscape = FwUtils.IsLandscape(itemOrientation);
            double height = AppResources.Get<double>(isLandscape ? 
                "UI_TrackBrowserItem_Landscape_Height" : 
                "UI_TrackBrowserItem_Portrait_Height");
            // The fixed landscape width applies only with more than one item; a single item or any
            // portrait layout spans the grid's ActualWidth, which is zero before the first layout
            // pass.
            double width = isLandscape && this.Children.Count > 1 ?
                AppResources.Get<double>("UI_TrackBrowserItem_Landscape_Width") :
                this.ActualWidth;

            // resize items
            foreach (ITrackBrowserItem element in this.Children)
            {
                element.Width = width;
                element.Height = height;
            }
        }

        public void ReorientateItems(PageOrientation orientation)
        {
            // With no children the orientation is not stored either, so a later ResizeItems still
            // uses the previous value.
            if (this.Children.Count == 0)
            {
                return;
            }

            this.itemOrientation = orientation;

            // reorientate items
            foreach (ITrackBrowserItem element in this.Children)
            {
                element.SetOrientation(orientation);
            }

            ResizeItems();
        }

        #endregion



        UIElementCollection ITrackBrowser.Children
        {
            get { return this.Children; }
        }


        double ITrackBrowser.Height
        {
            get { return this.Height; }
        }


        double ITrackBrowser.ActualHeight
        {
            get { return this.ActualHeight; }
        }


        double ITrackBrowser.ActualWidth
        {
            get { return this.ActualWidth; }
        }
    }
}
