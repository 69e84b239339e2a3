/*
 * Exposes the image quality setting for binding. Reads come from AppSettings.Quality, and writes
 * pass the new value to the service communication before raising a change notification.
 */
namespace Nokia.Beamer.NextGeneration.ViewModels
{
    /// <summary>
    /// View model implementation for a settings page.
    /// </summary>
    public class SettingsViewModel : ViewModelBase
    {
        public SettingsViewModel()
        {
        }

        public AppSettings.QualitySettings SelectedQualitySetting
        {
            get
            {
                return AppSettings.Quality;
            }

            set
            {
                App.ServiceCommunication.SetImageQuality(value);

                // Raised after the call so that bound controls read AppSettings.Quality again.
                NotifyPropertyChanged("SelectedQualitySetting");
            }
        }
    }
}
