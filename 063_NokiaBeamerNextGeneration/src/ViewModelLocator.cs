using Nokia.Beamer.NextGeneration.ViewModels;

namespace Nokia.Beamer.NextGeneration
{
    /// <summary>
    /// This class contains references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// The locator builds one instance of each view model up front; bindings share these
        /// instances for the life of the locator.
        /// </summary>
        public HomeViewModel HomeViewModel { get; set; }

        public ShareViewModel ShareViewModel { get; set; }

        public SettingsViewModel SettingsViewModel { get; set; }

        public HelpViewModel HelpViewModel { get; set; }

        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            this.HomeViewModel = new HomeViewModel();
            this.ShareViewModel = new ShareViewModel();
            this.SettingsViewModel = new SettingsViewModel();
            // HelpViewModel is created here without its accelerometer; the sensor starts only when
            // StartShakeTestCommand runs.
            this.HelpViewModel = new HelpViewModel();
        }
    }
}
