/*
 * Gives a view three commands, and each one opens a web page in the system browser. Each command
 * looks up its URL in the resources service by key when it runs, then passes it through
 * OpenBrowser to the system interaction service. Apart from the two injected services and the
 * commands, no state is kept.
 */
using System.Windows.Input;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Common.ServicesDefinition.SystemInteraction;

namespace Telnezo.Common.ViewModels
{
    public class InformationViewModel : VMBase
    {
        IResourcesService resourcesService;
        ISystemInteractionService sysService;

        DelegateCommand privacyCommand;
        DelegateCommand termsCommand;
        DelegateCommand copyrightCommand;

        public ICommand PrivacyCommand
        {
            get
            {
                return this.privacyCommand;
            }
        }
        public ICommand TermsCommand
        {
            get
            {
                return this.termsCommand;
            }
        }
        public ICommand CopyrightCommand
        {
            get
            {
                return this.copyrightCommand;
            }
        }

        /// <summary>
        /// The commands are created once here, so the getters hand out the same instances each
        /// time. Both services must be set before any command can run.
        /// </summary>
        public InformationViewModel(IResourcesService resourcesService, ISystemInteractionService sysService)
        {
            this.resourcesService = resourcesService;
            this.sysService = sysService;
            this.privacyCommand = new DelegateCommand(PrivacyCommandExecute);
            this.termsCommand = new DelegateCommand(TermsCommandExecute);
            this.copyrightCommand = new DelegateCommand(CopyrightCommandExecute);
        }

        private void PrivacyCommandExecute()
        {
            // The link is fetched on each run rather than cached, so it reflects whatever the
            // resources service returns at that moment.
            this.OpenBrowser(this.resourcesService.GetResourceKeyContent("InformationPrivacyLink"));
        }
        private void TermsCommandExecute()
        {
            this.OpenBrowser(this.resourcesService.GetResourceKeyContent("InformationTermsLink"));
        }
        private void CopyrightCommandExecute()
        {
            this.OpenBrowser(this.resourcesService.GetResourceKeyContent("InformationCopyrightLink"));
        }

        /// <summary>
        /// All three commands send their URL through this one method to the system interaction
        /// service.
        /// </summary>
        private void OpenBrowser(string url)
        {
            this.sysService.LaunchUri(url);
        }
    }
}
