/*
 * Exposes two commands for starting a creation: one opens the recorder and one opens the camera
 * roll. Both go through the injected navigation service, and the view model keeps no other state.
 */
using System.Windows.Input;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ViewModels.Base;

namespace Telnezo.ViewModels
{
    public class CreateOptionViewModel : VMBasePage
    {
        private INavigationService navService;

        private DelegateCommand cameraCommand;
        private DelegateCommand rollCommand;

        public CreateOptionViewModel(INavigationService navService)
        {
            this.navService = navService;

            this.cameraCommand = new DelegateCommand(this.CameraCommandExecute);
            this.rollCommand = new DelegateCommand(this.RollCommandExecute);
        }

        public ICommand CameraCommand
        {
            get { return this.cameraCommand; }
        }

        public ICommand RollCommand
        {
            get { return this.rollCommand; }
        }

        private void CameraCommandExecute()
        {
            this.navService.NavigateToRecorder(false);
        }

        private void RollCommandExecute()
        {
            this.navService.NavigateToCameraRoll();
        }
    }
}
