using System;
using Drive.Controls.Interfaces;
using Drive.Services.Interfaces;

namespace Drive.Presenters.Controls
{
    /// <summary>
    /// Keeps an image button's day or night look in step with the map's.
    /// </summary>
    public class SimpleImageButtonPresenter
    {
        private readonly ISimpleImageButton button;
        private readonly IMapSettingsService mapSettings;

        public SimpleImageButtonPresenter(ISimpleImageButton button)
        {
            this.button = button;
            mapSettings = ApplicationContext.Services.MapSettings;
        }

        public virtual void Start()
        {
            mapSettings.MapSettingsChanged -= OnMapSettingsChanged;
            mapSettings.MapSettingsChanged += OnMapSettingsChanged;
            OnIsDayModeChanged(mapSettings.DayMode);
        }

        public virtual void Stop()
        {
            mapSettings.MapSettingsChanged -= OnMapSettingsChanged;
        }

        protected virtual void OnIsDayModeChanged(bool isDayMode)
        {
            button.IsDayMode = isDayMode;
        }

        private void OnMapSettingsChanged(object sender, EventArgs e)
        {
            OnIsDayModeChanged(mapSettings.DayMode);
        }
    }
}
