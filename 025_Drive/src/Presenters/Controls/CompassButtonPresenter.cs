/*
 * Keeps a compass button's north-up indicator in step with the guidance settings, on top of the
 * shared image-button presenter behaviour. Start shows the current value and subscribes, and Stop
 * unsubscribes. The settings service is read once, in the constructor.
 */
using System;
using Drive.Controls.Interfaces;
using Drive.Presenters.Controls.Interfaces;
using Drive.Services.Interfaces;

namespace Drive.Presenters.Controls
{
    public class CompassButtonPresenter : SimpleImageButtonPresenter, ICompassButtonPresenter
    {
        private readonly ICompassButton compassButton;
        private readonly IGuidanceSettingsService guidanceSettings;

        public CompassButtonPresenter(ICompassButton control)
            : base(control)
        {
            compassButton = control;
            guidanceSettings = ApplicationContext.Services.GuidanceSettings;
        }

        public override void Start()
        {
            base.Start();
            compassButton.IsNorthUp = guidanceSettings.NorthUpTracking;
            SubscribeToEvents();
        }

        public override void Stop()
        {
            base.Stop();
            UnSubscribeFromEvents();
        }

        private void SubscribeToEvents()
        {
            // Removing the handler first means that calling Start twice still leaves only one
            // handler, so a single settings change never updates the button twice.
            UnSubscribeFromEvents();
            guidanceSettings.GuidanceSettingsChanged += OnGuidanceSettingsChanged;
        }

        private void UnSubscribeFromEvents()
        {
            guidanceSettings.GuidanceSettingsChanged -= OnGuidanceSettingsChanged;
        }

        /// <summary>
        /// Forwards the day-mode flag to the compass button itself.
        /// </summary>
        protected override void OnIsDayModeChanged(bool isDayMode)
        {
            compassButton.IsDayMode = isDayMode;
        }

        private void OnGuidanceSettingsChanged(object sender, EventArgs e)
        {
            compassButton.IsNorthUp = guidanceSettings.NorthUpTracking;
        }
    }
}
