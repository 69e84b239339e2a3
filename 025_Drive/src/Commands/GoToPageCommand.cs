/*
 * Command that navigates to the address passed as its string parameter; it always reports itself
 * executable.
 */
using System;
using System.Windows.Input;
using Drive.FrameworkExtensions;
using Drive.Services.Interfaces;

namespace Drive.Commands
{
    public class GoToPageCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // A parameter that is not a string becomes null before it is passed to
            // NavigationHelper.Navigate.
            string url = parameter as string;
            NavigationHelper.Navigate(url);
        }
    }
}
