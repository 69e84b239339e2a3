/*
 * Runs a page where the user remixes a clip by editing its cut points, then uploads the result.
 * LoadMovie fetches a random clip for a movie ID and its edit data, then builds CutPointControls
 * as a list sorted by TimeOffset, each entry paired with a 0–1 proportional position. The view
 * edits that list through AddNewCutPointAt, UpdateCutPointTimeOffset and
 * RemoveEditCutPointProportionalPosition, and UploadCommand sends the edited points. The commands
 * do not seek or play themselves: they raise ChangeTimeEvent, PlayPauseEvent or StopEvent for the
 * view to handle. During playback the view calls SetCurrentTime, which moves the shared preview
 * transform to the grid cell of the cut point in effect at that time. MediaElementSize and
 * SetCurrentTime read the loaded edit data and PreviewVideoBrush, so the view must set these only
 * after loading has finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Telnezo.Api;
using Telnezo.Api.Model;
using Telnezo.Api.Response;
using Telnezo.Api.Response.StatusCodes;
using Telnezo.Common.Controllers;
using Telnezo.Common.Model;
using Telnezo.Common.Model.EventArgs;
using Telnezo.Common.ServicesDefinition.IsolatedStorage;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.ViewModels.Base;
using Telnezo.Model;
using System.Threading.Tasks;
using Telnezo.Resources;

namespace Telnezo.ViewModels
{
    public class RemixerPageViewModel : VMBasePage
    {
        #region Constants
        /// <summary>
        /// SourceId value that marks the closing cut point: SetCurrentTime hides the preview there,
        /// removal refuses it, and AddNewCutPointAt adds nothing directly after it.
        /// </summary>
        private const string ENDTAG = "END";
        #endregion

        /// <summary>
        /// Carries a target playback time in the same units as the cut points' TimeOffset; the view
        /// is expected to seek to it.
        /// </summary>
        public event EventHandler<double> ChangeTimeEvent;
        public event EventHandler PlayPauseEvent;
        public event EventHandler StopEvent;

        #region Fields

        private INavigationService navService;
        private ITransientStateService transientStateService;
        private Cut cutModel;
        private EditData editDataModel;

        /// <summary>
        /// Shared by PreviewVideoBrush and rebuilt by SetCurrentTime, so changing its children
        /// changes the brush in place.
        /// </summary>
        private TransformGroup transform = new TransformGroup();
        /// <summary>
        /// Its ScaleX and ScaleY are set from the edit data's VidgridSize width and height in
        /// LoadMovie.
        /// </summary>
        private ScaleTransform scaleTransform = new ScaleTransform();
        private TranslateTransform translateTransform = new TranslateTransform();

        /// <summary>
        /// Kept in ascending TimeOffset order; the scans in NextCommandExecute, PrevCommandExecute
        /// and SearchByTimeOffset stop at the first match and depend on that order.
        /// </summary>
        private List<EditCutPointProportionalPosition> cutPointControls = new List<EditCutPointProportionalPosition>();
		private VideoBrush previewVideoBrush = null;
        private string vidgridSource;
        private Size mediaElementSize;
        private bool isDraggingCutpoint = false;
        private double markPosition = 0d;

        private DelegateCommand<double> prevCommand;        
        private DelegateCommand<double> nextCommand;
        private DelegateCommand<double> playPauseCommand;
        private DelegateCommand startOverCommand;
        private DelegateCommand cancelCommand;
        private DelegateCommand uploadCommand;

        /// <summary>
        /// Ratio of the media element's size to VidgridSize, used to turn a cut point's
        /// VidgridPosition into a pixel offset; e.g. element width 800 over VidgridSize width 4
        /// gives 200.
        /// </summary>
        private double videogridWidthFactor = 0.0d;
        private double videogridHeightFactor = 0.0d;
        private double mediaDuration = 0;
        #endregion

        #region Properties

        public Size MediaElementSize
        {
            get { return mediaElementSize; }
            // Reads editDataModel.VidgridSize, so it must be set only after LoadMovie has stored
            // the edit data; the factors are recomputed on every resize.
            set
            {
                mediaElementSize = value;
                videogridWidthFactor = MediaElementSize.Width / editDataModel.VidgridSize.Width;
                videogridHeightFactor = MediaElementSize.Height / editDataModel.VidgridSize.Height;
                RaisePropertyChanged("MediaElementSize");
            }
        }

        public List<EditCutPointProportionalPosition> CutPointControls
        {
            get { return cutPointControls; }
            set
            {
                cutPointControls = value;
                RaisePropertyChanged("CutPointControls");
            }
        }

        public VideoBrush PreviewVideoBrush
        {
            get { return previewVideoBrush; }
            // Attaches the shared transform group to each new brush, so later SetCurrentTime calls
            // reposition it without reassigning the brush.
            set 
            {
                previewVideoBrush = value;
                previewVideoBrush.Transform = transform;
                RaisePropertyChanged("PreviewVideoBrush");
            }
        }

        public string VidgridSource
        {
            get { return vidgridSource; }
            set
            {
                vidgridSource = value;
                RaisePropertyChanged("VidgridSource");
            }
        }

        public double MediaDuration
        {
            get { return mediaDuration; }
            set
            {
                mediaDuration = value;
                RaisePropertyChanged("MediaDuration");
            }
        }

        public bool IsDraggingCutpoint
        {
            get { return isDraggingCutpoint; }
            set
            {
                isDraggingCutpoint = value;
                RaisePropertyChanged("IsDraggingCutpoint");
            }
        }

        public double MarkPosition
        {
            get { return markPosition; }
            set
            {
                markPosition = value;
                RaisePropertyChanged("MarkPosition");
            }
        }

        /// <summary>
        /// Read-only outside: editDataModel is replaced only by LoadMovie.
        /// </summary>
        public EditData EditDataModel
        {
            get { return editDataModel; }
        }

        public ICommand PrevCommand
        {
            get { return prevCommand; }
        }

        public ICommand NextCommand
        {
            get { return nextCommand; }
        }

        public ICommand PlayPauseCommand
        {
            get { return playPauseCommand; }
        }

        public ICommand CancelCommand
        {
            get { return cancelCommand; }
        }

        public ICommand UploadCommand
        {
            get { return uploadCommand; }
        }

        public ICommand StartOverCommand
        {
            get { return startOverCommand; }
        }
        #endregion

        #region Constructor

        public RemixerPageViewModel(INavigationService navService, ITransientStateService transientStateService)
        {
            this.navService = navService;
            this.transientStateService = transientStateService;

            // The double parameter of the three generic commands is the view's current playback
            // time.
            nextCommand = new DelegateCommand<double>(NextCommandExecute);
            prevCommand = new DelegateCommand<double>(PrevCommandExecute);
            playPauseCommand = new DelegateCommand<double>(PlayPauseCommandExecute);
            cancelCommand = new DelegateCommand(CancelCommandExecute);
            uploadCommand = new DelegateCommand(UploadCommandExecute);
            startOverCommand = new DelegateCommand(StartOverCommandExecute);
            
        }

        #endregion

        public bool HasConnection()
        {
            return CheckConnection(false, true);
        }

        /// <summary>
        /// Leaves before calling the base when there is no connection. On back navigation the edit
        /// data loaded earlier is reused and only the grid source is reset; otherwise the movie
        /// loads only when the navigation dictionary holds MovieIDKey. Because LoadMovie is
        /// awaited, the base call runs after loading has completed.
        /// </summary>
        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, string> dictionary)
        {
            if (!CheckConnection(false, true))
                return;

            // if we're going back, we don't load the movie data
            if (e.NavigationMode != NavigationMode.Back)
            {
                if (dictionary.ContainsKey(AppResources.MovieIDKey))
                {
                    var movieId = dictionary[AppResources.MovieIDKey];
                    await LoadMovie(movieId);
                }
            }
            else
            {
                // make vidgrid source the original cut mp4
                VidgridSource = editDataModel.VidgridMedia.Mp4;
            }

            base.OnNavigatedTo(e, dictionary);
        }

        /// <summary>
        /// Calls GetRandomClipAsync and then GetEditDataAsync in sequence, stopping at the first
        /// failure. Each error message passes true, so the page navigates back after the user
        /// dismisses it; the message is shown only while the connection check still passes. A null
        /// or whitespace ID shows the missing-movie message and navigates back without any call.
        /// </summary>
        private async Task LoadMovie(string movieID)
        {
            if (!CheckConnection(false, true))
                return;

            if (!String.IsNullOrWhiteSpace(movieID))
            {
                var api = TelnezoClientFactory.Client;

                IsBusy = true;

                var response = await api.GetRandomClipAsync(movieID);

                // The clip's status code picks the message; MISSING_MOVIE and UNKNOWN share the
                // same text.
                if (!response.IsSuccess)
                {
                    if (CheckConnection(false, true))
                    {
                        switch (response.Reason)
                        {
                            case MovieInfoStatusCodes.MISSING_MOVIE:
                                ShowMessageBox(AppResources.ErrorMissingMovie, true);
                                break;
                            case MovieInfoStatusCodes.NEED_AUTHENTICATION:
                                ShowMessageBox(AppResources.ErrorAuthenticationRequired, true);
                                break;
                            case MovieInfoStatusCodes.UNKNOWN:
                                ShowMessageBox(AppResources.ErrorMissingMovie, true);
                                break;
                            default:
                                ShowMessageBox(AppResources.UnknownServerError, true);
                                break;
                        }
                    }
                    // IsBusy has to be cleared here because the return skips the reset at the end
                    // of the method.
                    IsBusy = false;
                    return;
                }

                // Stores the newest movie info in the local variable
                cutModel = response.Value;

                // The edit data is requested for the clip just received, so cutModel must already
                // be stored.
                var editDataResponse = await api.GetEditDataAsync(cutModel);

                if (!editDataResponse.IsSuccess)
                {
                    if (CheckConnection(false, true))
                    {
                        switch (editDataResponse.Reason)
                        {
                            case GetEditDataStatusCodes.NEED_AUTHENTICATION:
                               ShowMessageBox(AppResources.ErrorAuthenticationRequired, true);
                                break;
                            case GetEditDataStatusCodes.UNKNOWN:
                                ShowMessageBox(AppResources.ErrorMissingMovie, true);
                                break;
                            default:
                                ShowMessageBox(AppResources.UnknownServerError, true);
                                break;
                        }
                    }
                    IsBusy = false;
                    return;
                }

                // Stores the newest edit data info in the local variable
                editDataModel = editDataResponse.Data;

                // Updates UI with the cut points
                CutPointControls = new List<EditCutPointProportionalPosition>(editDataModel.CutPoints.OrderBy(cp => cp.TimeOffset).ToList().Select(cp => new EditCutPointProportionalPosition(cp, (double)cp.TimeOffset / (double)editDataModel.Duration)));
                VidgridSource = editDataModel.VidgridMedia.Mp4;
                // Scale factors equal the grid's width and height, so the brush is enlarged by the
                // grid's dimensions before SetCurrentTime shifts it to a cell.
                scaleTransform.ScaleX = editDataModel.VidgridSize.Width;
                scaleTransform.ScaleY = editDataModel.VidgridSize.Height;
            }
            else
            {
                ShowMessageBox(AppResources.ErrorMissingMovie, true);
            }

            IsBusy = false;
        }

        #region Commands

        /// <summary>
        /// Seeks forward to the first cut point at least 0.001 past the current time, landing 0.001
        /// after it. With points 0, 10 and 20 and a current time of 10.001, the threshold is
        /// 10.002, so the target is 20.001. When no point is later, newTime stays 0 and the seek
        /// wraps to 0.001. Nothing happens unless the view subscribes to ChangeTimeEvent.
        /// </summary>
        private void NextCommandExecute(double currentTime)
        {
            if (ChangeTimeEvent != null)
            {
                double newTime = 0;
                EditCutPointProportionalPosition editCutPoint = null;
                foreach (EditCutPointProportionalPosition ecp in CutPointControls)
                {
                    if (ecp.OriginalEditCutPoint.TimeOffset >= currentTime+0.001)
                    {
                        editCutPoint = ecp;
                        break;
                    }
                }
                if (editCutPoint != null)
                {
                    newTime = editCutPoint.OriginalEditCutPoint.TimeOffset;
                }
                // The extra 0.001 puts the target strictly after the cut point, so
                // SearchByTimeOffset, which uses >=, treats that point as the one in effect.
                ChangeTimeEvent(this, newTime + 0.001);
            }
        }

        /// <summary>
        /// Keeps the last cut point earlier than currentTime minus 0.001 and seeks to 0.001 before
        /// it. With points 0, 10 and 20 and a time of 20.001, the threshold is 20.0, so 10 is kept
        /// and the target is 9.999. When no point is earlier, the first point's offset is used.
        /// </summary>
        private void PrevCommandExecute(double currentTime)
        {
            if (ChangeTimeEvent != null)
            {
                double newTime = 0;
                EditCutPointProportionalPosition editCutPoint = null;
                foreach (EditCutPointProportionalPosition ecp in CutPointControls)
                {
                    if (ecp.OriginalEditCutPoint.TimeOffset >= currentTime-0.001)
                    {
                        break;
                    }
                    editCutPoint = ecp;
                }
                if (editCutPoint != null)
                {
                    newTime = editCutPoint.OriginalEditCutPoint.TimeOffset;
                }
                else
                {
                    newTime = CutPointControls.FirstOrDefault().OriginalEditCutPoint.TimeOffset;
                }
                ChangeTimeEvent(this, newTime - 0.001);
            }
        }

        /// <summary>
        /// Forwards the request to the view through PlayPauseEvent; playback state lives in the
        /// view.
        /// </summary>
        private void PlayPauseCommandExecute(double currentTime)
        {
            if (PlayPauseEvent != null)
            {
                PlayPauseEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// Raises StopEvent only when a handler is attached.
        /// </summary>
        private void StopCommandExecute()
        {
            if (StopEvent != null)
            {
                StopEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// Navigates back only when the navigation service exists and has history.
        /// </summary>
        private void CancelCommandExecute()
        {
            if (navService != null && navService.CanGoBack)
            {
                navService.NavigateBack();
            }
        }

        /// <summary>
        /// The IsBusy check stops a second upload while one is running. The point list is taken
        /// from the current controls in their current order, including any offsets changed in
        /// place, and is sent with Public visibility. Error messages pass false so the user stays
        /// on the page, while the success message uses the default and navigates back.
        /// </summary>
        private async void UploadCommandExecute()
        {
            if (!CheckConnection(false, true))
                return;

            if (!IsBusy)
            {
                IsBusy = true;

                var api = TelnezoClientFactory.Client;

                //prepare a list of edit cut points
                List<EditCutPoint> editedCutPoints = CutPointControls.Select(ecppp => ecppp.OriginalEditCutPoint).ToList();

                var response = await api.CreateCutEditAsync(editDataModel, editedCutPoints, VisibilityLevel.Public, null);

                if (!response.IsSuccess)
                {
                    if (CheckConnection(false, true))
                    {
                        switch (response.Reason)
                        {
                            case CreateCutEditStatusCodes.NEED_AUTHENTICATION:
                               ShowMessageBox(AppResources.ErrorAuthenticationRequired, false);
                                break;
                            case CreateCutEditStatusCodes.MISSING_VIDGRID:
                                ShowMessageBox(AppResources.ErrorMissingVidgrid, false);
                                break;
                            default:
                                ShowMessageBox(AppResources.UnknownServerError, false);
                                break;
                        }
                    }
                }
                else
                {
                    ShowMessageBox(AppResources.RemixCreatedOK);
                }
            }
            IsBusy = false;
        }

        /// <summary>
        /// Asks for confirmation, then calls LoadMovie with the stored cut's Id. LoadMovie replaces
        /// CutPointControls and the edit data with what the server returns, so all local edits are
        /// lost. Nothing happens while busy or when no cut has been loaded.
        /// </summary>
        private async void StartOverCommandExecute()
        {
            if (!CheckConnection(false, true))
                return;   

            if (!IsBusy)
            {
                if (ShowMessageBoxOptions(AppResources.StartOverMessageText))
                {
                    // Reload the movie using original cut data
                    if (cutModel != null)
                    {
                        await LoadMovie(cutModel.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Ignores points that are not in the list. Clamps the proportion to 0–1, then writes both
        /// the proportion and the absolute offset as proportion times MediaDuration. For example,
        /// 0.5 with a MediaDuration of 120 stores 60. The list is not re-sorted here, and the
        /// change is made to the point object that UploadCommand later sends.
        /// </summary>
        public void UpdateCutPointTimeOffset(EditCutPointProportionalPosition ecppp, double proportionalTime)
        {
            if (CutPointControls.Contains(ecppp))
            {
                // Clamps the times
                if (proportionalTime < 0)
                    proportionalTime = 0;
                if (proportionalTime > 1)
                    proportionalTime = 1;
                int index = CutPointControls.IndexOf(ecppp);
                CutPointControls[index].ProportionalPosition = proportionalTime;
                CutPointControls[index].OriginalEditCutPoint.TimeOffset = (float)(proportionalTime*MediaDuration);
            }
        }

        /// <summary>
        /// Add a new cut point after the specified point and updates other endpoints
        /// </summary>
        public EditCutPointProportionalPosition AddNewCutPointAt(SourceDatum sourceDatum, double time, out EditCutPointProportionalPosition prevCutPoint, out EditCutPointProportionalPosition nextCutPoint)
        {
            EditCutPointProportionalPosition newCutPoint = null;
            prevCutPoint = null;
            nextCutPoint = null;
            if (time >= sourceDatum.Offset && time <= sourceDatum.Offset + sourceDatum.Duration)
            {
                // Finds the last point before time and, through the out value, the first point at
                // or after it; these are the neighbors the new point goes between.
                prevCutPoint = SearchByTimeOffset(time, out nextCutPoint);

                EditCutPoint ecp = new EditCutPoint();
                ecp.SourceId = sourceDatum.SourceID;
                ecp.VidgridPosition = sourceDatum.VidgridPosition;
                ecp.TimeOffset = (float)time;
                // Unlike LoadMovie, this proportion is taken against MediaDuration, which the view
                // must have set beforehand.
                newCutPoint = new EditCutPointProportionalPosition(ecp, (double)ecp.TimeOffset / (double)MediaDuration);
                // With no earlier point the new one becomes the first. After a point from a
                // different source that is not the closing tag, it is appended and the list is
                // re-sorted into a new instance, which raises the change notification. A point
                // from the same source, or directly after the closing tag, is not added and null
                // is returned.
                if (prevCutPoint == null)
                {
                    CutPointControls.Insert(0, newCutPoint);
                }
                else if (ecp.SourceId != prevCutPoint.OriginalEditCutPoint.SourceId && prevCutPoint.OriginalEditCutPoint.SourceId != ENDTAG)
                {
                    CutPointControls.Add(newCutPoint);
                    CutPointControls = new List<EditCutPointProportionalPosition>(CutPointControls.OrderBy(e => e.ProportionalPosition).ToList());
                }
                else
                {
                    newCutPoint = null; // we don't add anything
                }

                // Runs even when nothing was added. A following point that lies past this source's
                // end, or is the closing tag, is pulled back to the source's end. For example,
                // with Offset 10 and Duration 20, a next point at 40 moves to 30.
                if (nextCutPoint != null && (nextCutPoint.OriginalEditCutPoint.TimeOffset > sourceDatum.Offset + sourceDatum.Duration || nextCutPoint.OriginalEditCutPoint.SourceId == ENDTAG))
                {
                    UpdateCutPointTimeOffset(nextCutPoint, ((sourceDatum.Offset + sourceDatum.Duration) / mediaDuration));
                }
            }
            return newCutPoint;
        }

        /// <summary>
        /// Returns the last cut point strictly before currentTime, or null if none is earlier. A
        /// normal point shows its grid cell: with VidgridPosition (1, 2) and factors of 200 and
        /// 150, the translation is (−200, −300). A closing-tag point, or no point at all, hides the
        /// preview by setting the opacity to 0. PreviewVideoBrush must already be set.
        /// </summary>
        public EditCutPointProportionalPosition SetCurrentTime(double currentTime)
        {
            EditCutPointProportionalPosition prevCutPoint = SearchByTimeOffset(currentTime);
            if (prevCutPoint != null)
            {
                // from this one we can now get the Vidgrid to show, we need to move the displayed region by the videogrids proportional values
                if (prevCutPoint.OriginalEditCutPoint.SourceId != ENDTAG)
                {
                    double x = prevCutPoint.OriginalEditCutPoint.VidgridPosition.X * videogridWidthFactor;
                    double y = prevCutPoint.OriginalEditCutPoint.VidgridPosition.Y * videogridHeightFactor;

                    transform.Children.Clear(); // Must clear before updating

                    translateTransform.X = -x;
                    translateTransform.Y = -y;
                    // The group applies its children in the order they were added, so the
                    // translation comes before the scale.
                    transform.Children.Add(translateTransform);
                    transform.Children.Add(scaleTransform);

                    PreviewVideoBrush.Opacity = 1;
                    PreviewVideoBrush.Transform = transform;
                }
                else
                {
                    PreviewVideoBrush.Opacity = 0;
                }
            }
            else
            {
                PreviewVideoBrush.Opacity = 0;
            }
            return prevCutPoint;
        }

        /// <summary>
        /// Refuses the closing-tag point, and any removal that would leave fewer than two points,
        /// by showing a message without navigating. For an interior point whose neighbors share a
        /// source, the next point is removed as well so the two segments become one, and it is
        /// returned in nextToRemove for the view to drop. Otherwise a next point lying beyond the
        /// previous source's end is pulled back, as the inner comments describe. The list is then
        /// re-sorted into a new instance.
        /// </summary>
        public bool RemoveEditCutPointProportionalPosition(EditCutPointProportionalPosition ecppp, out EditCutPointProportionalPosition nextToRemove)
        {
            bool success = false;
            nextToRemove = null;
            if (ecppp.OriginalEditCutPoint.SourceId != ENDTAG && CutPointControls.Count > 2)
            {
                int index = CutPointControls.IndexOf(ecppp);
                if (index > 0 && index < CutPointControls.Count - 1)
                {
                    // If we have two cuts of same source, will merge into one
                    EditCutPointProportionalPosition nextCutPoint = CutPointControls[index + 1];
                    EditCutPointProportionalPosition prevCutPoint = CutPointControls[index - 1];
                    if (nextCutPoint.OriginalEditCutPoint.SourceId == prevCutPoint.OriginalEditCutPoint.SourceId)
                    {
                        CutPointControls.Remove(nextCutPoint);
                        nextToRemove = nextCutPoint;
                    }
                    else
                    {
                        SourceDatum prevSourceDatum = EditDataModel.Datum.Where(d => d.SourceID == prevCutPoint.OriginalEditCutPoint.SourceId).FirstOrDefault();
                        SourceDatum nextSourceDatum = EditDataModel.Datum.Where(d => d.SourceID == nextCutPoint.OriginalEditCutPoint.SourceId).FirstOrDefault();
                        // Example: if the previous source ends at 30 and the next point sits at
                        // 40, a next source starting at 25 moves the point to 30, while one
                        // starting at 35 moves it to 35.
                        if (prevSourceDatum != null && nextCutPoint.OriginalEditCutPoint.TimeOffset > prevSourceDatum.Offset + prevSourceDatum.Duration)
                        {
                            if (nextSourceDatum != null)
                            {
                                // If next source starts before the previous source ends
                                if (nextSourceDatum.Offset < prevSourceDatum.Offset + prevSourceDatum.Duration)
                                {
                                    // Move next cut for them to be right after eachother
                                    UpdateCutPointTimeOffset(nextCutPoint, ((prevSourceDatum.Offset + prevSourceDatum.Duration) / MediaDuration));
                                }
                                else
                                {
                                    // Move next cut for them to be at next Sources offset
                                    UpdateCutPointTimeOffset(nextCutPoint, (nextSourceDatum.Offset / MediaDuration));
                                }
                            }
                            else
                            {
                                // We must move this one since it's after a clip that has expired
                                UpdateCutPointTimeOffset(nextCutPoint, ((prevSourceDatum.Offset + prevSourceDatum.Duration) / MediaDuration));
                            }
                        }
                    }
                }

                // The first and last points skip the neighbor handling above and are simply
                // removed.
                CutPointControls.Remove(ecppp);
                CutPointControls = new List<EditCutPointProportionalPosition>(CutPointControls.OrderBy(e => e.ProportionalPosition).ToList());
                success = true;
            }
            else
            {
                ShowMessageBox(AppResources.RemixPageCantRemoveCutPoint, false);
            }
            return success;
        }

        /// <summary>
        /// Returns only the earlier point and discards the following one.
        /// </summary>
        private EditCutPointProportionalPosition SearchByTimeOffset(double currentTime)
        {
            EditCutPointProportionalPosition nextCutPoint = null;
            return SearchByTimeOffset(currentTime, out nextCutPoint);
        }

        /// <summary>
        /// Returns the list neighbors by index, giving null at either end. When searched is not in
        /// the list, IndexOf gives −1, so prevCutPoint is null and nextCutPoint is the first
        /// element if there is one.
        /// </summary>
        public void SearchPrevAndNextEditCutPoint(EditCutPointProportionalPosition searched, out EditCutPointProportionalPosition prevCutPoint, out EditCutPointProportionalPosition nextCutPoint)
        {
            prevCutPoint = null;
            nextCutPoint = null;
            int index = CutPointControls.IndexOf(searched);
            if (index  > 0)
            {
                prevCutPoint = CutPointControls[index - 1];
            }
            if (index < CutPointControls.Count - 1)
            {
                nextCutPoint = CutPointControls[index + 1];
            }
        }

        /// <summary>
        /// A linear scan: nextCutPoint is the first point whose TimeOffset is at least currentTime,
        /// and the return value is the point just before it. With points 0, 10 and 20 and a time of
        /// 10, it returns 0 with next 10; a time past every point returns the last point with next
        /// null.
        /// </summary>
        public EditCutPointProportionalPosition SearchByTimeOffset(double currentTime, out EditCutPointProportionalPosition nextCutPoint)
        {
            EditCutPointProportionalPosition prevCutPoint = null;
            nextCutPoint = null;
            if (CutPointControls != null)
            {
                foreach (EditCutPointProportionalPosition ecp in CutPointControls)
                {
                    if (ecp.OriginalEditCutPoint.TimeOffset >= currentTime)
                    {
                        nextCutPoint = ecp;
                        break;
                    }
                    prevCutPoint = ecp;
                }
            }
            return prevCutPoint;
        }

        #endregion

        #region Messages

        /// <summary>
        /// Shows a blocking OK dialog titled with the page title; by default it then navigates back
        /// when that is possible.
        /// </summary>
        private void ShowMessageBox(string message, bool mustGoBack = true)
        {
            MessageBox.Show(message, AppResources.RemixPageTitleText, MessageBoxButton.OK);
            if (mustGoBack && navService != null && navService.CanGoBack)
            {
                navService.NavigateBack();
            }
        }

        /// <summary>
        /// Returns true only when the user chooses OK; Cancel or closing the dialog gives false.
        /// </summary>
        private bool ShowMessageBoxOptions(string message)
        {
            MessageBoxResult dialogResult = MessageBox.Show(message, AppResources.RemixPageTitleText, MessageBoxButton.OKCancel);

            return dialogResult == MessageBoxResult.OK;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Stores the Play state for navigations that may cancel without a response.
        /// </summary>
        /// <param name="position">Position that video was in.</param>
        /// <param name="paused">Whether or not the video was paused.</param>
        public void SaveVideoState(TimeSpan position, bool paused)
        {
            // Does nothing when no transient state service was supplied.
            if (transientStateService != null)
            {
                transientStateService.Save<VideoStateStoreClass>(AppResources.TransientVideoStateKey, new VideoStateStoreClass
                {
                    Position = position,
                    IsPaused = paused
                });
            }
        }

        /// <summary>
        /// Loades the movie state that was previously saved, in case of communication
        /// canceled.
        /// </summary>
        public VideoStateStoreClass LoadVideoState()
        {
            VideoStateStoreClass state = null;
            
            if (transientStateService != null && transientStateService.ContainsKey(AppResources.TransientVideoStateKey))
            {
                state = transientStateService.Load<VideoStateStoreClass>(AppResources.TransientVideoStateKey);
                transientStateService.Remove(AppResources.TransientVideoStateKey);
            }

            return state;
        }

        #endregion
    }
}
