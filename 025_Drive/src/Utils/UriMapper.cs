/*
 * Redirects every app navigation that a protocol handler recognizes to the page the app should
 * show, and records the final URI in the application model. The target page is chosen by a fixed
 * precedence. Unrecognized parameters go to the error page; otherwise access, disk state and the
 * first-run steps are checked in order. Only when all of these pass does the view parameter select
 * the destination page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Navigation;
using Drive.Model;
using Drive.Model.Interfaces;
using Drive.ProtocolHandlers;
using Drive.Services.Interfaces;
using Drive.NoA;

namespace Drive.Utils
{
    public class UriMapper : UriMapperBase
    {
        readonly IAppSettingsService appSettings;
        readonly IApplicationModel appModel;
        readonly IGuidanceSettingsService guidanceService;
        readonly INoAService noAService;
        readonly ILicenseService licenseService;
        readonly IMyRouteAvailabilityService myRouteAvailability;

        /// <summary>
        /// Takes its dependencies from the global service container and the model singleton; the
        /// public constructor lets them be supplied directly.
        /// </summary>
        internal UriMapper()
            : this(ApplicationContext.Services.AppSettings, ApplicationModel.Instance,
            ApplicationContext.Services.GuidanceSettings, ApplicationContext.Services.NoAService,
            ApplicationContext.Services.LicenseService, ApplicationContext.Services.MyRouteAvailability)
        { }

        public UriMapper(IAppSettingsService appSettings, IApplicationModel appModel, IGuidanceSettingsService guidanceSettings,
            INoAService noAService, ILicenseService licenseService, IMyRouteAvailabilityService myRouteAvailability)
        {
            this.appSettings = appSettings;
            this.appModel = appModel;
            this.guidanceService = guidanceSettings;
            this.noAService = noAService;
            this.licenseService = licenseService;
            this.myRouteAvailability = myRouteAvailability;
        }

        public override Uri MapUri(Uri uri)
        {
            // URIs that no handler claims pass through unchanged.
            IProtocolHandler protocolHandler = ProtocolManager.GetProtocolHandler(uri.OriginalString);
            if (protocolHandler != null)
            {
                uri = GetDefaultPageUri(protocolHandler);
            }
            // Recorded for mapped and unmapped URIs alike.
            appModel.CurrentPageUri = uri;
            return uri;
        }

        public Uri GetDefaultPageUri(IProtocolHandler protocolHandler)
        {
            string targetUri;

            IDictionary<string, string> parameters;
            // The recognized parameters are returned and the leftovers come out through
            // parameters; only the recognized ones are carried forward to the target page.
            IDictionary<string, string> recognizedParameters = protocolHandler.TryParseParameters(out parameters);
            // Any leftover parameter takes precedence over every other check, and the error page
            // receives exactly those parameters.
            if (parameters.Any())
            {
                targetUri = "/Pages/ErrorPage.xaml";
                targetUri += UriParamHelper.ToQueryString(parameters);
            }
            else
            {
                // Order matters: each branch assumes the ones above passed. The first-run pages
                // therefore appear in sequence: welcome, license, sign-in, voice installation,
                // then the MyRoute steps.
                if (!LicenseHelper.IsDeviceAccessible(licenseService))
                {
                    targetUri = "/Pages/DeviceAccessDeniedPage.xaml";
                }
                else if (appModel.AppInitializationState == AppInitializationState.ErrorDiskFull)
                {
                    targetUri = "/Pages/DiskFullErrorPage.xaml";
                }
                else if (!appSettings.TermsAndConditionsAccepted)
                {
                    targetUri = "/Pages/FTU/WelcomePage.xaml";
                }
                else if (!appSettings.FTUNavigationLicenseShown)
                {
                    targetUri = "/Pages/FTU/LicensePage.xaml";
                }
                else if (!appSettings.FTUSignInPageShown && !appSettings.FTUVoiceDownloadDone && !noAService.IsSignedIn)
                {
                    // Sign-in is skipped once the page has been shown, once the voice download is
                    // done, or when the user is already signed in. For example, a user who is
                    // already signed in on first run goes straight to voice installation.
                    targetUri = "/Pages/FTU/SignInPage.xaml";
                }
                else if (!appSettings.FTUVoiceDownloadDone)
                {
                    targetUri = "/Pages/FTU/VoiceInstallationPage.xaml";
                }
                else if (guidanceService.NeedsWorkaroundVoiceUpdate)
                {
                    targetUri = "/Pages/FTU/VoiceReinstallationPage.xaml";
                }
                else if (myRouteAvailability.IsSupported && !appSettings.MyRouteFTUIntroDone)
                {
                    // The three MyRoute steps apply only where MyRoute is supported; elsewhere
                    // they are never shown.
                    targetUri = "/Pages/FTU/MyRouteIntroPage.xaml";
                }
                else if (myRouteAvailability.IsSupported && !appSettings.MyRouteFTUSetupDone)
                {
                    targetUri = "/Pages/FTU/MyRouteSetupPage.xaml";
                }
                else if (myRouteAvailability.IsSupported && appSettings.MyRouteFTUSetupDone && !appSettings.MyRouteFTUPinToStartDone) 
                {
                    targetUri = "/Pages/FTU/MyRoutePinToStartPage.xaml";
                }
                else if (recognizedParameters["view"] == "preview")
                {
                    // The preview view forces a route calculation by adding a flag that ends up in
                    // the target query string.
                    recognizedParameters.Add("forceRouteCalculation", "true");
                    targetUri = "/Pages/RoutePlannerPage.xaml";
                }
                else if (recognizedParameters["view"] == "myroute")
                {
                    if (myRouteAvailability.CanStartCommuting)
                    {
                        targetUri = "/Pages/CommuteListPage.xaml";
                    }
                    else
                    {
                        targetUri = "/Pages/CommuteErrorPage.xaml";
                    }
                }
                else if (recognizedParameters["view"] == "mycarlocation")
                {
                    targetUri = "/Pages/MyCarLocationPage.xaml";
                }
                else
                {
                    targetUri = "/Pages/NavigationPage.xaml";
                }

                // Only the recognized parameters reach the page, including any flag added above.
                targetUri += UriParamHelper.ToQueryString(recognizedParameters);
            }

            return new Uri(targetUri, UriKind.Relative);
        }
    }
}
