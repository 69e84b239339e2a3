/*
 * Settings page for traffic flow updates. A picker offers polling intervals from 5 to 30 minutes,
 * preselected from the stored setting, and a change made in the picker is written back in ticks.
 * Orientation changes and toggling the switch keep the scrollable container's layout in step.
 */
using Drive.Pages.MapOptions.Interfaces;
using System;
using System.Linq;
using Drive.FrameworkExtensions;
using ContentType = Nokia.Maps.OneWorld.Flows.ContentType;
using TrafficFlow = Nokia.Maps.OneWorld.Flows.TrafficFlow;

namespace Drive.Pages.MapOptions
{
    public partial class TrafficFlowsSettingsPage : ApplicationPage, ITrafficFlowsSettingsPage
    {
        readonly Services.Interfaces.ITrafficSettingsService trafficSettings;

        public TrafficFlowsSettingsPage()
        {
            trafficSettings = ApplicationContext.Services.TrafficSettings;
            InitializeComponent();
            InitUpdateIntervalPicker();
            InitScrollableContainer();
        }

        private void InitUpdateIntervalPicker()
        {
            const int itemCountForSmallView = 20;

            UpdateIntervalPicker.SetValue(Controls.Toolkit.ListPicker.ItemCountThresholdProperty, itemCountForSmallView);

            var delays = new int[6];
            for (int i = 0; i < delays.Length; i++)
            {
                // Yields 5, 10, 15, 20, 25 and 30 minutes: i = 0 gives 5 and i = 5 gives 30.
                delays[i] = i * 5 + 5;
            }
            UpdateIntervalPicker.ItemsSource = delays;

            var currentPollingInterval = TimeSpan.FromTicks(trafficSettings.PollingInterval);
            // Stored ticks are converted and truncated to whole minutes. A value not in the list,
            // such as 7 minutes, selects the 5-minute entry without changing the stored setting.
            var currentPollingIntervalMinutes = (int) currentPollingInterval.TotalMinutes;
            UpdateIntervalPicker.SelectedItem = delays.Contains(currentPollingIntervalMinutes)
                ? currentPollingIntervalMinutes
                : delays[0];
        }

        private void OnUpdateIntervalChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only a change from one item to another is saved; an event with no added item or no
            // removed item is ignored.
            if (e.AddedItems.Count == 0 || e.RemovedItems.Count == 0)
            {
                return;
            }

            var newPollingIntervalInMinutes = (int) e.AddedItems[0];
            var newPollingInterval = TimeSpan.FromMinutes(newPollingIntervalInMinutes);
            trafficSettings.PollingInterval = newPollingInterval.Ticks;
        }

        private void InitScrollableContainer()
        {
            OrientationChanged += (s, e) => ScrollableContainer.Orientation = e.Orientation;
            Switch.Checked += (s, e) => ScrollableContainer.UpdateScrollButtons();
            Switch.Unchecked += (s, e) => ScrollableContainer.UpdateScrollButtons();
        }
    }
}
