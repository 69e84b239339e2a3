/*
 * Gives login-response handling access to the app-wide logins view model and its stored logins.
 */
using telneLia.Controller;
using telneLia.Model;
using Windows.UI.Xaml.Markup;

namespace telneLia.ViewModel
{
    class ProcessLoginResponseViewModel
    {
        public LoginsViewModel dataContext;

        public ProcessLoginResponseViewModel()
        {
            // Shares the instance held by App rather than opening a second database context.
            dataContext = App.LoginsVM;
        }

        public void addNewLogin()
        {
            
        }


    }
}
