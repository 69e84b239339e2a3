/*
 * Runs as a periodic background task that refreshes the app's live tile with travel times to saved
 * home and work places. OnInvoke first waits for a position fix, then reads the saved ETA
 * parameters and asks HorWETAHelper for each saved place in turn. MakeTileContent turns those
 * results into square and wide tile text. The fields _backContent, _wideBackContent and
 * _isETASuccess carry that text and the outcome back to OnInvoke, which either updates the live
 * tile or falls back to the plain application tile. Each return path calls NotifyComplete.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Windows.Resources;
using System.Windows.Threading;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Scheduler;

using Windows.Devices.Geolocation;

using Alrovia.Data.Serializable;
using BackgroundScheduledTaskAgent;
using Alrovia.UI;
using Alrovia.Foundation.ServiceLocation;
using Alrovia.Reporting.Interfaces;
using Alrovia.Foundation.Interfaces;
using Windows.UI.Notifications;
using Windows.ApplicationModel.Background;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;

namespace BackgroundScheduledTaskAgent
{
    /// <summary>
    /// To run background agent ,do the following steps
    /// steps:
    /// 1.build background agent
    /// 2.create ScheduledTaskAgent in the app.xaml.cs
    /// 3.add toast content in MainPage.xaml  
    /// </summary>
    public class ScheduledAgent : ScheduledTaskAgent
    {
        /// <remarks>
        /// public class consttructor means 2 appttention
        /// 1. The agent process must have a defauld consttructor public ..EventArgs(){}
        /// 2.public class is safe from linking out
        /// </remarks>
        private Geocoordinate _geoCoord = null;

        /// <summary>
        /// Square tile text for the current run; filled by MakeTileContent or by the branch with no
        /// saved places.
        /// </summary>
        private string _backContent = String.Empty;
        /// <summary>
        /// Wide tile text; equal to the square text when no places are saved.
        /// </summary>
        private string _wideBackContent = String.Empty;

        /// <summary>
        /// Decides whether OnInvoke shows the live tile text or falls back to the plain application
        /// tile.
        /// </summary>
        private bool _isETASuccess;

        /// <summary>
        /// Initializes the <see cref="ScheduledAgent"/> class.
        /// </summary>
        static ScheduledAgent()
        {
            // The subscription is queued on the dispatcher rather than made directly, so
            // Application.Current is touched from the dispatcher thread.
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
                Application.Current.UnhandledException += UnhandledException;
            });
        }

        /// <summary>
        /// Code to execute on Unhandled Exceptions
        /// </summary>
        private static void UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Only breaks into an attached debugger; the exception is not marked handled here.
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        /// <summary>
        /// Agent that runs a scheduled task
        /// </summary>
        /// <param name="task">
        /// The invoked task.
        /// </param>
        /// <remarks>
        /// This method is called when a periodic or resource intensive task is invoked
        /// </remarks>
        protected async override void OnInvoke(ScheduledTask task)
        {
            // Other task kinds do no work and go straight to NotifyComplete.
            if (task is PeriodicTask)
            {
                // The first position is waited for; with location turned off _geoCoord stays null
                // and no request is sent.
                await GetCurrentlocation();
                StringResource.LoadIsolatedStorageResource(string.Empty);
                BackgroundETAParameters etaData = BackgroundETAParameters.ReadFile();
                this._backContent = string.Empty;
                this._wideBackContent = string.Empty;
                // Without saved parameters or a service address nothing is requested and the tile
                // is left unchanged.
                if (etaData != null && !string.IsNullOrEmpty(etaData.ETAServiceUri))
                {
                    HomeOrWorkETAResult homeResult = new HomeOrWorkETAResult();
                    HomeOrWorkETAResult workResult = new HomeOrWorkETAResult();

                    HorWETAHelper horWEtaHelper = new HorWETAHelper();

                    if (etaData != null && (etaData.HomeAddress != null || etaData.WorkAddress != null))
                    {
                        // && binds tighter than ||, so the test reads: at both places, or only
                        // home saved and the device there, or only work saved and the device
                        // there. Example: home and work both saved, device at home only, so every
                        // clause is false and ETAs are fetched.
                        if (BackgroundTileHelper.IsHereNow(etaData.HomeAddress, _geoCoord) 
                            && BackgroundTileHelper.IsHereNow(etaData.WorkAddress, _geoCoord)
                            || (etaData.WorkAddress == null && BackgroundTileHelper.IsHereNow(etaData.HomeAddress, _geoCoord))
                            || (etaData.HomeAddress == null && BackgroundTileHelper.IsHereNow(etaData.WorkAddress, _geoCoord)))
                        {
                            BackgroundTileHelper.UpdateApplicationTile();
                            NotifyComplete();
                            return;
                        }

                        //Get ETA from Server
                        if (etaData.HomeAddress != null && _geoCoord!=null)
                        {
                            // Home and work are requested one after another; when _geoCoord is
                            // null no request is made, the result keeps IsSuccessful false, and
                            // the run ends with the application tile.
                            homeResult = await horWEtaHelper.GetHorWETAAsync(etaData.HomeAddress, etaData, _geoCoord);

                        }
                        if (etaData.WorkAddress != null && _geoCoord != null)
                        {
                            workResult = await horWEtaHelper.GetHorWETAAsync(etaData.WorkAddress, etaData, _geoCoord);
                        }
                        MakeTileContent(homeResult, workResult, etaData);
                    }
                    else
                    {
                        // With no saved places the tile text is built with empty ETA strings and
                        // always counts as success.
                        this._backContent = BackgroundTileHelper.MakeContentForLiveTiles(etaData, string.Empty, string.Empty, _geoCoord, true);
                        this._wideBackContent = this._backContent;
                        this._isETASuccess = true;
                    }
                    if (this._isETASuccess)
                    {

                        BackgroundTileHelper.UpdateLiveTile(this._backContent, this._wideBackContent);
                    }
                    else
                    {
                        // Reached when no ETA succeeded; the return value is not used.
                        bool res = BackgroundTileHelper.UpdateApplicationTile();
                        NotifyComplete();
                        return;
                    }
                }
            }
            NotifyComplete();
        }

        /// <summary>
        /// Makes the tile content.
        /// </summary>
        /// <param name="homeResult">The home result.</param>
        /// <param name="workResult">The work result.</param>
        private void MakeTileContent(HomeOrWorkETAResult homeResult, HomeOrWorkETAResult workResult, BackgroundETAParameters etaData)
        {
            // Reset first so a flag from an earlier run cannot carry over; when neither result
            // succeeded it stays false and the text fields stay as OnInvoke cleared them.
            this._isETASuccess = false;
            if (homeResult.IsSuccessful && workResult.IsSuccessful)
            {
                this._isETASuccess = true;
                // The last argument picks square (true) or wide (false) text; a place whose lookup
                // failed is passed as an empty string.
                this._backContent = BackgroundTileHelper.MakeContentForLiveTiles(etaData, BackgroundTileHelper.FormatETA(
                    homeResult.EtaTime), BackgroundTileHelper.FormatETA(workResult.EtaTime), _geoCoord, true);
                this._wideBackContent = BackgroundTileHelper.MakeContentForLiveTiles(etaData, BackgroundTileHelper.FormatETA(
                    homeResult.EtaTime), BackgroundTileHelper.FormatETA(workResult.EtaTime), _geoCoord, false);
            }
            else if (homeResult.IsSuccessful)
            {
                this._isETASuccess = true;
                this._backContent = BackgroundTileHelper.MakeContentForLiveTiles(etaData, BackgroundTileHelper.FormatETA(
                    homeResult.EtaTime), string.Empty, _geoCoord, true);
                this._wideBackContent = BackgroundTileHelper.MakeContentForLiveTiles(etaData, BackgroundTileHelper.FormatETA(
                    homeResult.EtaTime), string.Empty, _geoCoord, false);
            }
            else if (workResult.IsSuccessful)
            {
                this._isETASuccess = true;
                this._backContent = BackgroundTileHelper.MakeContentForLiveTiles(etaData, string.Empty, BackgroundTileHelper.FormatETA(
                    workResult.EtaTime), _geoCoord, true);
                this._wideBackContent = BackgroundTileHelper.MakeContentForLiveTiles(etaData, string.Empty, BackgroundTileHelper.FormatETA(
                    workResult.EtaTime), _geoCoord, false);
            }
        }

        private async System.Threading.Tasks.Task GetCurrentlocation()
        {
            Geolocator geolocator = new Geolocator();
            geolocator.DesiredAccuracy = PositionAccuracy.High;
            // MovementThreshold is in meters, so PositionChanged fires for almost any movement
            // while the geolocator lives.
            geolocator.MovementThreshold = 1;
            geolocator.PositionChanged += geolocator_PositionChanged;            
            try
            {
                // Any exception from the position request is swallowed and _geoCoord keeps its
                // previous value.
                _geoCoord = (await geolocator.GetGeopositionAsync()).Coordinate;
            }
            catch (Exception)
            {
            }
        }

        private void geolocator_PositionChanged(Geolocator sender, PositionChangedEventArgs args)
        {
            try
            {
                // Later fixes overwrite the coordinate taken by GetCurrentlocation.
                _geoCoord = args.Position.Coordinate;                
            }
            catch (Exception ex)
            {
                int excode = ex.HResult;
                // Only this one HResult is logged; any other exception is dropped silently.
                if (excode == -2147467260)
                {
                    Alrovia.Foundation.IO.ClientLog.GetInstance().AddLog("location is disabled in phone settings.",
                        "geolocator_PositionChanged");
                }
            }                        
        }

    }
}
