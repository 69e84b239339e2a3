/*
 * Gives a view two commands. One opens a mail composer addressed to the support contact, and the
 * other opens the support web page. Each looks up its target in the resources service by key when
 * it runs and hands it to the system interaction service.
 */
using System.Windows.Input;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Common.ServicesDefinition.Resources;
using Telnezo.Common.ServicesDefinition.SystemInteraction;

namespace Telnezo.Common.ViewModels
{
    public class SupportViewModel : VMBase
    {
        IResourcesService resourcesService;
        ISystemInteractionService sysService;

        DelegateCommand mailCommand;
        DelegateCommand webPageCommand;

        public ICommand MailCommand
        {
            get
            {
                return this.mailCommand;
            }
        }
        public ICommand WebPageCommand
        {
            get
            {
                return this.webPageCommand;
            }
        }

        public SupportViewModel(IResourcesService resourcesService, ISystemInteractionService sysService)
        {
            this.resourcesService = resourcesService;
            this.sysService = sysService;
            this.mailCommand = new DelegateCommand(MailCommandExecute);
            this.webPageCommand = new DelegateCommand(WebPageCommandExecute);
        }

        private void MailCommandExecute()
        {
            // The address is read from resources on each run, so it follows whatever the resources
            // service returns.
            this.OpenEmailCoposer(this.resourcesService.GetResourceKeyContent("SupportContactEmail"));
        }
        private void WebPageCommandExecute()
        {
            this.OpenBrowser(this.resourcesService.GetResourceKeyContent("SupportWebPageLink"));
        }

        private void OpenBrowser(string url)
        {
            this.sysService.LaunchUri(url);
        }
        /// <summary>
        /// The argument is the recipient address that the system interaction service passes to the
        /// mail composer.
        /// </summary>
        private void OpenEmailCoposer(string email)
        {
            this.sysService.LaunchMail(email);
        }
    }
}
