using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Pages.Interfaces;
using Drive.Services.Interfaces;
using Drive.Utils;

namespace Drive.Presenters.Pages
{
    /// <summary>
    /// Names the phone's place, picked as the commute's start or end: OK takes it, under the name typed
    /// (else its address), into the model's CommuteEditInfo; the location button picks another place.
    /// </summary>
    public class CommuteEditLocationPagePresenter : ApplicationPagePresenter
    {
        private ICommuteEditLocationPage locationPage;
        private CommuteEditInfo commuteEditInfo;
        private Destination location;

        public override void Setup(IPage page)
        {
            locationPage = (ICommuteEditLocationPage)page;
            locationPage.NavigatedTo += OnNavigatedTo;
            locationPage.NameTextBoxKeyUp += OnNameTextBoxKeyUp;
            locationPage.OkButtonClick += OnOkButtonClicked;
            locationPage.LocationButtonClick += OnLocationButtonClicked;
        }

        private async void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            commuteEditInfo = ApplicationModel.Instance.CommuteEditInfo;
            if (location != null)
                return;
            bool isStartPoint = commuteEditInfo.CurrentEditState == CommuteEditInfo.EditState.StartPoint;
            locationPage.UpdateItems(null, isStartPoint);
            locationPage.LocationButtonEnabled = false;

            var position = ApplicationContext.Services.Positioning.Position;
            if (position == null || position.IsUnknown)
                return;
            location = await ApplicationContext.Services.FavoritesService.GetLocationAtAsync(position);
            locationPage.UpdateItems(location, isStartPoint, true);
            locationPage.LocationButtonEnabled = true;
        }

        private void OnNameTextBoxKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                locationPage.CloseSoftwareKeyboard();
        }

        private void OnOkButtonClicked(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(locationPage.NameText))
                location.CustomTitle = locationPage.NameText.Trim();
            commuteEditInfo.SetEditedPoint(location, true);
            NavigationHelper.PopToPage("/Pages/CommuteEditPage.xaml");
        }

        private void OnLocationButtonClicked(object sender, RoutedEventArgs e)
        {
            NavigationHelper.PopToPage("/Pages/CommuteEditLocationPickerPage.xaml");
        }
    }
}
