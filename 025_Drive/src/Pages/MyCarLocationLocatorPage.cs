/*
 * Partial page class whose only added code exposes the markup-defined map control through the
 * IRichMap Map property, which is all IMyCarLocationLocatorPage requires of it here, while the
 * constructor just builds the components.
 */
#region

using System.Device.Location;
using System.Windows;
using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.Model;
using Drive.Pages.Interfaces;
using Drive.Presenters.CommonActions;
using Drive.Services;

#endregion

namespace Drive.Pages
{
    public partial class MyCarLocationLocatorPage : IMyCarLocationLocatorPage
    {
        public MyCarLocationLocatorPage()
        {
            this.InitializeComponent();
        }

        public IRichMap Map
        {
            get { return this.MapControl; }
        }
    }
}
