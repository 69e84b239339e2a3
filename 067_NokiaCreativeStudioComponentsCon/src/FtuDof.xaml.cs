/*
 * Shows a first-use hint for depth of field. The background image is picked by the aspect-ratio
 * flag, the texts come from the localized resources, and a tap anywhere on the control runs
 * OnOkBtnClick once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Nokia.CreativeStudio.L10n.Resx;


namespace Nokia.CreativeStudio.Components.Controls
{
    public partial class FtuDof
    {
        public Action OnOkBtnClick { get; set; }

        public FtuDof(bool isAspectRatio16to9)
        {
            InitializeComponent();

            Instructions.FlowDirection = (FlowDirection)Enum.Parse(typeof(FlowDirection), AppResources.ResourceFlowDirection);

            // The handler is on the whole control, so any tap on it dismisses the hint, not just a
            // tap on a button.
            Tap += OnTap;
            
            if (isAspectRatio16to9)
            {
                BgImage.Source = DofFtu16_9Img;
            }
            else
            {
                BgImage.Source = DofFtuImg;
            }

            StepOne.Text = AppResources.NLNokiaCreativeStudioFtuDoFStepOneText;
            StepTwo.Text = AppResources.NLNokiaCreativeStudioFtuDoFStepTwoText;
            // ToUpper uses the current culture's casing rules.
            Title.Text = AppResources.NLNokiaCreativeStudioFtuDoFTitleText.ToUpper();
            HintText.Text = AppResources.NLNokiaCreativeStudioFtuDoFText;
        }

        private void OnTap(object sender, GestureEventArgs gestureEventArgs)
        {
            // This also throws on a second tap, because the callback is cleared after its first
            // run and must be assigned again.
            if (OnOkBtnClick == null)
            {
                throw new Exception("OnOkBtnClick was not initialized");
            }
            OnOkBtnClick();
            // Clearing the callback makes it run at most once.
            OnOkBtnClick = null;
        }
    }
}
