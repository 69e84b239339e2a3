using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;

namespace Drive.Presenters.Pages
{
    /// <summary>
    /// The car location's introduction: OK goes on to the car's location, and with "don't show
    /// again" checked the drawer opens that directly from then on.
    /// </summary>
    public class MyCarLocationInfoPagePresenter : ApplicationPagePresenter
    {
        public override void Setup(IPage page)
        {
            var infoPage = (IMyCarLocationInfoPage)page;
            infoPage.OkButtonClick += (s, e) =>
            {
                ApplicationContext.Services.AppSettings.MyCarLocationInfoShown = infoPage.IsDontShowAgainChecked;
                NavigationHelper.Navigate("/Pages/MyCarLocationPage.xaml");
                NavigationHelper.RemoveBackEntry();
            };
        }
    }
}
