/*
 * Draws one map marker that switches between a bare home icon and an expanded gray label with a
 * pointer. The label text decides what a tap does: "Add place here" calls addPlaceCallDelegate.
 * Any other text reports the name through iconTappedDelegate and then toggles the marker between
 * collapsed and expanded. placeInfoVisible records which state is showing, so each tap flips it.
 */
namespace FamilyMap.UI
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public partial class PlaceIconViewUC : UserControl
    {
        /// <summary>
        /// True while the label is expanded; ShowOnlyHomeIcon and ShowPopup keep it in step.
        /// </summary>
        bool placeInfoVisible = false;
        public long placeId;
        public AddPlacecallDelegate addPlaceCallDelegate;
        public IconTappedDelegate iconTappedDelegate;

        public PlaceIconViewUC()
        {
            this.InitializeComponent();
            // Starts collapsed: the label parts are transparent and only the home icon shows.
            this.tb_Grid.Background = new SolidColorBrush(Colors.Transparent);
            this.pointer.Fill = new SolidColorBrush(Colors.Transparent);
            this.tb_msg.Foreground = new SolidColorBrush(Colors.Transparent);
            this.img_homeIcon.Visibility = System.Windows.Visibility.Visible;
        }

        public void SetPlacetext(string placeName)
        {
            this.tb_msg.Text = placeName;
            // The name is also stored in LayoutRoot.Tag.
            this.LayoutRoot.Tag = placeName;
        }

        public void ShowOnlyHomeIcon(bool show, bool animated)
        {
            if (show)
            {
                if (!animated)
                {
                    this.tb_Grid.Background = new SolidColorBrush(Colors.Transparent);
                    this.pointer.Fill = new SolidColorBrush(Colors.Transparent);
                    this.tb_msg.Foreground = new SolidColorBrush(Colors.Transparent);
                    this.img_homeIcon.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    // The animated collapse runs the fade-out storyboard and leaves the colours as
                    // they are; the non-animated path hides the label at once by making it
                    // transparent.
                    this.LayoutRoot_Opacity_Dec.Begin();
                    this.img_homeIcon.Visibility = System.Windows.Visibility.Visible;
                }
                placeInfoVisible = false;
            }
            else
            {
                // Expanding always runs the fade-in storyboard, whatever the animated argument,
                // and hides the home icon.
                this.LayoutRoot_Opacity_Inc.Begin();
                this.tb_Grid.Background = new SolidColorBrush(Colors.Gray);
                this.pointer.Fill = new SolidColorBrush(Colors.Gray);
                this.tb_msg.Foreground = new SolidColorBrush(Colors.White);
                this.img_homeIcon.Visibility = System.Windows.Visibility.Collapsed;
                placeInfoVisible = true;
            }
        }

        private void LayoutRoot_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // With the add-place text but no delegate set, the tap does nothing.
            if (this.tb_msg.Text == "Add place here")
            {
                if (this.addPlaceCallDelegate != null)
                {
                    this.addPlaceCallDelegate();
                    return;
                }
            }
            else
            {
                MapPageUC.requireTouchOnMap = false;

                if (this.iconTappedDelegate != null)
                {
                    // The name is reported before toggling, so listeners see the tap whether the
                    // label is opening or closing.
                    this.iconTappedDelegate(this.tb_msg.Text);
                }
                if (placeInfoVisible)
                {
                    ShowOnlyHomeIcon(true, true);
                }
                else
                {
                    ShowPopup();
                }
            }
        }

        /// <summary>
        /// Expands like ShowOnlyHomeIcon(false, ...) but leaves the home icon's visibility
        /// unchanged.
        /// </summary>
        public void ShowPopup()
        {
            this.tb_Grid.Background = new SolidColorBrush(Colors.Gray);
            this.pointer.Fill = new SolidColorBrush(Colors.Gray);
            this.tb_msg.Foreground = new SolidColorBrush(Colors.White);
            this.LayoutRoot_Opacity_Inc.Begin();
            placeInfoVisible = true;
        }
    }
}
