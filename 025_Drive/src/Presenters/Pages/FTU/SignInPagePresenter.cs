using Drive.FrameworkExtensions;
using Drive.NoA;
using Drive.Pages.Interfaces.FTU;
using Drive.Services;

namespace Drive.Presenters.Pages.FTU
{
    /// <summary>
    /// The first run's sign-in page: signs in to the account (its favourites and commutes are synced
    /// with it); Next, signed in or not, records the page as shown and goes on to the next step.
    /// </summary>
    public class SignInPagePresenter : ApplicationPagePresenter
    {
        public override void Setup(IPage page)
        {
            var signInPage = (ISignInPage)page;
            INoAService noa = ApplicationContext.Services.NoAService;
            signInPage.PageTitleText = ApplicationService.ProductNameCapital;
            signInPage.NavigatedTo += (s, e) =>
            {
                if (noa.IsSignedIn)
                    signInPage.SetSignedInState(noa.AccountId);
                else
                    signInPage.SetSignedOutState();
            };
            noa.SignInSucceeded += account => signInPage.SetSignedInState(account.AccountId);
            signInPage.SignInButtonClick += (s, e) =>
            {
                if (ApplicationContext.Services.AppSettings.Online)
                    noa.SignIn(false, false);
                else
                    signInPage.ShowGoOnlineDialog(() => noa.SignIn(false, false));
            };
            signInPage.NextButtonClick += (s, e) =>
            {
                ApplicationContext.Services.AppSettings.FTUSignInPageShown = true;
                NavigationHelper.NavigateToDefault(signInPage.Uri);
                NavigationHelper.RemoveBackEntry();
            };
        }
    }
}
