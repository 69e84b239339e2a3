using System;
using System.Windows;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Microsoft.Phone.Controls;

namespace Drive.Pages
{
    public partial class SpeedLimitSettingsPage : ApplicationPage, ISpeedLimitSettingsPage
    {
        private string lowSpeedValueFormat;
        private string highSpeedValueFormat;

        /// <summary>
        /// The items' and sliders' own events are handed on, so the presenter's handlers are
        /// attached to the controls themselves.
        /// </summary>
        public event RoutedEventHandler EnabledItemClick
        {
            add { EnabledItem.Click += value; }
            remove { EnabledItem.Click -= value; }
        }

        public event RoutedEventHandler AudioEnabledItemClick
        {
            add { AudioEnabledItem.Click += value; }
            remove { AudioEnabledItem.Click -= value; }
        }

        public event RoutedPropertyChangedEventHandler<double> LowSpeedSliderValueChange
        {
            add { LowSpeedSlider.ValueChanged += value; }
            remove { LowSpeedSlider.ValueChanged -= value; }
        }

        public event RoutedPropertyChangedEventHandler<double> HighSpeedSliderValueChange
        {
            add { HighSpeedSlider.ValueChanged += value; }
            remove { HighSpeedSlider.ValueChanged -= value; }
        }

        public bool SpeedWarnerEnabled
        {
            get { return EnabledItem.IsChecked == true; }
            set { EnabledItem.IsChecked = value; }
        }

        public bool AudioEnabled
        {
            get { return AudioEnabledItem.IsChecked == true; }
            set { AudioEnabledItem.IsChecked = value; }
        }

        public double LowSpeed
        {
            get { return LowSpeedSlider.Value; }
            set { LowSpeedSlider.Value = value; }
        }

        public double HighSpeed
        {
            get { return HighSpeedSlider.Value; }
            set { HighSpeedSlider.Value = value; }
        }

        public double LowSpeedMaximum
        {
            get { return LowSpeedSlider.Maximum; }
            set { LowSpeedSlider.Maximum = value; }
        }

        public double HighSpeedMaximum
        {
            get { return HighSpeedSlider.Maximum; }
            set { HighSpeedSlider.Maximum = value; }
        }

        /// <summary>
        /// The format shows each slider's value with its unit under it.
        /// </summary>
        public string LowSpeedValueFormat
        {
            get { return lowSpeedValueFormat; }
            set { lowSpeedValueFormat = value; ShowValues(); }
        }

        public string HighSpeedValueFormat
        {
            get { return highSpeedValueFormat; }
            set { highSpeedValueFormat = value; ShowValues(); }
        }

        public string LowSpeedTitle
        {
            get { return LowSpeedTitleText.Text; }
            set { LowSpeedTitleText.Text = value; }
        }

        public string HighSpeedTitle
        {
            get { return HighSpeedTitleText.Text; }
            set { HighSpeedTitleText.Text = value; }
        }

        public SpeedLimitSettingsPage()
        {
            InitializeComponent();
            LowSpeedSlider.ValueChanged += delegate { ShowValues(); };
            HighSpeedSlider.ValueChanged += delegate { ShowValues(); };
        }

        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            base.OnOrientationChanged(e);
            ScrollableContainer.Orientation = e.Orientation;
        }

        private void ShowValues()
        {
            LowSpeedValueText.Text = lowSpeedValueFormat == null ? null : string.Format(lowSpeedValueFormat, Math.Round(LowSpeedSlider.Value));
            HighSpeedValueText.Text = highSpeedValueFormat == null ? null : string.Format(highSpeedValueFormat, Math.Round(HighSpeedSlider.Value));
        }
    }
}
