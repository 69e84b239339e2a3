/*
 * Exposes the app version as a bindable "Major.Minor" string and an about command for a view to
 * bind to. The version is read once from the resources service in the constructor, so it is not
 * refreshed later.
 */
using Telnezo.Common.ViewModels.Base;
using System;
using System.Windows.Input;
using Telnezo.Common.ServicesDefinition.IsolatedStorage;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Common.Controllers;

namespace Telnezo.Common.ViewModels
{
    public class AboutViewModel : VMBase
    {
        private DelegateCommand aboutCommand;
        private ITransientStateService transientStateService;
        private IResourcesService resourcesService;

        private string appVersion;
        public ICommand AboutCommand
        {
            get { return this.aboutCommand; }

        }

        public string AppVersion 
        {
            get { return this.appVersion; }
            set
            {
                this.appVersion = value;
                // Raising the change lets bound views pick up the version text set in the
                // constructor.
                RaisePropertyChanged("AppVersion");
            }
        }

        public AboutViewModel(ITransientStateService transientStateService, IResourcesService resourcesService)
        {
            this.transientStateService = transientStateService;
            this.resourcesService = resourcesService;
            this.aboutCommand = new DelegateCommand(AboutCommandExecute);

            Version version = this.resourcesService.GetAppVersion();

            this.AppVersion = string.Format("{0}.{1}", version.Major, version.Minor);
        }


        private void AboutCommandExecute()
        {
        }

    }
}
