/*
 * Backs the password entry screen used by the upload form. The bound Password property is sent to
 * NewUploadViewModel as a NewVideoPassword message on the default messenger, and then the screen
 * navigates back. ClearFields empties the field between uses.
 */
namespace Valraria.ViewModel
{
    using System.Windows.Controls;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using Valraria.InfraStructure.Utilities;
    using Valraria.InfraStructure.Utilities.Settings;
    using Valraria.InfraStructure.ValrariaApi.Authentication;

    public class PasswordViewModel : ViewModelBase
    {
        public const string PasswordPropertyName = "Password";

        private string password = "";

        public PasswordViewModel()
        {
            this.SaveCommand = new RelayCommand(() => SavePassword());
        }

        /// <summary>
        /// Sends the entered password to the new upload form and goes back.
        /// </summary>
        private void SavePassword()
        {
            // The message carries the password value that is current at the moment of saving.
            var msg = new NewUploadViewModel.NewVideoPassword() {
                Password = this.Password
            };

            // The message is sent before GoBack, so the receiver gets the password as the previous
            // page returns.
            Messenger.Default.Send<NewUploadViewModel.NewVideoPassword>(msg);
            ViewHandler.GoBack();
        }

        public void ClearFields()
        {
            this.Password = "";
        }

        /// <summary>
        /// Gets the save password command
        /// </summary>
        public RelayCommand SaveCommand
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets or sets the password
        /// </summary>
        public string Password
        {
            get
            {
                return this.password;
            }

            set
            {
                // Assigning the same value returns early, so no redundant change notice is raised.
                if (this.password == value)
                {
                    return;
                }

                this.password = value;
                this.RaisePropertyChanged(PasswordPropertyName);
            }
        }
    }
}
