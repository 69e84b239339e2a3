/*
 * Each time the page is shown, it looks for an installed package whose product ID matches TMD_GUID
 * and launches it. If no package is found, it hands a store navigation URI to the system launcher.
 * The isLaunched flag carries success across navigations, and leaving the page terminates the
 * application.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Switch2Settings.Resources;
using Windows.ApplicationModel;
using Windows.Phone.Management.Deployment;
using Windows.Storage;
using Windows.System;

namespace Switch2Settings
{
    public partial class MainPage : PhoneApplicationPage
    {
        public MainPage()
        {
            InitializeComponent();
        }

        const string TMD_GUID = "{DC08943B-7B3D-4EE5-AA3C-30F1A826AF02}";

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            LaunchTmDOrStore();
        }

        /// <summary>
        /// Once this is true, later navigations skip both the package search and the URI fallback,
        /// so nothing further happens.
        /// </summary>
        bool isLaunched = false;
        async void LaunchTmDOrStore()
        {

            if (!isLaunched)
            {
                try
                {
                    Package p = null;
                    var pkgs = InstallationManager.FindPackages();
                    foreach(var pkg in pkgs)
                    {
                        // An error reading one package's ID is ignored, so the search continues
                        // with the next package.
                        try
                        {
                            string tid = pkg.Id.ProductId;
                            // Case is ignored, so a lowercase product ID still matches the
                            // uppercase constant.
                            if (tid.Equals(TMD_GUID, StringComparison.OrdinalIgnoreCase))
                            {
                                p = pkg;
                                break;
                            }
                        }
                        catch (Exception ex) { }
                    }

                    if (p != null)
                    {
                        p.Launch("");
                        isLaunched = true;
                    }
                }
                catch (Exception ex)
                {

                }
            }

            // This is reached when no package matched, or when finding or launching it threw.
            if (!isLaunched)
            {
                //Last ditch effort to open TMD:
                await Launcher.LaunchUriAsync(new Uri("zune:navigate?appid=appdc08943b-7b3d-4ee5-aa3c-30f1a826af02"));
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            Application.Current.Terminate();
        }
    }
}
