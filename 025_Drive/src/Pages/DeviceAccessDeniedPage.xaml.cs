/*
 * Shows an access-denied message with an optional upgrade button. Callers set the text and the
 * button's visibility, and they subscribe to button clicks through a forwarding event.
 */
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using System.Windows;
using System.Windows.Controls;

namespace Drive.Pages
{
  public partial class DeviceAccessDeniedPage : ApplicationPage, IDeviceAccessDeniedPage
  {
    public event RoutedEventHandler UpgradeButtonClick
    {
      add
      {
        UpgradeButton.Click += value;
      }

      remove
      {
        UpgradeButton.Click -= value;
      }
    }

    public DeviceAccessDeniedPage()
    {
      InitializeComponent();
    }

    public void SetMessageText(string message)
    {
      MessageText.Text = message;
    }

    public void SetUpgradeButtonVisibility(bool isVisible)
    {
      // The button is collapsed rather than hidden, so when it is off it takes no layout space.
      UpgradeButton.Visibility = (isVisible ? Visibility.Visible : Visibility.Collapsed);
    }
  }
}
