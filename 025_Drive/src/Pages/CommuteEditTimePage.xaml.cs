/*
 * Lets the user set the outbound time and an optional return time for a commute, with a check box
 * turning the return trip on. The pickers' tap and value-changed events and the check box's click
 * are forwarded to the caller through the page's events. UpdateItems pushes a CommuteEditInfo into
 * both pickers. At that moment it also sets whether the return picker is enabled, following the
 * check box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Drive.Common;
using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Microsoft.Phone.Controls;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;

namespace Drive.Pages
{
    public partial class CommuteEditTimePage : ApplicationPage, ICommuteEditTimePage
    {
        #region Events

        /// <summary>
        /// Forwarded straight to the picker's Tap, so the picker is the sender.
        /// </summary>
        public event EventHandler<GestureEventArgs> TimeToPickerTapped
        {
            add { TimeToPicker.Tap += value; }
            remove { TimeToPicker.Tap -= value; }
        }

        public event EventHandler<GestureEventArgs> TimeBackPickerTapped
        {
            add { TimeBackPicker.Tap += value; }
            remove { TimeBackPicker.Tap -= value; }
        }

        public event EventHandler<DateTimeValueChangedEventArgs> TimeToValueChanged
        {
            add { TimeToPicker.ValueChanged += value; }
            remove { TimeToPicker.ValueChanged -= value; }
        }

        public event EventHandler<DateTimeValueChangedEventArgs> TimeBackValueChanged
        {
            add { TimeBackPicker.ValueChanged += value; }
            remove { TimeBackPicker.ValueChanged -= value; }
        }
        public event RoutedEventHandler GoingBackCheckBoxClick
        {
            add { BackEnabledCheckBox.Click += value; }
            remove { BackEnabledCheckBox.Click -= value; }
        }
        #endregion

        #region Properties

        public bool GoingBackCheckBoxChecked
        {
            // Reads IsChecked.Value, so the check box must hold true or false, not null, whenever
            // this is read; UpdateItems relies on the same.
            get { return BackEnabledCheckBox.IsChecked.Value; }
            set { BackEnabledCheckBox.IsChecked = value; }
        }

        #endregion

        #region Constructor
        public CommuteEditTimePage()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods

        public void UpdateItems(CommuteEditInfo commuteEditInfo)
        {
            // Value and ShownValue are set together so the picker's value and its displayed text
            // stay in step.
            TimeToPicker.Value = commuteEditInfo.ToTime;
            // Example: a ToTime of 8:30 shows in the current culture's short time form, such as
            // "8:30 AM" under en-US; a null ToTime shows "--:--".
            TimeToPicker.ShownValue = commuteEditInfo.ToTime.HasValue ? commuteEditInfo.ToTime.Value.ToShortTimeString() : "--:--";
            TimeBackPicker.Value = commuteEditInfo.BackTime;
            TimeBackPicker.ShownValue = commuteEditInfo.BackTime.HasValue ? commuteEditInfo.BackTime.Value.ToShortTimeString() : "--:--";
            // The return picker's enabled state follows the check box only as it stands when
            // UpdateItems runs.
            TimeBackPicker.IsEnabled = BackEnabledCheckBox.IsChecked.Value;
        }
        #endregion

        #region Event Handlers

        private void OnLearnMoreLinkClicked(object sender, RoutedEventArgs e)
        {
        }

        #endregion
    }
}
