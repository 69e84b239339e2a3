/*
 * Lets the user choose a time through three selectors (hours, minutes and AM/PM), exposed to the
 * caller as string properties. An application bar carries save and cancel buttons plus matching
 * menu items. Either of each pair raises the page's OkButtonClick or CancelButtonClick with the
 * page as sender. Value stores the chosen time and raises SelectedTimeChanged only when the time
 * actually changes. The caller can also add or remove CommuteTimeSelector controls and set the
 * selectors' flow direction.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Controls.Primitives;
using Microsoft.Phone.Shell;

namespace Drive.Pages
{
    public partial class CommuteEditTimeSelectorPage : ApplicationPage, ICommuteEditTimeSelectorPage
    {
        #region Events
        public event EventHandler OkButtonClick;
        public event EventHandler CancelButtonClick;
        public event EventHandler<SeletedTimeEventArgs> SelectedTimeChanged;

        #endregion

        #region Vars
        /// <summary>
        /// Built by CreateApplicationBar; each icon button has a menu item twin wired to the same
        /// handler.
        /// </summary>
        private ApplicationBarIconButton doneButton;
        private ApplicationBarIconButton cancelButton;
        private ApplicationBarMenuItem doneItem;
        private ApplicationBarMenuItem cancelItem;
        #endregion

        #region Properties

        public string Hours
        {
            get { return HoursSelector.SelectedValue; }
            set { HoursSelector.SelectedValue = value; }
        }

        public string Minutes
        {
            get { return MinutesSelector.SelectedValue; }
            set { MinutesSelector.SelectedValue = value; }
        }

        public string AmPm
        {
            get { return AmPmSelector.SelectedValue; }
            set { AmPmSelector.SelectedValue = value; }
        }
        
        /// <summary>
        /// Read-only: reports the AM/PM selector's current visibility without changing it.
        /// </summary>
        public bool IsAmPmVisible
        {
            get { return AmPmSelector.Visibility == Visibility.Visible; }
        }

        private DateTime? selectedTime;

        public DateTime? Value
        {
            get { return selectedTime; }

            set
            {
                // Nullable comparison: null to null or 8:00 to 8:00 raises nothing, while null to
                // 8:00 or 8:00 to null raises the event once.
                if (selectedTime != value)
                {
                    selectedTime = value;

                    if (SelectedTimeChanged != null)
                    {
                        // The field is updated before the event is raised, so handlers reading
                        // Value see the new time; the args carry it too, possibly null.
                        SelectedTimeChanged(this, new SeletedTimeEventArgs { SelectedTime = value });
                    }
                }
            }
        }
        #endregion

        #region Constructor
        public CommuteEditTimeSelectorPage()
        {
            InitializeComponent();
            // The application bar is built after InitializeComponent so the page's XAML is loaded
            // first.
            CreateApplicationBar();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Added selectors go into ContentPanel; SetFlowDirection does not touch them.
        /// </summary>
        public void AddSelector(CommuteTimeSelector selector) { ContentPanel.Children.Add(selector); }
        public void RemoveSelector(CommuteTimeSelector selector) { ContentPanel.Children.Remove(selector); }

        #endregion

        #region Event Handlers
        private void OnOkButtonClicked(object sender, EventArgs e)
        {
            // Raised with fresh empty args whichever bar element was used, so handlers cannot tell
            // the button from the menu item.
            if (OkButtonClick != null) OkButtonClick(this, new EventArgs());
        }

        private void OnCancelButtonClicked(object sender, EventArgs e)
        {
            if (CancelButtonClick != null) CancelButtonClick(this, new EventArgs());
        }
        #endregion

        #region Private methods

        private void CreateApplicationBar()
        {
            // The bar colours come from AppResources keys, so the theme is set there, not here.
            ApplicationBar = new ApplicationBar
            {
                IsMenuEnabled = true,
                IsVisible = true,
                BackgroundColor = AppResources.Get<Color>("UI_ApplicationBar_Background_Color"),
                ForegroundColor = AppResources.Get<Color>("UI_Application_Foreground_Color")
            };

            doneButton = new ApplicationBarIconButton
            {
                IconUri = new Uri(AppResources.Get<string>("UI_Icon_Save"), UriKind.Relative),
                Text = StringResources.wp7_drive_save_app_bar
            };
            cancelButton = new ApplicationBarIconButton
            {
                IconUri = new Uri(AppResources.Get<string>("UI_Icon_Cancel"), UriKind.Relative),
                Text = StringResources.wp7_drive_cancel_app_bar
            };

            // The menu items repeat the button actions, so both choices are also reachable from
            // the expanded menu.
            doneItem = new ApplicationBarMenuItem
            {
                Text = StringResources.wp7_drive_ftu_done_not
            };
            cancelItem = new ApplicationBarMenuItem
            {
                Text = StringResources.wp7_drive_cancel_app_bar
            };

            // Both done elements share OnOkButtonClicked and both cancel elements share
            // OnCancelButtonClicked, so each click raises its page event exactly once.
            doneButton.Click += OnOkButtonClicked;
            doneItem.Click += OnOkButtonClicked;
            cancelButton.Click += OnCancelButtonClicked;
            cancelItem.Click += OnCancelButtonClicked;

            // The order of adding sets the display order: save before cancel, both in the buttons
            // and in the menu.
            ApplicationBar.Buttons.Add(doneButton);
            ApplicationBar.Buttons.Add(cancelButton);
            ApplicationBar.MenuItems.Add(doneItem);
            ApplicationBar.MenuItems.Add(cancelItem);
        }

        /// <summary>
        /// Applies only to the three built-in selectors, for example for right-to-left languages.
        /// </summary>
        public void SetFlowDirection(FlowDirection flowDirection)
        {
            HoursSelector.FlowDirection = flowDirection;
            MinutesSelector.FlowDirection = flowDirection;
            AmPmSelector.FlowDirection = flowDirection;
        }
      #endregion
    }

    /// <summary>
    /// Carries the new time in a public field; it is null when Value is cleared.
    /// </summary>
    public class SeletedTimeEventArgs : EventArgs
    {
        public DateTime? SelectedTime;
    }
}
