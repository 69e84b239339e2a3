/*
 * Shows a first-use hint about saving with an OK button, applying the localized flow direction and
 * texts. The OK button runs OnOkBtnClick once and then clears it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Nokia.CreativeStudio.L10n.Resx;


namespace Nokia.CreativeStudio.Components.Controls
{
    public partial class FtuSave
    {
        public FtuSave()
        {
            InitializeComponent();

            LayoutRoot.FlowDirection = (FlowDirection)Enum.Parse(typeof(FlowDirection), AppResources.ResourceFlowDirection);

            // In a right-to-left layout the arrow is flipped horizontally, so it points the other
            // way.
            if (LayoutRoot.FlowDirection == FlowDirection.RightToLeft)
            {
                ArrowImage.RenderTransform = new CompositeTransform { ScaleX = -1 };
            }

            FtuTextBlock.Text = AppResources.NLNokiaCreativeStudioFtuSavingText;
            OkButton.Content = AppResources.NLNokiaCreativeStudioOkButtonText;
        }

        public Action OnOkBtnClick { get; set; }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The callback is cleared after use, so a second click throws unless the callback is
            // assigned again.
            if (OnOkBtnClick == null)
            {
                throw new Exception("OnOkBtnClick was not initialized");
            }
            OnOkBtnClick();
            OnOkBtnClick = null;
        }
    }
}
