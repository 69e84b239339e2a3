using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using velneNex.Umbrella.Presentation.Messaging.Show;

namespace velneNex.Umbrella.Views.Messaging.Show
{
    /// <summary>
    /// Templated control that shows or collapses a "don't ask again" toggle based on the bound
    /// ShowViewModel. Update runs after the template is applied and on Loaded, and it waits until
    /// both the view model and the toggle exist.
    /// </summary>
    [TemplatePart(Name = DontAskAgainToggleButtonName, Type = typeof (ToggleButton))]
    public class ShowControl : Control
    {
        private const string DontAskAgainToggleButtonName = "PART_DontAskAgainToggleButton";

        private ToggleButton _dontAskAgain;

        public ShowControl()
        {
            DefaultStyleKey = typeof(ShowControl);
            Loaded += (snd, e) => Update();
        }

        private ShowViewModel ViewModel
        {
            get { return DataContext as ShowViewModel; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Without the template part, a detached ToggleButton stands in, so Update still runs
            // but changes nothing on screen.
            _dontAskAgain = GetTemplateChild(DontAskAgainToggleButtonName) as ToggleButton ?? new ToggleButton();

            Update();
        }

        private void Update()
        {
            var viewModel = ViewModel;

            if ((viewModel == null) || (_dontAskAgain == null))
            {
                return;
            }

            // The toggle appears only when the view model allows the question to be suppressed.
            _dontAskAgain.Visibility = viewModel.CanPreventAskAgain
                ? Visibility.Visible
                : Visibility.Collapsed;
        }
    }
}
