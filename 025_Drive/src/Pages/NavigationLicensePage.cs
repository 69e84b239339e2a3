/*
 * Shows the navigation license status. IsGlobalLicense picks the title and rebuilds the
 * description, IsUpgradePossible shows or hides the upgrade text and button, and SetCountryList
 * fills a panel with one text line per licensed country. The description may embed a hyperlink
 * whose clicks surface as LinkClick.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Utils;

namespace Drive.Pages
{
    public partial class NavigationLicensePage : ApplicationPage, INavigationLicensePage
    {
        #region Events

        /// <summary>
        /// Adding or removing a handler attaches it directly to UpgradeButton.Click, so subscribers
        /// get the button as sender and the routed event arguments.
        /// </summary>
        public event System.Windows.RoutedEventHandler UpgradeButtonClick
        {
            add { this.UpgradeButton.Click += value; }
            remove { this.UpgradeButton.Click -= value; }
        }

        public event EventHandler LinkClick;

        #endregion

        /// <summary>
        /// Setting this also calls SetupDescription, so any description built earlier is replaced
        /// to match the license type.
        /// </summary>
        public bool IsGlobalLicense
        {
            set
            {
                string title = string.Empty;
                if (value)
                {
                    title = StringResources.wp_drive_settings_NavigationLicense_text_5;
                }
                else
                {
                    title = StringResources.wp_drive_settings_licence_status_1;
                }

                this.PageTitleTextblock.Text = title;

                SetupDescription(value);
            }
        }

        public bool IsUpgradePossible
        {
            set
            {
                var visibility = (value == true) ? Visibility.Visible : Visibility.Collapsed;
                this.UpgradeText.Visibility = visibility;
                this.UpgradeButton.Visibility = visibility;
            }
        }

        public NavigationLicensePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears the panel first, so each call replaces the previous list; an empty sequence
        /// leaves it empty, and a null sequence throws in the foreach. Each country code is shown
        /// as the name CountryHelper returns for it.
        /// </summary>
        public void SetCountryList(IEnumerable<string> licensedCountries)
        {
            this.CountryContainer.Children.Clear();

            FontFamily resourceFontFamily = AppResources.Get<FontFamily>("UI_Application_FontFamily");

            foreach (var cn in licensedCountries)
            {
                var tb = new TextBlock()
                            {
                                Text = Drive.Utils.CountryHelper.GetCountryByCountryCode(cn),
                                Margin = new Thickness(0, 0, 0, 12),
                                FontSize = 37.0,
                                FontFamily = resourceFontFamily
                            };
                this.CountryContainer.Children.Add(tb);
            }
        }

        /// <summary>
        /// For a global license the localized text is split at its first "{0}" and a hyperlink is
        /// put in its place. Example: "See {0} here" gives index 4, so "See " goes before the link
        /// and " here" after it.
        /// </summary>
        public void SetupDescription(bool isGlobalLicense)
        {
            var p = new Paragraph();

            if (isGlobalLicense)
            {
                var text = StringResources.WP_Drive_Licence_counties_Description_settings;
                var index = text.IndexOf("{0}");

                // The placeholder must be after the first character: when it is missing (-1) or at
                // position 0, the whole string, "{0}" included, is shown as plain text without a
                // link.
                if (index > 0)
                {
                    var foregroundResource = AppResources.Get<SolidColorBrush>("UI_Application_Foreground_Brush");
                    var foregroundMouseOverResource = AppResources.Get<SolidColorBrush>("UI_Application_Subtle_Brush");

                    var countiesLink = new Hyperlink()
                    {
                        Foreground = foregroundResource,
                        MouseOverForeground = foregroundMouseOverResource,
                    };

                    countiesLink.Inlines.Add(StringResources.WP_Drive_Licence_Subtitle_1);
                    
                    countiesLink.Click += OnLinkClicked;


                    var text1 = text.Substring(0, index);
                    // Adding 3 skips the three characters of "{0}", so the placeholder itself
                    // never appears in the output.
                    var text2 = text.Substring(index + 3);

                    p.Inlines.Add(text1);
                    p.Inlines.Add(countiesLink);
                    p.Inlines.Add(text2);
                }
                else
                {
                    p.Inlines.Add(text);
                }
            }
            else
            {
                p.Inlines.Add(StringResources.wp_drive_settings_licence_1);
            }

            // Clearing before adding keeps exactly one paragraph, even when IsGlobalLicense is set
            // more than once.
            this.DescriptionTextBlock.Blocks.Clear();
            this.DescriptionTextBlock.Blocks.Add(p);
        }

        /// <summary>
        /// Passes the hyperlink as sender and its routed arguments on unchanged, rather than the
        /// page and fresh EventArgs.
        /// </summary>
        private void OnLinkClicked(object sender, RoutedEventArgs e)
        {
            if (LinkClick != null)
            {
                LinkClick(sender, e);
            }
        }
    }
}
