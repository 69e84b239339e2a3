/*
 * Empties ViewfinderGrid after component setup and leaves the viewFinderRectangle element as its
 * only child.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Nokia.Beamer.NextGeneration.UserControls
{
    public partial class ViewFinderControl : Components.UserControls.BaseViewFinder
    {
        public ViewFinderControl()
        {
            InitializeComponent();

            ViewfinderGrid.Children.Clear();
            ViewfinderGrid.Children.Add(this.viewFinderRectangle);
        }
    }
}
