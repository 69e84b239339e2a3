using System.Diagnostics;
using Nokia.Graphics.Imaging;
using Windows.Foundation;

namespace Nokia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Filter based on the Nokia vibrance and hue saturation filters for 
    /// enabling the possibility to desaturate and vibrate the images.
    /// </summary>
    internal class CSVibranceFilter : IFilter
    {
		/// <summary>
		/// Multiplier applied to positive levels before they reach the vibrance filter.
		/// </summary>
		private const double VibranceScalingFactor = 1.6;  // so that vibrance adjusted in 1/99 range matches brightness adjustments
        /// <summary>
        /// If value is in range -100 .. 0
        ///   vibrance turned off and desaturaiton takes place.
        /// If value is in range 0 .. 100
        ///   vibrance turned on and desaturation turned off
        /// </summary>
        private double _level;
        private readonly VibranceFilter _vibranceFilter;
        private readonly HueSaturationFilter _deSaturationFilter;
        private IFilter _activeFilter;

        /// <summary>
        /// Gets or sets the desaturation/vibration level
        /// </summary>
        public double Level
        {
            get
            {
                return _level;
            }

            set
            {
                // Exact comparison skips a refresh when the value is unchanged.
                if (_level != value)
                {
                    _level = value;
                    UpdateLevel();
                }
            }
        }

        public CSVibranceFilter()
        {
            _vibranceFilter = new VibranceFilter { Level = 0.0 };
            _deSaturationFilter = new HueSaturationFilter { Saturation = 0.0 };
            _activeFilter = _vibranceFilter;
        }

        /// <summary>
        /// Only one filter is active at a time; the inactive one is reset to neutral so switching
        /// back does not carry over old settings.
        /// </summary>
        private void UpdateLevel()
        {
            // Zero counts as vibrance, matching the constructor default.
            if (Level >= 0.0)
            {
                // vibrance enabled
                _vibranceFilter.Level = Level * VibranceScalingFactor;
                _deSaturationFilter.Saturation = 0.0;
                _activeFilter = _vibranceFilter;
            }
            else
            {
                // desaturation
                _vibranceFilter.Level = 0.0;
                // Negative levels go straight to the saturation filter unscaled.
                _deSaturationFilter.Saturation = Level;
                _activeFilter = _deSaturationFilter;
            }
        }

        /// <summary>
        /// All filter calls go to whichever filter is active, so Level must be set before preparing
        /// or applying.
        /// </summary>
        public IAsyncAction PrepareAsync()
        {
            return _activeFilter.PrepareAsync();
        }

        public void Apply(IFilterEffect filterEffect)
        {
            Debug.Assert(_activeFilter != null);
            _activeFilter.Apply(filterEffect);
        }

        public bool Lock(RenderRequest renderRequest)
        {
            return _activeFilter.Lock(renderRequest);
        }
    }
}
