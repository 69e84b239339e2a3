/*
 * Hosts the floating text display: it sets the layout direction from the localized resources, uses
 * the FloatingTextViewModel property as the data context, and moves two text blocks to a different
 * vertical offset when the page orientation changes.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Nokia.CreativeStudio.L10n.Resx;
using Nokia.CreativeStudio.ViewModel;
using Nokia.CreativeStudio.ViewModel.AutofacIntegration;


namespace Nokia.CreativeStudio.Components.Controls
{
    public partial class FloatingTextControl : AutofacAwareUserControl
    {
        public FloatingTextViewModel FloatingTextViewModel { get; set; }

        public FloatingTextControl()
        {
            InitializeComponent();

            // Enum.Parse is case-sensitive and throws if the resource string is not a
            // FlowDirection member name, so construction fails on a bad resource value.
            LayoutRoot.FlowDirection = (FlowDirection)Enum.Parse(typeof(FlowDirection), AppResources.ResourceFlowDirection);
            DataContext = FloatingTextViewModel;
        }

        /// <summary>
        /// All three landscape values share one offset; any other value, including the portrait
        /// values, gets the larger offset. For example, LandscapeLeft puts both text blocks 352
        /// from the top, and PortraitUp puts them at 420.
        /// </summary>
        public void ChangeOrientation(PageOrientation orientation)
        {
            switch (orientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:

                    SelectedToolNameTextBlock.Margin = new Thickness(0, 352, 0, 0);
                    SliderValueTextBlock.Margin = new Thickness(0, 352, 0, 0);

                    break;
                default:

                    SelectedToolNameTextBlock.Margin = new Thickness(0, 420, 0, 0);
                    SliderValueTextBlock.Margin = new Thickness(0, 420, 0, 0);
                    
                    break;
            }
        }
    }
}
