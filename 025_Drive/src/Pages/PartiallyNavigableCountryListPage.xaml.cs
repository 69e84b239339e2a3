/*
 * Page view that shows a list of country names handed in by a presenter through
 * IPartiallyNavigableCountryListPage.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;

namespace Drive.Pages
{
    public partial class PartiallyNavigableCountryListPage : ApplicationPage, IPartiallyNavigableCountryListPage
    {
        public PartiallyNavigableCountryListPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Appends one text block per name in the order given, using the application font resource
        /// looked up once before the loop; a second call adds to the existing blocks rather than
        /// replacing them.
        /// </summary>
        public void SetCountryList(IEnumerable<string> countryList)
        {
            FontFamily fontFamily = AppResources.Get<FontFamily>("UI_Application_FontFamily");
            foreach (string country in countryList)
            {
                var block = new TextBlock()
                {
                    Text = country,
                    Margin = new Thickness(0, 0, 0, 12),
                    FontSize = 37,
                    FontFamily = fontFamily
                };
                CountryContainer.Children.Add(block);
            }
        }
    }
}
