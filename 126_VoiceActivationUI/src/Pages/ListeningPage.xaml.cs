/*
 * Runs a five-utterance voice training session as a state machine over PageState: a start tap
 * moves Continue to FirstTalk, each talk state records one utterance through AudioController, the
 * thinking state after it verifies that utterance, and an accepted one moves on to the next talk
 * state. Recording, verification and endpoint events arrive through handlers that OnNavigatedTo
 * subscribes, and each path updates _pageState, then calls CheckState to redraw the panels.
 * Failures, timeouts and obscuring lead to ShowProblemPanel, whose timer escalates to a dialog.
 * After the fifth acceptance, older recordings are re-verified and a user model is built in the
 * background, ending in TrainingDone.
 */
namespace VoiceActivationUI.Pages
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Navigation;
    using System.Windows.Threading;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Marketplace;
    using Microsoft.Phone.Shell;
    using VoiceActivationRuntime;
    using VoiceActivationUI.Resources;
    using VoiceActivationUI.Utils;
    using Windows.Phone.Media.Devices;
    using Windows.Phone.Speech.Synthesis;

    /// <summary>
    /// Voice corpus recording page
    /// </summary>
    public partial class ListeningPage : PhoneApplicationPage
    {
        /// <summary>
        /// Username of the recognizer user
        /// </summary>
        private const string DEFAULT_USER_NAME = "Default";

        /// <summary>
        /// Audio recording timeout value
        /// </summary>
        private const int AUDIO_TIMEOUT = 15000;

        /// <summary>
        /// Page state enumeration
        /// </summary>
        private enum PageState
        {
            /// <summary>
            /// After continue button has been pressed
            /// </summary>
            Continue,

            /// <summary>
            /// First time for the user to say the phrase
            /// </summary>
            FirstTalk,

            /// <summary>
            /// First time for the user to see the thinking page
            /// </summary>
            Thinking,

            /// <summary>
            /// Second time for the user to say the phrase
            /// </summary>
            SecondTalk,

            /// <summary>
            /// Second time for the user to see the thinking page
            /// </summary>
            Thinking2,

            /// <summary>
            /// Third time for the user to say the phrase
            /// </summary>
            ThirdTalk,

            /// <summary>
            /// Third time for the user to see the thinking page
            /// </summary>
            Thinking3,

            /// <summary>
            /// Fourth time for the user to say the phrase
            /// </summary>
            FourthTalk,

            /// <summary>
            /// Fourth time for the user to see the thinking page
            /// </summary>
            Thinking4,

            /// <summary>
            /// Fifth time for the user to say the phrase
            /// </summary>
            FifthTalk,

            /// <summary>
            /// Fifth time for the user to see the thinking page
            /// </summary>
            Thinking5,

            /// <summary>
            /// Page state for when we are done with training
            /// </summary>
            TrainingDone
        }

        /// <summary>
        /// <para>Minimum confidence to accept the recordings is 70% in English, 69% in other languages</para>
        /// </summary>
        private int _acceptedConfidence = 70;

        /// <summary>
        /// Flag indicating we are obscured
        /// </summary>
        private bool _obscured;

        /// <summary>
        /// Flag indicating the skip dialog is already open
        /// </summary>
        private bool _skipDialogShown;

        /// <summary>
        /// Index of the current recording
        /// </summary>
        private int _currentRecordingIndex;

        /// <summary>
        /// Index of the initial recording at the start of learning
        /// </summary>
        private int _initialRecordingIndex;

        /// <summary>
        /// Count of initial recordings
        /// </summary>
        private int _initialRecordingCount;

        /// <summary>
        /// Flag to indicate if we are verifying old recordings
        /// </summary>
        private bool _verifyingOldRecordings;
        
        /// <summary>
        /// Counter to indicate which check to fill in
        /// </summary>
        private int _markingState;

        /// <summary>
        /// List of recording indices to verify
        /// </summary>
        private List<int> _oldRecordingsToVerify = new List<int>();

        /// <summary>
        /// Flag for knowing which state we are in, maps to pageState
        /// </summary>
        private PageState _pageState;

        /// <summary>
        /// Flag to indicate that model creation background process is running
        /// </summary>
        private bool _modelCreationBeingDone;

        /// <summary>
        /// Flag to indicate that the training error dialog is showing
        /// </summary>
        private bool _showTrainingError;
        
        /// <summary>
        /// Flag to indicate that the microphone is not of default type
        /// </summary>
        private bool _audioConnected;

        /// <summary>
        /// Flag to indicate speech synth is playing
        /// </summary>
        private bool _speechSynthPlaying;

        /// <summary>
        /// Timer for showing the problem dialog
        /// </summary>
        private DispatcherTimer _problemTimer = new DispatcherTimer();

        /// <summary>
        /// Timer for audio timeout
        /// </summary>
        private DispatcherTimer _audioTimeoutTimer = new DispatcherTimer();
        /// <summary>
        /// Timer for animating
        /// </summary>
        private DispatcherTimer _animationTimer;
        /// <summary>                                                                                          
        /// <para>Store current animation index                                                      
        /// </para>                                                              
        /// </summary> 
        private uint _currentAnimationIndex = 0;

        /// <summary>
        /// Both animations share one frame counter that runs from 0 to LAST_ANIMATION_INDEX - 1.
        /// The listening animation draws frames 0 to 31 and the thinking animation frames 3 to 19.
        /// Ticks outside a range draw nothing, so each cycle ends in a pause.
        /// </summary>
        private const uint START_LISTENING_ANIMATION_INDEX = 0;
        private const uint END_LISTENING_ANIMATION_INDEX = 31;
        private const uint START_THINKING_ANIMATION_INDEX = 3;
        private const uint END_THINKING_ANIMATION_INDEX = 19;
        private const uint LAST_ANIMATION_INDEX = 80;
        /// <summary>
        /// Tick interval in milliseconds. At 20 ms an 80-step cycle lasts about 1.6 seconds: the 32
        /// listening frames take about 0.64 seconds of it and the 17 thinking frames about 0.34
        /// seconds.
        /// </summary>
        private const uint ANIMATION_INTERVAL = 20;

        /// <summary>
        /// Flag to indicate that we are really listening
        /// </summary>
        private bool _reallyListening = false;

        /// <summary>
        /// Thinking state whose accepted verification ends the new recordings. OnRecordingVerified
        /// compares against it to switch from advancing states to re-verifying older recordings and
        /// building the model.
        /// </summary>
        PageState LAST_THINKING_PHASE = PageState.Thinking5;

        /// <summary>
        /// Activation state found on arrival, which OnNavigatedFrom puts back whenever the page is
        /// left before TrainingDone.
        /// </summary>
        private bool _wasActivationOn;

        /// <summary>
        /// Initializes a new instance of the ListeningPage class
        /// </summary>
        public ListeningPage()
        {
            this.InitializeComponent();

            // The recording timeout and the problem panel timeout both use this same 15000 ms
            // value.
            _audioTimeoutTimer.Interval = TimeSpan.FromMilliseconds(AUDIO_TIMEOUT);

            // A recording is accepted at a confidence of 70 or more for en-US and 69 or more for
            // any other model language. For example, a score of 69 fails in en-US but passes
            // elsewhere.
            if(ModelController.Instance.ModelLanguage == "en-US")
            {
                _acceptedConfidence = 70;
            }
            else
            {
                _acceptedConfidence = 69;
            }

            // The instruction and completion texts depend only on resources, so they are built
            // once here. The problem text is rebuilt each time the panel opens, because it depends
            // on the current audio endpoint.
            PutInstructionText();
            PutDoneText();
        }

        /// <summary>
        /// Handles the root frame being obscured
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event arguments</param>
        public void RootFrame_Obscured(object sender, ObscuredEventArgs e)
        {
            // Being covered only counts during an active session. CheckState's thinking branch
            // turns the flag into a failed attempt, and ShowProblemPanel clears it.
            if (_pageState != PageState.Continue && _pageState != PageState.TrainingDone)
            {
                _obscured = true;
            }
        }

        /// <summary>
        /// Called when the user navigates to this page
        /// </summary>
        /// <param name="e">The navigation event args</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // These subscriptions are paired with the removals in OnNavigatedFrom. They are also
            // dropped and restored around the skip dialog.
            App.RootFrame.Obscured += RootFrame_Obscured;
            // ListeningPlay precedes each recording, and its end starts training through
            // ListeningPlayEnded. ThinkingPlay accompanies model creation, and ErrorPlay marks
            // failed attempts.
            ListeningPlay.Source = new Uri("/Assets/Sounds/06 Success new.wav", UriKind.Relative);
            ThinkingPlay.Source = new Uri("/Assets/Sounds/05 Thinking.wav", UriKind.Relative);
            ErrorPlay.Source = new Uri("/Assets/Sounds/09 Error new.wav", UriKind.Relative);

            _audioTimeoutTimer.Tick += new EventHandler(this.AudioTimeoutHandler);

            #region Add listener and handlers
            // The recording timeout only starts when this cue finishes playing, so the 15 s window
            // counts from the end of the cue, not from StartRecording.
            ListeningPlay.MediaEnded += ListeningPlayEnded;

            // Endpoint changes update _audioConnected, which makes a later verification step fail
            // while a non-default audio endpoint is in use.
            Windows.Phone.Media.Devices.AudioRoutingManager audioRoutingMan = Windows.Phone.Media.Devices.AudioRoutingManager.GetDefault();
            audioRoutingMan.AudioEndpointChanged += AudioEndpointChanged_Handler;
            // These two events drive the state machine. OnRecordingCompleted moves a talk state to
            // its thinking state, and OnRecordingVerified moves a thinking state to the next talk
            // state.
            AudioController.Instance.RecordingVerified += this.OnRecordingVerified;
            AudioController.Instance.RecordingCompleted += this.OnRecordingCompleted;
            #endregion
            _problemTimer.Tick += new EventHandler(this.ProblemTimerHandler);
            // Activation stays off while training runs. The earlier setting is kept in
            // _wasActivationOn so it can be restored on leaving.
            if (_pageState != PageState.TrainingDone)
            {
                _wasActivationOn = ModelController.Instance.IsEnabled;
                ModelController.Instance.IsEnabled = false;
            }

            // Activation was just switched off, so this branch runs on every arrival before
            // TrainingDone unless a model build is still running. On a return to a finished page
            // it runs only if activation has since been turned off.
            if (!ModelController.Instance.IsEnabled && !_modelCreationBeingDone)
            {
                // Idle detection is turned back on in the middle of a session. The Continue and
                // TrainingDone branches of CheckState turn it off.
                if (_pageState != PageState.Continue && _pageState != PageState.TrainingDone)
                {
                    PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
                }

                // A training error dialog that was open when the page was left is shown again. A
                // return during a thinking state is treated as a failed attempt. Otherwise the
                // current state is redrawn, unless the problem panel is already up.
                if (_showTrainingError)
                {
                    this.ShowTrainingErrorDialog();
                }
                else if (_pageState == PageState.Thinking || _pageState == PageState.Thinking2 || 
                    _pageState == PageState.Thinking3 || _pageState == PageState.Thinking4 || _pageState == PageState.Thinking5)
                {
                    this.ShowProblemPanel();
                }
                else if (ProblemsPanel.Visibility != Visibility.Visible)
                {
                    // A talk state left in OnNavigatedFrom has already opened the problem panel,
                    // so a return lands on that panel instead of restarting a recording here.
                    this.CheckState();
                }
            }

            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Called when the user navigates away from this page
        /// </summary>
        /// <param name="e">The navigation event args</param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            App.RootFrame.Obscured -= this.RootFrame_Obscured;

            // Leaving before training completes restores the earlier activation setting and
            // deletes every stored recording, older ones included. After TrainingDone both the
            // setting and the recordings are kept.
            if (_pageState != PageState.TrainingDone)
            {
                ModelController.Instance.IsEnabled = _wasActivationOn;

                int[] recordings = AudioController.Instance.GetRecordings();
                if (recordings != null)
                {
                    foreach (int temp in recordings)
                    {
                        AudioController.Instance.DeleteRecording(temp);
                    }
                }
            }

            // Detaching the handlers keeps recording, verification and timer events from changing
            // the page state while the page is not shown.
            Windows.Phone.Media.Devices.AudioRoutingManager audioRoutingMan = Windows.Phone.Media.Devices.AudioRoutingManager.GetDefault();
            audioRoutingMan.AudioEndpointChanged -= AudioEndpointChanged_Handler;
            AudioController.Instance.RecordingCompleted -= this.OnRecordingCompleted;
            AudioController.Instance.RecordingVerified -= this.OnRecordingVerified;
            this._problemTimer.Tick -= new EventHandler(this.ProblemTimerHandler);
            this._audioTimeoutTimer.Tick -= new EventHandler(this.AudioTimeoutHandler);
            ListeningPlay.MediaEnded -= ListeningPlayEnded;
            // The timer is stopped and the recording ended explicitly, because removing the Tick
            // handler alone would leave the timer running.
            this._audioTimeoutTimer.Stop();
            AudioController.Instance.StopRecording();
            // With idle detection disabled the phone is not locked for user inactivity; this mode
            // is set whenever the page is left.
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;

            // Hiding both animations also nulls the shared animation timer and resets the frame
            // counter to 0.
            HideThinkingAnimation();
            HideListeningAnimation();

            // Leaving during a talk state abandons that attempt. The problem panel is shown now so
            // the user comes back to the retry prompt.
            if (this._pageState == PageState.FirstTalk || this._pageState == PageState.SecondTalk ||
                this._pageState == PageState.ThirdTalk || this._pageState == PageState.FourthTalk ||
                this._pageState == PageState.FifthTalk)
            {
                this.ShowProblemPanel();
            }

            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Handler for when a key has been pressed
        /// </summary>
        /// <param name="e">The event data</param>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // While the skip dialog is open, back presses are cancelled here and left to the
            // dialog.
            if (_skipDialogShown)
            {
                e.Cancel = true;
            }

            // With the problem panel up, a back press opens the training error dialog instead,
            // unless that dialog is already showing. The problem timer is stopped so it cannot
            // open a second copy.
            if (ProblemsPanel.Visibility == Visibility.Visible)
            {
                e.Cancel = true;
                this._problemTimer.Stop();
                if (!_showTrainingError)
                {
                    // BeginInvoke shows the dialog after handling of this back-key event has
                    // finished.
                    Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.ShowTrainingErrorDialog();
                    }));
                }
            }
            else
            {
                // Any other back press during an active session asks for confirmation through the
                // skip dialog. In Continue and TrainingDone, back navigates normally.
                if (_pageState != PageState.Continue && _pageState != PageState.TrainingDone && !_skipDialogShown)
                {
                    e.Cancel = true;
                    Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ShowSkipDialog();
                    }));
                }
            }

            base.OnBackKeyPress(e);
        }
        
        /// <summary>
        /// Shows the skip page dialog
        /// </summary>
        private void ShowSkipDialog()
        {
            // The flag makes OnBackKeyPress cancel back presses until the dialog is dismissed.
            this._skipDialogShown = true;

            #region Remove Listeners and handlers
            // All handlers are detached while the dialog is open, so recording, verification and
            // timer events arriving meanwhile leave the page state unchanged.
            Windows.Phone.Media.Devices.AudioRoutingManager rtg = Windows.Phone.Media.Devices.AudioRoutingManager.GetDefault();
            rtg.AudioEndpointChanged -= AudioEndpointChanged_Handler;
            AudioController.Instance.RecordingCompleted -= this.OnRecordingCompleted;
            AudioController.Instance.RecordingVerified -= this.OnRecordingVerified;
            #endregion
            this._problemTimer.Tick -= new EventHandler(this.ProblemTimerHandler);
            this._audioTimeoutTimer.Tick -= new EventHandler(this.AudioTimeoutHandler);
            ListeningPlay.MediaEnded -= ListeningPlayEnded;

            // Uses the same text and buttons as ShowTrainingErrorDialog: the left button resumes
            // and the right button leaves the page.
            CustomMessageBox dialog = new CustomMessageBox();
            dialog.Caption = AppResources.NLCortanaVoiceActivationIncompleteDialogTitleText;
            dialog.Message = string.Format(AppResources.NLCortanaVoiceActivationIncompleteDialogText, "", AppResources.NLCortanaVoiceActivationVar1Text, AppResources.NLCortanaVoiceActivationVar2Text);
            dialog.LeftButtonContent = AppResources.NLCortanaVoiceActivationIncompleteDialogButtonText;
            dialog.RightButtonContent = AppResources.NLCortanaVoiceActivationCancelButtonText;
            dialog.Show();
            dialog.Dismissed += (s1, e1) =>
                {
                    switch (e1.Result)
                    {
                        // Leaving here runs OnNavigatedFrom, which restores activation and deletes
                        // the recordings.
                        case CustomMessageBoxResult.RightButton:
                            {
                                this.NavigationService.GoBack();
                                break;
                            }
                        // Resume, and any other result, re-attach the handlers removed above and
                        // redraw the current state. The redraw is skipped while a model is being
                        // built or the problem panel is up, because the worker or the panel
                        // carries on from there.
                        case CustomMessageBoxResult.LeftButton:
                        default:
                            {
                                // Re-register event handlers
                                #region
                                this._audioTimeoutTimer.Tick += new EventHandler(this.AudioTimeoutHandler);
                                ListeningPlay.MediaEnded += ListeningPlayEnded;
                                Windows.Phone.Media.Devices.AudioRoutingManager audioRoutingMan = Windows.Phone.Media.Devices.AudioRoutingManager.GetDefault();
                                audioRoutingMan.AudioEndpointChanged += AudioEndpointChanged_Handler;
                                AudioController.Instance.RecordingVerified += this.OnRecordingVerified;
                                AudioController.Instance.RecordingCompleted += this.OnRecordingCompleted;
                                #endregion
                                _problemTimer.Tick += new EventHandler(this.ProblemTimerHandler);
                                if (!_modelCreationBeingDone && (ProblemsPanel.Visibility != Visibility.Visible))
                                {
                                    this.CheckState();
                                }
                                break;
                            }
                    }

                    // Cleared for both outcomes, so back presses are handled normally again.
                    this._skipDialogShown = false;
                };
        }

        /// <summary>
        /// Handles the audio connectivity change event
        /// </summary>
        /// <param name="sender">The audio router</param>
        /// <param name="args">The event data</param>
        private void AudioEndpointChanged_Handler(AudioRoutingManager sender, object args)
        {
            // True whenever audio runs through anything but the default endpoint. It starts false
            // and changes only when this event fires.
            _audioConnected = !Utilities.IsDefaultAudioEndPoint();
        }

        /// <summary>
        /// Sets the instruction text dynamically using tags to
        /// mark text as highlighted
        /// Text code: {0} = Keyword
        /// </summary>
        private void PutInstructionText()
        {
            // Walks the text one character at a time. Plain characters gather into accent-colored
            // runs, and each {d} tag becomes a bold run in the default color. For example, "Say
            // {0} now" yields "Say " in accent, the keyword in bold, then " now" in accent.
            string instructionText = AppResources.NLCortanaVoiceActivationTrainInstructionText;

            // Cleared first, so rebuilding replaces the old runs instead of appending to them.
            this.InstructionTextParagraph.Inlines.Clear();

            // Plain text uses the phone accent color read from application resources.
            SolidColorBrush orangebrush = new SolidColorBrush();
            orangebrush.Color = (Color)Application.Current.Resources["PhoneAccentColor"];
            string currentVal = string.Empty;
            // The index is advanced inside the loop: by 1 for a plain character and by 3 for a
            // tag.
            for (int i = 0; i < instructionText.Length; )
            {
                char c = instructionText.ElementAt(i);

                // We have hit a tag
                if (c == '{')
                {
                    // We have a parsed string which always will be unhighlighted
                    // Add to text region and clear
                    if (currentVal.Length > 0)
                    {
                        // Text gathered before the tag is flushed as its own run, so it stays
                        // ahead of the bold run.
                        Run run = new Run();
                        run.Text = currentVal;
                        run.FontSize = 32;
                        run.FontFamily = new FontFamily("Segoe WP SemiLight");
                        run.Foreground = orangebrush;
                        this.InstructionTextParagraph.Inlines.Add(run);
                        currentVal = string.Empty;
                    }
                    
                    // Only the character after the brace is read, so tags are taken to be one
                    // digit long.
                    char nextChar = instructionText.ElementAt(i + 1);
                    string newText = string.Empty;
                    // Tags 0 and 5 to 8 map to resource strings. Any other digit gives an empty
                    // bold run.
                    switch (nextChar)
                    {
                        case '0':
                            {
                                // Keyword
                                newText = AppResources.NLCortanaVoiceActivationVar0Text;
                                break;
                            }
                        case '5':
                            {
                                newText = AppResources.NLCortanaVoiceActivationBold5Text;
                                break;
                            }
                        case '6':
                            {
                                newText = AppResources.NLCortanaVoiceActivationBold6Text;
                                break;
                            }
                        case '7':
                            {
                                newText = AppResources.NLCortanaVoiceActivationBold7Text;
                                break;
                            }
                        case '8':
                            {
                                newText = AppResources.NLCortanaVoiceActivationBold8Text;
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }

                    // Bold runs keep the default foreground, which sets them apart from the
                    // accent-colored plain text.
                    Run newRun = new Run();
                    newRun.Text = newText;
                    newRun.FontSize = 32;
                    newRun.FontFamily = new FontFamily("Segoe WP SemiLight");
                    newRun.FontWeight = FontWeights.Bold;
                    this.InstructionTextParagraph.Inlines.Add(newRun);

                    // Skips the brace, the digit and the closing brace together.
                    i = i + 3;

                }
                else
                {
                    // Append the unhighlighted text
                    currentVal += c;
                    i++;

                    // We are at the end of the text, process last text sequence
                    if (i == instructionText.Length)
                    {
                        // The last plain segment is flushed once the final character has been
                        // read. If the text ends in a tag, nothing is left to flush.
                        Run newRun = new Run();
                        newRun.Text = currentVal;
                        newRun.FontSize = 32;
                        newRun.FontFamily = new FontFamily("Segoe WP SemiLight");
                        newRun.Foreground = orangebrush;
                        this.InstructionTextParagraph.Inlines.Add(newRun);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the done text dynamically using tags to
        /// mark text as highlighted
        /// Text code: {0} = Keyword
        /// </summary>
        private void PutDoneText()
        {
            // {1} is replaced before parsing, so only {0} and {9} tags reach the loop below.
            string doneText = AppResources.NLCortanaVoiceActivationCompleteSuccessText.Replace("{1}", AppResources.NLCortanaVoiceActivationVar1Text);

            this.DoneTextParagraph.Inlines.Clear();

            SolidColorBrush orangebrush = new SolidColorBrush();
            orangebrush.Color = (Color)Application.Current.Resources["PhoneAccentColor"];
            string currentVal = string.Empty;
            // Uses the same character walk as PutInstructionText, with tag 9 in place of tags 5 to
            // 8.
            for (int i = 0; i < doneText.Length; )
            {
                char c = doneText.ElementAt(i);

                // We have hit a tag
                if (c == '{')
                {
                    // We have a parsed string which always will be unhighlighted
                    // Add to text region and clear
                    if (currentVal.Length > 0)
                    {
                        Run run = new Run();
                        run.Text = currentVal;
                        run.FontSize = 32;
                        run.FontFamily = new FontFamily("Segoe WP SemiLight");
                        run.Foreground = orangebrush;
                        this.DoneTextParagraph.Inlines.Add(run);
                        currentVal = string.Empty;
                    }

                    char nextChar = doneText.ElementAt(i + 1);
                    string newText = string.Empty;
                    switch (nextChar)
                    {
                        case '0':
                            {
                                // Keyword
                                newText = AppResources.NLCortanaVoiceActivationVar0Text;
                                break;
                            }
                        case '9':
                            {
                                newText = AppResources.NLCortanaVoiceActivationBold9Text;
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }

                    Run newRun = new Run();
                    newRun.Text = newText;
                    newRun.FontSize = 32;
                    newRun.FontFamily = new FontFamily("Segoe WP SemiLight");
                    newRun.FontWeight = FontWeights.Bold;
                    this.DoneTextParagraph.Inlines.Add(newRun);

                    i = i + 3;

                }
                else
                {
                    // Append the unhighlighted text
                    currentVal += c;
                    i++;

                    // We are at the end of the text, process last text sequence
                    if (i == doneText.Length)
                    {
                        Run newRun = new Run();
                        newRun.Text = currentVal;
                        newRun.FontSize = 32;
                        newRun.FontFamily = new FontFamily("Segoe WP SemiLight");
                        newRun.Foreground = orangebrush;
                        this.DoneTextParagraph.Inlines.Add(newRun);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the problem text dynamically using tags to
        /// mark text as highlighted
        /// </summary>
        private void PutProblemText()
        {
            // The text depends on the endpoint at the moment the panel opens. The default endpoint
            // gets the general message, and any other endpoint gets the accessory message.
            string problemText = string.Empty;
            if(Utilities.IsDefaultAudioEndPoint())
            {
                problemText = AppResources.NLCortanaVoiceActivationUnclearText;
            }
            else
            {
                problemText = AppResources.NLCortanaVoiceActivationUnclearAccessoryText;
            }

            this.ProblemTextParagraph.Inlines.Clear();

            SolidColorBrush orangebrush = new SolidColorBrush();
            orangebrush.Color = (Color)Application.Current.Resources["PhoneAccentColor"];
            string currentVal = string.Empty;
            // Uses the same character walk as PutInstructionText, but knows only tags 5, 6 and 7;
            // any other digit gives an empty bold run.
            for (int i = 0; i < problemText.Length; )
            {
                char c = problemText.ElementAt(i);

                // We have hit a tag
                if (c == '{')
                {
                    // We have a parsed string which always will be unhighlighted
                    // Add to text region and clear
                    if (currentVal.Length > 0)
                    {
                        Run run = new Run();
                        run.Text = currentVal;
                        run.FontSize = 32;
                        run.FontFamily = new FontFamily("Segoe WP SemiLight");
                        run.Foreground = orangebrush;
                        this.ProblemTextParagraph.Inlines.Add(run);
                        currentVal = string.Empty;
                    }

                    char nextChar = problemText.ElementAt(i + 1);
                    string newText = string.Empty;
                    switch (nextChar)
                    {
                        case '5':
                            {
                                newText = AppResources.NLCortanaVoiceActivationBold5Text;
                                break;
                            }
                        case '6':
                            {
                                newText = AppResources.NLCortanaVoiceActivationBold6Text;
                                break;
                            }
                        case '7':
                            {
                                newText = AppResources.NLCortanaVoiceActivationBold7Text;
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }

                    Run newRun = new Run();
                    newRun.Text = newText;
                    newRun.FontSize = 32;
                    newRun.FontFamily = new FontFamily("Segoe WP SemiLight");
                    newRun.FontWeight = FontWeights.Bold;
                    this.ProblemTextParagraph.Inlines.Add(newRun);

                    i = i + 3;

                }
                else
                {
                    // Append the unhighlighted text
                    currentVal += c;
                    i++;

                    // We are at the end of the text, process last text sequence
                    if (i == problemText.Length)
                    {
                        Run newRun = new Run();
                        newRun.Text = currentVal;
                        newRun.FontSize = 32;
                        newRun.FontFamily = new FontFamily("Segoe WP SemiLight");
                        newRun.Foreground = orangebrush;
                        this.ProblemTextParagraph.Inlines.Add(newRun);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the top text dynamically, marks the check box to the left as filled
        /// </summary>
        private void PutTopText()
        {
            string topText = string.Empty;
            // While a recording is really running, the prompt is the Say1 text and the current
            // attempt's check ring is thickened to 5. Between attempts the prompt names the next
            // attempt, and FirstTalk shows none.
            if (_reallyListening)
            {
                topText = AppResources.NLCortanaVoiceActivationTrainSay1Text;
                switch (this._pageState)
                {
                    case PageState.FirstTalk:
                        {
                            this.FirstCheck.StrokeThickness = 5;
                            break;
                        }
                    case PageState.SecondTalk:
                        {
                            this.SecondCheck.StrokeThickness = 5;
                            break;
                        }
                    case PageState.ThirdTalk:
                        {
                            this.ThirdCheck.StrokeThickness = 5;
                            break;
                        }
                    case PageState.FourthTalk:
                        {
                            this.FourthCheck.StrokeThickness = 5;
                            break;
                        }
                    case PageState.FifthTalk:
                        {
                            this.FifthCheck.StrokeThickness = 5;
                            break;
                        }
                }
            }
            else
            {
                switch (this._pageState)
                {
                    case PageState.FirstTalk:
                        {
                            topText = string.Empty;
                            break;
                        }
                    case PageState.SecondTalk:
                        {
                            topText = AppResources.NLCortanaVoiceActivationTrainSay2Text;
                            break;
                        }
                    case PageState.ThirdTalk:
                        {
                            topText = AppResources.NLCortanaVoiceActivationTrainSay3Text;
                            break;
                        }
                    case PageState.FourthTalk:
                        {
                            topText = AppResources.NLCortanaVoiceActivationTrainSay4Text;
                            break;
                        }
                    case PageState.FifthTalk:
                        {
                            topText = AppResources.NLCortanaVoiceActivationTrainSay5Text;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }

            this.TopTextParagraph.Inlines.Clear();

            // The prompt is split twice to cut out the first braced tag. The part before the first
            // { and the part after the first } become accent runs, with the keyword between them
            // in the default color; for "Say {0} again" that gives "Say ", the keyword, then "
            // again". A prompt without both braces, including the empty FirstTalk prompt, leaves
            // the paragraph empty.
            string[] sliced = topText.Split(new char[] { '{' });
            string[] firstSliced = topText.Split(new char[] { '}' });

            if (sliced.Length > 1 && firstSliced.Length > 1)
            {
                Run run = new Run();
                run.Text = sliced.ElementAt(0);
                run.FontSize = 42;
                run.FontFamily = new FontFamily("Segoe WP SemiLight");
                SolidColorBrush orangebrush = new SolidColorBrush();
                orangebrush.Color = (Color)Application.Current.Resources["PhoneAccentColor"];
                run.Foreground = orangebrush;
                var newRun = new Run();
                newRun.Text = firstSliced.ElementAt(1);
                newRun.FontSize = 42;
                newRun.FontFamily = new FontFamily("Segoe WP SemiLight");
                newRun.Foreground = orangebrush;

                var smallRun = new Run();
                smallRun.FontSize = 42;
                // Whatever tag sits inside the braces, the keyword is shown in its place.
                smallRun.Text = AppResources.NLCortanaVoiceActivationVar0Text;
                smallRun.FontFamily = new FontFamily("Segoe WP SemiLight");
                this.TopTextParagraph.Inlines.Add(run);
                this.TopTextParagraph.Inlines.Add(smallRun);
                this.TopTextParagraph.Inlines.Add(newRun);
            }

            return;
        }

        /// <summary>
        /// Discover what index is currently free
        /// </summary>
        /// <returns>The index of the first free slot</returns>
        private int GetNextFreeIndex()
        {
            // Returns the smallest non-negative index with no stored recording. For example,
            // recordings {0, 1, 3} give 2, and no recordings give 0.
            int result = 0;
            int[] indices = AudioController.Instance.GetRecordings();

            if (indices == null)
            {
                return 0;
            }

            List<int> recordList = new List<int>(indices);
            // Counts upward until it reaches an index not in the list; this ends because the list
            // is finite.
            while (recordList.Contains(result))
            {
                result++;
            }

            return result;
        }

        /// <summary>
        /// Method for advancing the listening pages state
        /// depending on what state we are presently in
        /// </summary>
        private void CheckState()
        {
            // Redraws the page for _pageState and starts that state's work. Callers change
            // _pageState first and then call this.
            switch (_pageState)
            {
                // Starts or restarts a session. Every recording already stored becomes an older
                // recording to re-verify after the five new ones, the check marks are emptied, and
                // new recordings begin at the first free index. After a failed build with
                // recordings 0 to 4 stored, for example, the list becomes 0 to 4 and recording
                // resumes at index 5.
                case PageState.Continue:
                    {
                        int[] oldRecordings = AudioController.Instance.GetRecordings();
                        if (oldRecordings != null)
                        {
                            this._oldRecordingsToVerify = new List<int>(oldRecordings);
                        }

                        // _markingState 0 means the next accepted recording fills FirstCheck.
                        this._markingState = 0;
                        this.FirstCheck.Fill = null;
                        this.SecondCheck.Fill = null;
                        this.ThirdCheck.Fill = null;
                        this.FourthCheck.Fill = null;
                        this.FifthCheck.Fill = null;
                        _verifyingOldRecordings = false;

                        // Idle detection is switched off on the start screen, so the phone does
                        // not lock from inactivity while the user reads the instructions.
                        PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
                        FigureActive.Visibility = Visibility.Visible;
                        DoneTextPanel.Visibility = Visibility.Collapsed;
                        _currentRecordingIndex = GetNextFreeIndex();
                        _initialRecordingIndex = _currentRecordingIndex;
                        // Kept so the completion report can count how many samples this session
                        // added.
                        _initialRecordingCount = _oldRecordingsToVerify.Count;

                        // Instruction text
                        this.InstructionText.Visibility = Visibility.Visible;

                        // bottom panel
                        BottomPanel.Visibility = Visibility.Collapsed;

                        // bottom bar
                        BottomBar.Visibility = Visibility.Collapsed;

                        // Cancel / continue button
                        StartButton.Visibility = Visibility.Visible;
                        StartButton.Content = AppResources.NLCortanaVoiceActivationTapContinueText;
                        ContinueCancelGrid.Visibility = Visibility.Collapsed;
                        ContinuePlayButton.Visibility = Visibility.Collapsed;

                        break;
                    }

                // One branch serves all five talk states. _reallyListening decides whether
                // recording starts now or waits behind the continue/cancel buttons.
                case PageState.FirstTalk:
                case PageState.SecondTalk:
                case PageState.ThirdTalk:
                case PageState.FourthTalk:
                case PageState.FifthTalk:
                    {
                        // Bottom panel
                        BottomPanel.Visibility = Visibility.Visible;

                        // Cancel / continue button
                        this.StartButton.Visibility = Visibility.Collapsed;
                        this.TryAgainCancelGrid.Visibility = Visibility.Collapsed;
                        BottomBar.Visibility = Visibility.Collapsed;

                        // Listening play and figure
                        ContinuePlayButton.Visibility = Visibility.Collapsed;
                        FigureActive.Visibility = Visibility.Collapsed;
                        ContentPanel.Visibility = Visibility.Visible;
                        ShowListeningAnimation();

                        // Text box
                        InstructionText.Visibility = Visibility.Collapsed;
                        TopText.Visibility = Visibility.Visible;
                        // PutTopText reads both _pageState and _reallyListening, so both must be
                        // set before this call.
                        PutTopText();
                        TopText.Visibility = Visibility.Visible;

                        // Only do this when actually clicking the start button
                        if (_reallyListening)
                        {
                            // The cue plays before StartRecording. The timeout timer and
                            // EnableTraining start only when the cue ends, in ListeningPlayEnded.
                            ListeningPlay.Play();

                            BottomBar.Visibility = Visibility.Visible;
                            ContinueCancelGrid.Visibility = Visibility.Collapsed;
                            // Records into _currentRecordingIndex; the returned value is only
                            // logged.
                            bool TestResult = AudioController.Instance.StartRecording(_currentRecordingIndex);
                            this.BottomText.Text = AppResources.NLCortanaVoiceActivationListeningText;

                            if (ETWLogger.Instance != null)
                            {
                                ETWLogger.Instance.LogInfo("VA UI: Recording started: " + TestResult);
                            }
                        }
                        else
                        {
                            // Between attempts the listening animation stops on its current frame.
                            // The next ShowListeningAnimation call restarts this same timer,
                            // because the circle is still visible.
                            _animationTimer.Stop();

                            BottomBar.Visibility = Visibility.Collapsed;
                            ContinueCancelGrid.Visibility = Visibility.Visible;
                        }
                        break;
                    }

                // Verification starts only if audio stayed on the default endpoint and the page
                // was not covered. Otherwise the attempt fails without asking AudioController. The
                // verification result comes back through OnRecordingVerified.
                case PageState.Thinking:
                case PageState.Thinking2:
                case PageState.Thinking3:
                case PageState.Thinking4:
                case PageState.Thinking5:
                    {
                        if (_audioConnected || _obscured)
                        {
                            ErrorPlay.Play();
                            this.ShowProblemPanel();
                        }
                        else
                        {
                            AudioController.Instance.VerifyRecording(_currentRecordingIndex);
                        }
                        break;
                    }

                case PageState.TrainingDone:
                    {
                        FigureActive.Visibility = Visibility.Collapsed;

                        // If battery saving is on and activation is off, the user is asked first.
                        // A yes enables activation and comes back here, where this check then
                        // passes.
                        if (Utilities.IsPowerSavingOn() && !ModelController.Instance.IsEnabled)
                        {
                            ShowBatterySaverOnDialog();
                            return;
                        }

                        PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;

                        HideThinkingAnimation();

                        BottomPanel.Visibility = Visibility.Collapsed;
                        ContentPanel.Visibility = Visibility.Visible;
                        TopText.Visibility = Visibility.Collapsed;
                        DoneTextPanel.Visibility = Visibility.Visible;
                        // Activation is switched on here for the finished session, so
                        // OnNavigatedFrom leaves it on.
                        ModelController.Instance.IsEnabled = true;
                        BottomBar.Visibility = Visibility.Collapsed;
                        StartButton.Visibility = Visibility.Visible;
                        this.StartButton.Content = AppResources.NLCortanaVoiceControlTapCloseText;

                        break;
                    }
            }
        }

        /// <summary>
        /// Helper method generic for showing animation
        /// </summary>
        /// <param name="startIndex">Start index of animation</param>
        /// <param name="endIndex">End index of animation</param>
        /// <param name="path">Path to image to load</param>
        /// <param name="targetImage">Target image for animation</param>
        private void ShowAnimationGeneric(uint startIndex, uint endIndex, string path, Image targetImage)
        {
            // A new timer is created on each call and stored in the shared field, which
            // HideAnimationGeneric stops and clears.
            _animationTimer = new DispatcherTimer();

            _animationTimer.Interval = TimeSpan.FromMilliseconds(ANIMATION_INTERVAL);

            // Accent color and theme are read once per call, so a theme change appears only after
            // the animation is shown again.
            Color accent = (Color)Application.Current.Resources["PhoneAccentColor"];
            bool lightTheme = false;
            if ((Visibility)Resources["PhoneLightThemeVisibility"] == Visibility.Visible)
            {
                lightTheme = true;
            }

            // Draw with accent color
            WriteableBitmap wb = null;
            BitmapImage image = null;
            _animationTimer.Tick += new EventHandler(delegate(Object oo, EventArgs ee)
            {
                // The counter advances on every tick, but a frame is loaded only while the counter
                // lies within this animation's range.
                if (_currentAnimationIndex >= startIndex && _currentAnimationIndex <= endIndex)
                {
                    // Frame files are numbered with three digits; for example, index 7 with the
                    // listening path gives "/Assets/ListeningAnimation/frame_007.gif".
                    string fileName = path + _currentAnimationIndex.ToString("000") + ".gif";

                    // A frame that fails to load is skipped silently, and the counter still moves
                    // on.
                    try
                    {
                        image = new BitmapImage(new Uri(fileName, UriKind.Relative));

                        // Recoloring runs once the GIF has decoded. Each pixel is an int copied
                        // into four bytes, and the code treats offsets 0, 1, 2 and 3 as blue,
                        // green, red and alpha.
                        image.ImageOpened += new EventHandler<System.Windows.RoutedEventArgs>(delegate(object ob, System.Windows.RoutedEventArgs eb)
                            {
                                wb = new WriteableBitmap(image);
                                int[] ary = wb.Pixels;

                                // Four bytes per pixel; for example, a 100-pixel frame needs a
                                // 400-byte buffer.
                                byte[] bytes = new byte[ary.Length * 4];
                                System.Buffer.BlockCopy(ary, 0, bytes, 0, ary.Length * 4);

                                for (int i = 0; i < ary.Length; i++)
                                {
                                    // j is the byte offset of pixel i in the buffer.
                                    int j = i * 4;
                                    // Seems that luminance is R of ARGB
                                    int lum = bytes[j];
                                    // Don't apply Accent to Alpha channel
                                    if (lum == 0)
                                    {
                                        // Alpha channel here
                                        bytes[j + 3] = 0;
                                    }
                                    else
                                    {
                                        // The dark theme scales the accent by the pixel's level:
                                        // level 128 with accent red 200 gives red 100. The light
                                        // theme blends from white toward the accent: the same
                                        // inputs give 200 + 0.498 × 55, about 227. Pixels at level
                                        // 0 were made transparent above.
                                        double dlum = lum / 255.0;

                                        if (lightTheme)
                                        {
                                            double dinvlum = 1.0 - dlum;
                                            // Invert color for lighttheme
                                            bytes[j] = (byte)(accent.B + (dinvlum * (255 - accent.B)));
                                            bytes[j + 1] = (byte)(accent.G + (dinvlum * (255 - accent.G)));
                                            bytes[j + 2] = (byte)(accent.R + (dinvlum * (255 - accent.R)));
                                        }
                                        else
                                        {
                                            bytes[j] = (byte)(accent.B* dlum);
                                            bytes[j + 1] = (byte)(accent.G* dlum);
                                            bytes[j + 2] = (byte)(accent.R* dlum);
                                        }
                                    }
                                }

                                // The recolored bytes are copied back over the bitmap's pixel
                                // array before it becomes the image source.
                                System.Buffer.BlockCopy(bytes, 0, wb.Pixels, 0, bytes.Length);
                                targetImage.Source = wb;
                        });
                        // None makes the image decode at once instead of waiting until it is
                        // displayed, so ImageOpened fires for a bitmap that is never placed in the
                        // visual tree itself.
                        image.CreateOptions = BitmapCreateOptions.None;
                    }

                    catch (Exception) 
                    { }
                }

                _currentAnimationIndex++;

                // Wraps after frame 79, so the counter runs from 0 to 79.
                if(_currentAnimationIndex == LAST_ANIMATION_INDEX)
                {
                    _currentAnimationIndex = 0;
                }
            });

            _animationTimer.Start();
        }


        /// <summary>
        /// Helper method showing thinking animation
        /// </summary>
        private void ShowThinkingAnimation()
        {
            // A visible circle means its animation was already set up. Only a stopped timer is
            // restarted, and the frame counter continues where it was.
            if(ThinkingCircle.Visibility == System.Windows.Visibility.Visible)
            {
                // already visible
                if(!_animationTimer.IsEnabled)
                {
                    _animationTimer.Start();
                }
                return;
            }

            ThinkingCircle.Visibility = System.Windows.Visibility.Visible;
            ShowAnimationGeneric(START_THINKING_ANIMATION_INDEX, END_THINKING_ANIMATION_INDEX, "/Assets/ThinkingAnimation/frame_", ThinkingCircle);
        }

        /// <summary>
        /// Helper method showing listening animation
        /// </summary>
        private void ShowListeningAnimation()
        {
            // Works the same way as ShowThinkingAnimation, but for the listening circle and frames
            // 0 to 31.
            if(ListeningCircle.Visibility == System.Windows.Visibility.Visible)
            {
                // already visible
                if(!_animationTimer.IsEnabled)
                {
                    _animationTimer.Start();
                }
                return;
            }

            ListeningCircle.Visibility = System.Windows.Visibility.Visible;
            ShowAnimationGeneric(START_LISTENING_ANIMATION_INDEX, END_LISTENING_ANIMATION_INDEX, "/Assets/ListeningAnimation/frame_", ListeningCircle);
        }

        /// <summary>
        /// Helper method to remove animation
        /// </summary>
        private void HideAnimationGeneric()
        {
            // Resets the counter so the next animation starts at frame 0. The field is nulled
            // because ShowAnimationGeneric creates a fresh timer.
            _currentAnimationIndex = 0;
            if(_animationTimer != null)
            {
                _animationTimer.Stop();
            }
            _animationTimer = null;
        }

        /// <summary>
        /// Helper method to remove thinking animation
        /// </summary>
        private void HideThinkingAnimation()
        {
            this.HideAnimationGeneric();
            ThinkingCircle.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Helper method to remove listening animation
        /// </summary>
        private void HideListeningAnimation()
        {
            this.HideAnimationGeneric();
            ListeningCircle.Visibility = System.Windows.Visibility.Collapsed;
        }
        
        /// <summary>
        /// Returns the keyword phrase used for training
        /// </summary>
        /// <returns>The localized training string</returns>
        private string TrainingString()
        {
            // Index 0 selects the first keyword phrase.
            return ModelController.Instance.GetKeywordPhrase(0);
        }

        /// <summary>
        /// Method to handle clicking the clear bottom control
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event data</param>
        private void BottomClicked(object sender, RoutedEventArgs e)
        {
            // Not having a button is just like the continue button
            if (this.ProblemsPanel.Visibility == Visibility.Visible)
            {
                // Tapping the bottom area while the problem panel is up counts as choosing
                // continue on that panel.
                ProblemContinueClicked(sender, e);
            }
        }

        /// <summary>
        /// Method for marking a recording as done
        /// </summary>
        private void MarkRecordingDone()
        {
            // _markingState counts accepted recordings: 0 fills FirstCheck and 4 fills FifthCheck.
            // Values of 5 or more fill nothing but still count upward.
            switch (this._markingState)
            {
                case 0:
                    {
                        this.FirstCheck.Fill = this.FirstCheck.Stroke;
                        break;
                    }
                case 1:
                    {
                        this.SecondCheck.Fill = this.SecondCheck.Stroke;
                        break;
                    }
                case 2:
                    {
                        this.ThirdCheck.Fill = this.ThirdCheck.Stroke;
                        break;
                    }
                case 3:
                    {
                        this.FourthCheck.Fill = this.FourthCheck.Stroke;
                        break;
                    }
                case 4:
                    {
                        this.FifthCheck.Fill = this.FifthCheck.Stroke;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            this._markingState++;
        }

        /// <summary>
        /// Method for handling recording verification event
        /// </summary>
        /// <param name="args">The event data</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Required step in checking if correct state happening")]
        private void OnRecordingVerified(RecordingVerifiedEventArgs args)
        {
            if (ETWLogger.Instance != null)
            {
                ETWLogger.Instance.LogInfo("VA UI: Recording verified: " + args.Status + " conf: " + args.ConfidenceLevel);
            }

            // While older recordings are being re-verified, each result is ignored except to start
            // the next verification. The list is used from the front, and an empty list starts the
            // model build.
            if (this._verifyingOldRecordings)
            {
                if (this._oldRecordingsToVerify.Count == 0)
                {
                    this.DoModelCreation();
                }
                else
                {
                    int temp = this._oldRecordingsToVerify[0];
                    this._oldRecordingsToVerify.RemoveAt(0);
                    AudioController.Instance.VerifyRecording(temp);
                }
            }
            else
            {
                // A new recording is kept only when it succeeds with enough confidence. A low
                // score or any non-success status discards and deletes it and leaves the index
                // unchanged, so the retry records into the same slot.
                if (args.Status == RecordingStatus.Success)
                {
                    if (args.ConfidenceLevel >= _acceptedConfidence)
                    {
                        // The accepted recording now occupies the current index, so the next free
                        // index is looked up for the following attempt.
                        this._currentRecordingIndex = GetNextFreeIndex();
                    }
                    else
                    {
                        AudioController.Instance.DiscardRecording(this._currentRecordingIndex);

                        AudioController.Instance.DeleteRecording(this._currentRecordingIndex);
                        // UI work goes through the dispatcher, while the page state and index are
                        // updated directly in this handler.
                        Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ErrorPlay.Play();
                            HideThinkingAnimation();
                            this.ShowProblemPanel();
                        }));

                        return;
                    }

                    // The check mark is filled on the UI thread; the flow below continues without
                    // waiting for it.
                    Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                       {
                            this.MarkRecordingDone();
                       }));

                    // After the fifth accepted recording, any older recordings are verified in
                    // turn before the model is built. With none, the build starts at once.
                    if (this._pageState == LAST_THINKING_PHASE)
                    {
                        if (this._oldRecordingsToVerify.Count > 0)
                        {
                            int temp = this._oldRecordingsToVerify[0];

                            this._oldRecordingsToVerify.RemoveAt(0);
                            // The flag is set before the call, so this verification's result takes
                            // the re-verification branch above.
                            this._verifyingOldRecordings = true;

                            AudioController.Instance.VerifyRecording(temp);
                        }
                        else
                        {
                            this.DoModelCreation();
                        }
                    }
                    else
                    {
                        // A thinking state is followed directly by the next talk state; for
                        // example, Thinking2 becomes ThirdTalk. _reallyListening is already false,
                        // so CheckState shows the continue/cancel buttons for the next attempt.
                        this._pageState++;

                        Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.CheckState();
                        }));
                    }
                }
                else
                {
                    Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ErrorPlay.Play();
                        HideThinkingAnimation();
                        AudioController.Instance.DiscardRecording(this._currentRecordingIndex);

                        AudioController.Instance.DeleteRecording(this._currentRecordingIndex);
                        this.ShowProblemPanel();
                    }));
                }
            }
        }

        /// <summary>
        /// Method to handle the corpus creation and model creation
        /// </summary>
        private void DoModelCreation()
        {
            // The thinking cue and animation replace the listening ones, and the prompt is hidden
            // while the build runs.
            Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                BottomPanel.Visibility = Visibility.Collapsed;
                this.ThinkingPlay.Play();
                this.HideListeningAnimation();
                this.ShowThinkingAnimation();
                this.BottomText.Text = AppResources.NLCortanaVoiceActivationThinkingText;
                this.TopText.Visibility = Visibility.Collapsed;
            }));

            BackgroundWorker bw = new BackgroundWorker();

            // The build runs on a worker thread, and only its result is handed back to the UI
            // thread.
            bw.DoWork += new DoWorkEventHandler(
            delegate(object s, DoWorkEventArgs argss)
            {
                // Set inside the worker, so it becomes true only once the work has begun.
                // OnNavigatedTo and the skip dialog check it to avoid redrawing the page in the
                // middle of a build.
                this._modelCreationBeingDone = true;

                // The existing model for 0, 0 is deleted before a new one is created under
                // DEFAULT_USER_NAME.
                ModelController.Instance.DeleteUserModel(0, 0);
                bool success = ModelController.Instance.CreateUserModel(0, 0, DEFAULT_USER_NAME);

                Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A problem panel still open from an earlier failure is closed and its timer
                    // stopped, so it cannot open the error dialog over the result.
                    if (ProblemsPanel.Visibility == Visibility.Visible)
                    {
                        this._problemTimer.Stop();
                        ProblemsPanel.Visibility = Visibility.Collapsed;
                        ContentPanel.Visibility = Visibility.Visible;
                    }

                    if(success)
                    {
                        // Success records that a model exists, marks the page done and turns
                        // activation on before the completion screen is drawn.
                        Settings.SetFtuModel(true);
                        this._pageState = PageState.TrainingDone;
                        ModelController.Instance.IsEnabled = true;
                        int numRecs = 0;
                        int[] recs = AudioController.Instance.GetRecordings();
                        if (recs != null)
                        {
                            numRecs = recs.Length;
                        }

                        AppAnalytics.Instance.ReportEvent("Voice activation turned on " + ModelController.Instance.SpeechLanguage);

                        // Reports how many samples this session added and the total. For example,
                        // 3 older and 5 new recordings give "Training finished 5 samples, total
                        // 8".
                        string temp = "Training finished " + (numRecs - this._initialRecordingCount) + 
                            " samples, total " + numRecs + ", session " + Settings.GetSessionNumber();
                        AppAnalytics.Instance.ReportEvent(temp);
                        // The session counter increases once per successful build.
                        Settings.SetSessionNumber(Settings.GetSessionNumber() + 1);

                        // _pageState is now TrainingDone, so this shows the completion screen and
                        // the close button.
                        this.CheckState();
                    }
                    else 
                    {
                        ErrorPlay.Play();
                        HideThinkingAnimation();

                        // The failed dialog then offers either a retry from Continue or leaving
                        // the page.
                        this.ShowTrainingFailedDialog();
                    }

                    // Cleared on the UI thread after either outcome.
                    this._modelCreationBeingDone = false;
                }));
            });

            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Method to handle recording completed
        /// </summary>
        /// <param name="args">The event data</param>
        private void OnRecordingCompleted(RecordingCompletedEventArgs args)
        {
            // Cleared at once, so a later CheckState treats the next talk state as waiting for the
            // continue button.
            _reallyListening = false;
            Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                this._audioTimeoutTimer.Stop();

                // A completion that arrives while the problem panel is open, or before a session
                // starts, is dropped without changing state. This branch also clears
                // _speechSynthPlaying, which a PlayRecording example leaves set.
                if (ProblemsPanel.Visibility == Visibility.Visible || this._pageState == PageState.Continue)
                {
                    this._speechSynthPlaying = false;
                    return;
                }

                AudioController.Instance.StopRecording();

                if (ETWLogger.Instance != null)
                {
                    ETWLogger.Instance.LogInfo("VA UI: Recording completed :" + args.Status);
                }

                // Success moves the talk state to its thinking state, for example SecondTalk to
                // Thinking2, and CheckState starts verification. Any other status keeps the talk
                // state for the retry.
                if (args.Status == RecordingStatus.Success)
                {
                    this._pageState++;
                    this.CheckState();
                }
                else
                {
                    ErrorPlay.Play();
                    this.ShowProblemPanel();
                }
            }));
        }

        /// <summary>
        /// Audio recording timeout handler
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event data</param>
        private void AudioTimeoutHandler(object sender, EventArgs e)
        {
            // Fires 15 s after the listening cue ends unless a completion stopped it first. It
            // ends the recording and counts the attempt as failed.
            Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                AudioController.Instance.StopRecording();
                this._audioTimeoutTimer.Stop();
                ErrorPlay.Play();
                this.ShowProblemPanel();
            }));
        }

        /// <summary>
        /// Change the state to a problem state
        /// </summary>
        private void ShowProblemPanel()
        {
            // Puts the page into the problem view that every failed attempt uses. _obscured is
            // reset so the next attempt starts clean.
            _obscured = false;
            FigureActive.Visibility = Visibility.Visible;
            ProblemsPanel.Visibility = Visibility.Visible;
            ContinuePlayButton.Visibility = Visibility.Visible;
            ContentPanel.Visibility = Visibility.Collapsed;
            BottomPanel.Visibility = Visibility.Collapsed;
            ContinueCancelGrid.Visibility = Visibility.Collapsed;
            TryAgainCancelGrid.Visibility = Visibility.Visible;
            BottomBar.Visibility = Visibility.Collapsed;
            HideListeningAnimation();
            // Rebuilt each time so the text matches the current audio endpoint.
            this.PutProblemText();

            // If the user does nothing for 15 s, ProblemTimerHandler replaces the panel's prompt
            // with the training error dialog.
            _problemTimer.Interval = TimeSpan.FromMilliseconds(AUDIO_TIMEOUT);
            _problemTimer.Start();
        }
        
        /// <summary>
        /// Method to handle the continue button being clicked
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The arguments for the event</param>
        private void ProblemContinueClicked(object sender, RoutedEventArgs e)
        {
            // Ignored while an example is playing.
            if (_speechSynthPlaying)
            {
                return;
            }

            _problemTimer.Stop();
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;

            this.ProblemsPanel.Visibility = Visibility.Collapsed;
            this.ContentPanel.Visibility = Visibility.Visible;

            // A failed verification leaves the page in a thinking state, so it is rolled back to
            // the talk state before it, for example Thinking3 to ThirdTalk. A failure during
            // recording already sits in a talk state. CheckState then redraws that talk state.
            if (this._pageState == PageState.Thinking || this._pageState == PageState.Thinking2 ||
                this._pageState == PageState.Thinking3 || this._pageState == PageState.Thinking4 || 
                this._pageState == PageState.Thinking5)
            {
                this._pageState--;
            }

            this.CheckState();
        }
        
        /// <summary>
        /// Timer handler for problem dialog timeout
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event parameters</param>
        private void ProblemTimerHandler(object sender, EventArgs e)
        {
            // Stopped first so the dialog opens only once per panel.
            _problemTimer.Stop();

            ShowTrainingErrorDialog();
        }

        /// <summary>
        /// Shows the battery saver is on dialog
        /// </summary>
        private void ShowBatterySaverOnDialog()
        {
            CustomMessageBox dialog = new CustomMessageBox();
            dialog.Caption = string.Format(AppResources.NLCortanaVoiceActivationTurnOnDialogTitleText, "", "", AppResources.NLCortanaVoiceActivationVar2Text);
            dialog.Message = string.Format(AppResources.NLCortanaVoiceActivationTurnOnDialogText, "", "", AppResources.NLCortanaVoiceActivationVar2Text);
            dialog.LeftButtonContent = AppResources.NLCortanaVoiceActivationYesButtonText;
            dialog.RightButtonContent = AppResources.NLCortanaVoiceActivationNoButtonText;
            // Yes enables activation and calls CheckState again, which then skips this dialog
            // because activation is on. No, or any other result, leaves the page.
            dialog.Dismissed += (s1, e1) =>
                {
                    switch (e1.Result)
                    {
                        case CustomMessageBoxResult.LeftButton:
                            {
                                ModelController.Instance.IsEnabled = true;
                                CheckState();
                                break;
                            }
                        case CustomMessageBoxResult.RightButton:
                        default:
                            {
                                this.NavigationService.GoBack();
                                break;
                            }
                    }
                };

            dialog.Show();
        }

        private void ShowTrainingFailedDialog()
        {
            // Shown when the model build fails. The left button leaves the page. The right button
            // returns to Continue and starts over, keeping the recordings made so far as older
            // ones to re-verify.
            CustomMessageBox dialog = new CustomMessageBox();
            dialog.Caption = AppResources.NLCortanaVoiceActivationFailureDialogTitleText;
            dialog.Message = string.Format(AppResources.NLCortanaVoiceActivationFailureDialogText, "", AppResources.NLCortanaVoiceActivationVar2Text);
            dialog.RightButtonContent = AppResources.NLCortanaVoiceActivationDialogTryAgainButtonText;
            dialog.LeftButtonContent = AppResources.NLCortanaVoiceActivationLaterButtonText;
            dialog.Dismissed += (s1, e1) =>
                {
                    switch (e1.Result)
                    {
                        case CustomMessageBoxResult.LeftButton:
                            {
                                this.NavigationService.GoBack();
                                break;
                            }
                        case CustomMessageBoxResult.RightButton:
                            {
                                // Clear the done text panel visibility
                                this.DoneTextPanel.Visibility = Visibility.Collapsed;
                                this._pageState = PageState.Continue;
                                this.CheckState();
                                break;
                            }
                        default:
                            {
                                this.NavigationService.GoBack();
                                break;
                            }
                    }
                };

            dialog.Show();
        }

        /// <summary>
        /// Shows the error dialog on timeout
        /// </summary>
        private void ShowTrainingErrorDialog()
        {
            // The flag lets OnNavigatedTo show this dialog again after a return, and it keeps
            // OnBackKeyPress from opening a second one.
            this._showTrainingError = true;

            // A one-minute timer switches idle detection off if the dialog is still open by then;
            // choosing resume stops the timer first.
            DispatcherTimer screenTimeoutTimer = new DispatcherTimer();
            screenTimeoutTimer.Interval = TimeSpan.FromMinutes(1);
            screenTimeoutTimer.Start();
            screenTimeoutTimer.Tick += new EventHandler((object oo, EventArgs ee) =>
                {
                    screenTimeoutTimer.Stop();
                    PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
                });

            CustomMessageBox dialog = new CustomMessageBox();
            dialog.Caption = AppResources.NLCortanaVoiceActivationIncompleteDialogTitleText;
            dialog.Message = string.Format(AppResources.NLCortanaVoiceActivationIncompleteDialogText, "", AppResources.NLCortanaVoiceActivationVar1Text, AppResources.NLCortanaVoiceActivationVar2Text);
            dialog.LeftButtonContent = AppResources.NLCortanaVoiceActivationIncompleteDialogButtonText;
            dialog.RightButtonContent = AppResources.NLCortanaVoiceActivationCancelButtonText;
            // Cancel leaves the page. Resume, or any other result, reopens the problem panel,
            // whose timer brings this dialog back after another 15 s without input.
            dialog.Dismissed += (s1, e1) =>
                {
                    switch (e1.Result)
                    {
                        case CustomMessageBoxResult.RightButton:
                            {
                                this.NavigationService.GoBack();
                                break;
                            }

                        case CustomMessageBoxResult.LeftButton:
                        default:
                            {
                                screenTimeoutTimer.Stop();
                                this.ShowProblemPanel();

                                break;
                            }
                    }

                    this._showTrainingError = false;
                };

            dialog.Show();
        }

        /// <summary>
        /// Sets the listening state when the listener finishes the wav playback
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event data</param>
        private void ListeningPlayEnded(object sender, EventArgs e)
        {
            // Training input and the 15 s timeout both start only after the listening cue has
            // played to its end.
            AudioController.Instance.EnableTraining();
            _audioTimeoutTimer.Start();
        }

        /// <summary>
        /// Event when cortana setting element is clicked
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event data</param>
        private void CortanaSettingsClicked(object sender, System.EventArgs e)
        {
            ModelController.Instance.LaunchCortanaSetting();
        }

        /// <summary>
        /// Event when user clicks the hear example button
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">The event data</param>
        private async void HearExampleClicked(object sender, RoutedEventArgs e)
        {
            // Plays the first stored recording as the example, or speaks the text through
            // SpeechSynthesizer when no recording exists. _speechSynthPlaying blocks StartClicked
            // and ProblemContinueClicked meanwhile, and the problem timer is paused so it cannot
            // fire during playback.
            if (!this._speechSynthPlaying)
            {
                if (this.ProblemsPanel.Visibility == Visibility.Visible)
                {
                    this._problemTimer.Stop();
                }

                try
                {
                    int[] recordings = AudioController.Instance.GetRecordings();

                    if (recordings != null && recordings.Length > 0)
                    {
                        // The flag stays set after this call; the early-return branch of
                        // OnRecordingCompleted clears it.
                        AudioController.Instance.PlayRecording(recordings[0]);
                        this._speechSynthPlaying = true;
                    }
                    else
                    {
                        SpeechSynthesizer synth = new SpeechSynthesizer();
                        this._speechSynthPlaying = true;
                        // The call is awaited, so the flag is cleared and the problem timer
                        // restarted only after speaking ends.
                        await synth.SpeakTextAsync(AppResources.NLCortanaVoiceActivationVar2Text);
                        this._speechSynthPlaying = false;
                    }
                }
                catch (Exception)
                {
                }

                if (this.ProblemsPanel.Visibility == Visibility.Visible)
                {
                    this._problemTimer.Start();
                }
            }
        }

        /// <summary>
        /// Event when user clicks the start button
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">The event data</param>
        private void StartClicked(object sender, RoutedEventArgs e)
        {
            // In TrainingDone the button reads close and leaves the page. Otherwise it is the
            // start button of the Continue state, and the increment moves to FirstTalk.
            if (this._pageState == PageState.TrainingDone)
            {
                this.NavigationService.GoBack();
            }
            else if(!this._speechSynthPlaying)
            {
                if (ETWLogger.Instance != null)
                {
                    ETWLogger.Instance.LogInfo("VA UI: Starting recording");
                }
                
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
                this._pageState++;
                this._reallyListening = true;
                this.CheckState();
            }
        }

        /// <summary>
        /// Event when user click the cancel button
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">The event data</param>
        private void CancelClicked(object sender, RoutedEventArgs e)
        {
            // From the problem panel, cancel opens the training error dialog; anywhere else it
            // opens the skip dialog.
            if (ProblemsPanel.Visibility == Visibility.Visible)
            {
                this._problemTimer.Stop();
                this.ShowTrainingErrorDialog();
            }
            else
            {
                this.ShowSkipDialog();
            }
        }

        /// <summary>
        /// Event when user click the continue button
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">The event data</param>
        private void ContinueClicked(object sender, RoutedEventArgs e)
        {
            // Set first, so CheckState starts recording instead of showing the buttons again.
            _reallyListening = true;

            // From the problem panel a thinking state is rolled back to its talk state, as in
            // ProblemContinueClicked. The same attempt is then recorded again into the same index.
            if (ProblemsPanel.Visibility == Visibility.Visible)
            {
                this._problemTimer.Stop();
                this.ProblemsPanel.Visibility = Visibility.Collapsed;

                if (this._pageState == PageState.Thinking || this._pageState == PageState.Thinking2 ||
                    this._pageState == PageState.Thinking3 || this._pageState == PageState.Thinking4 || 
                    this._pageState == PageState.Thinking5)
                {
                    this._pageState--;
                }
            }

            this.CheckState();
        }
    }
}
