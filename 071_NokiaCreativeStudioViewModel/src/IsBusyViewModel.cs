using System;
using System.Windows.Threading;
using Nokia.CreativeStudio.Model;


namespace Nokia.CreativeStudio.ViewModel
{
    public class ButtonEventArgs : EventArgs
    {
        public ButtonEventArgs(Boolean mode) 
        { 
            ButtonsEnabled = mode; 
        }
        public Boolean ButtonsEnabled;
    };

    /// <summary>
    /// Tracks busy state and indicators for long operations. Busy is cleared by a pipeline event
    /// chosen from IsBusyMode when IsBusy becomes true.
    /// </summary>
    public class IsBusyViewModel : ViewModelBase
    {
        #region Events

        public event EventHandler<ButtonEventArgs> OnButtonStateChanged;

        #endregion

        #region Private Fields

        private bool _isBusy;
        private string _inProgressText;
        private Dispatcher _dispatcher;
        private bool _fullScreenOverlayIsVisible;
        private bool _topScreenIndicatorIsVisible;
        private bool _isProsessingReadyRegistered;
        private bool _isFirstFrameProcessedRegistered;
        #endregion

        #region Public properties
        
        /// <summary>
        /// Whether this view is busy applying tools, cropping, saving or reverting
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {                
                // Repeated sets are ignored, so a second IsBusy = true never subscribes the
                // pipeline handler twice.
                if (_isBusy == value)
                    return;

                _isBusy = value;
                if (_isBusy)
                {
                    // In Default mode nothing is subscribed, so busy stays on until some caller
                    // sets IsBusy to false.
                    switch (IsBusyMode)
                    {
                        case IsBusyMode.BusyUntilFirstFrameReady:
                            FiltersPipeline.FirstFrameIsProcessed += FiltersPipelineOnFirstFrameIsProcessed;
                            _isFirstFrameProcessedRegistered = true;
                            break;
                        case IsBusyMode.BusyUntilProsessingReady:
                            FiltersPipeline.ProcessingIsReady += FiltersPipelineOnProsessingReady;
                            _isProsessingReadyRegistered = true;
                            break;
                    }
                }
                else
                {
                    // Clearing busy also resets the mode to Default. Each busy period must set its
                    // mode again before setting IsBusy to true.
                    UnregisterEvents();
                    InProgressText = string.Empty;
                    IsBusyMode = IsBusyMode.Default;
                    FullScreenOverlayIsVisible = true;
                }

                // The button-state event fires only when the top indicator is hidden. Buttons are
                // disabled while busy and enabled when it clears.
                if (OnButtonStateChanged != null && !_topScreenIndicatorIsVisible)
                    OnButtonStateChanged(this, new ButtonEventArgs(!value));

                OnPropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// This operation may take some time.
        /// Hint text for user.
        /// </summary>
        public bool FullScreenOverlayIsVisible
        {
            get
            {
                return _fullScreenOverlayIsVisible;
            }
            set
            {
                _fullScreenOverlayIsVisible = value;
                // The two indicators are mutually exclusive: showing either one hides the other.
                if (_fullScreenOverlayIsVisible)
                    TopScreenIndicatorIsVisible = false;
                OnPropertyChanged("FullScreenOverlayIsVisible");
            }
        }

        /// <summary>
        /// Please wait while saving/reverting
        /// Inform user on important operations
        /// </summary>
        public bool TopScreenIndicatorIsVisible
        {
            get
            {
                return _topScreenIndicatorIsVisible;
            }
            set
            {
                _topScreenIndicatorIsVisible = value;
                if (_topScreenIndicatorIsVisible)
                    FullScreenOverlayIsVisible = false;
                OnPropertyChanged("TopScreenIndicatorIsVisible");
            }
        }

        /// <summary>
        /// Mode for busy indicators.
        /// </summary>
        public IsBusyMode IsBusyMode { get; set; }

        /// <summary>
        /// Text to be shown inbusy indocators
        /// </summary>
        public string InProgressText
        {
            get
            {
                return _inProgressText;
            }

            set
            {
                // Notifies only on a real change.
                if (value != _inProgressText)
                {
                    _inProgressText = value;
                    OnPropertyChanged("InProgressText");
                }
            }
        }

        /// <summary>
        ///  When IsBusy functionality is restarter by request: make call back to go further from PlayBack.
        ///  Called back from method FiltersPipelineOnProsessingReady when playback processing stopped and operation restarted.
        /// </summary>
        public Action IsBusyReadyCallback { get; set; }

        #endregion

        #region Event Handlers
        
        private void FiltersPipelineOnFirstFrameIsProcessed(object sender, EventArgs eventArgs)
        {
            // A one-shot subscription is removed before the UI thread is asked to finish.
            // SetDispatcher must have been called, or _dispatcher is null here.
            FiltersPipeline.FirstFrameIsProcessed -= FiltersPipelineOnFirstFrameIsProcessed;
            // OS6 fix. IsBusy is changed from the thread other than Dispatcher's one and UI freeze as result for explore screen.
            // UI should be changed only from the Dispatcher tread in OS6.
            _dispatcher.BeginInvoke(() => { IsBusy = false; });
        }

        private void FiltersPipelineOnProsessingReady(object sender, EventArgs e)
        {
            FiltersPipeline.ProcessingIsReady -= FiltersPipelineOnProsessingReady;
            // OS6 fix. IsBusy is changed from the thread other than Dispatcher's one and UI freeze as result for explore screen.
            // UI should be changed only from the Dispatcher tread in OS6.
            _dispatcher.BeginInvoke(() =>
            {
                // Clearing busy runs UnregisterEvents and resets the mode before the callback, so
                // a callback that starts a new busy period begins from a clean state.
                IsBusy = false;
                if (IsBusyReadyCallback != null)
                {
                    var callback = IsBusyReadyCallback;
                    // Cleared before running, so each callback fires at most once.
                    IsBusyReadyCallback = null;
                    callback();
                }
            }
            );

        }

        #endregion

        public void SetDispatcher(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        /// <summary>
        ///  Just in case events are still registered.
        /// </summary>
        public void UnregisterEvents()
        {
            // The flags prevent unsubscribing a handler that was never added. The event handlers
            // remove themselves but leave these flags set, so later removals here do nothing.
            if (_isProsessingReadyRegistered)
            {
                _isProsessingReadyRegistered = false;
                FiltersPipeline.ProcessingIsReady -= FiltersPipelineOnProsessingReady;
            }

            if (_isFirstFrameProcessedRegistered)
            {
                _isFirstFrameProcessedRegistered = false;
                FiltersPipeline.FirstFrameIsProcessed -= FiltersPipelineOnFirstFrameIsProcessed;
            }
        }
    }
}
