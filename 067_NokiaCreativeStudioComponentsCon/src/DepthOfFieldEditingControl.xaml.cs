/*
 * A user control that puts a faint image over its root canvas and can later remove it.
 * CreateEditingMask builds the image and adds it to RootCanvas without setting its Source.
 * DestroyEditingMask takes it off the canvas, clears its Source and drops the reference.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Nokia.CreativeStudio.Components.Controls
{
    public partial class DepthOfFieldEditingControl : UserControl
    {
        public System.Windows.Controls.Image EditingMask { get; set; }

        public DepthOfFieldEditingControl()
        {
            InitializeComponent();
        }

        public void CreateEditingMask()
        {
            // Hit testing is turned off so clicks and ink reach the content beneath, and 0.2
            // opacity leaves that content visible.
            EditingMask = new System.Windows.Controls.Image()
            {
                Name = "EditingMask",
                IsHitTestVisible = false,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                Opacity = 0.2
            };
            RootCanvas.Children.Add(EditingMask);
        }

        public void DestroyEditingMask()
        {
            // Returns early if there is no mask, so a second call or a call before creation does
            // nothing.
            if (EditingMask == null)
                return;
            else
            {
                RootCanvas.Children.Remove(EditingMask);
                EditingMask.Source = null;
                EditingMask = null;
            }
        }
    }
}
