/*
 * Drives a floating text overlay that shows either the selected tool name or a slider value, using
 * int properties set to 0 or 1 as triggers for view storyboards. Showing one kind of text sets the
 * other kind's quick-hide trigger to 1. Two DispatcherTimers hide the slider value 1 s after its
 * last change and clear the hint text 2.5 s after it is set.
 */
using System;
using System.Windows.Threading;
using Nokia.CreativeStudio.Model;


namespace Nokia.CreativeStudio.ViewModel
{
    public class FloatingTextViewModel : ViewModelBase
    {
        #region Private Fields

        private readonly DispatcherTimer _sliderValueTimer = new DispatcherTimer();
        private readonly DispatcherTimer _titleHintTextTimer = new DispatcherTimer();
        private string _sliderValueText;
        private string _titleHintText;
        private string _previousToolName;
        private string _selectedToolName;
        private int _toggleShowHideSliderValueTextStoryboards;
        private int _toggleQuickHideSelectedToolNameStoryboard;
        private int _toggleQuickHideSliderValueTextStoryboard;


        #endregion

        #region Public Properties

        /// <summary>
        /// When false, SliderValueText ignores new values, so neither the text nor any trigger
        /// changes.
        /// </summary>
        public bool ShowSliderValue { get; set; }

        public int ToggleQuickHideSelectedToolNameStoryboard
        {
            get { return _toggleQuickHideSelectedToolNameStoryboard; }
            set
            {
                _toggleQuickHideSelectedToolNameStoryboard = value;
                OnPropertyChanged("ToggleQuickHideSelectedToolNameStoryboard");
            }
        }

        public string TitleHintText
        {
            get
            {
                return _titleHintText;
            }
            set
            {
                _titleHintText = value;
                // Any value other than "" starts the 2.5 s timer, null included, though the tick
                // then finds nothing to clear; setting "" does not stop a running timer.
                if (_titleHintText != "")
                    _titleHintTextTimer.Start();
                OnPropertyChanged("TitleHintText");
            }
        }

        public string SelectedToolName
        {
            get { return _selectedToolName; }
            set
            {
                // A tool name pushes the slider value out by setting its quick-hide trigger to 1
                // unless it is already set.
                if(ToggleQuickHideSliderValueTextStoryboard == 0)
                    ToggleQuickHideSliderValueTextStoryboard = 1;

                // A repeat of the shown or last shown name blanks the text: setting "Vivid" twice
                // gives "" the second time, and a third "Vivid" also gives "" because the
                // remembered name is kept. Clearing a shown name with "" takes the else branch and
                // forgets it, so "Vivid" shows again.
                if (_selectedToolName == value || _previousToolName == value)
                {
                    _selectedToolName = "";
                }
                else
                {                  
                    _selectedToolName = value;
                    _previousToolName = value;
                }

                // Reset on every assignment, so the name stays until a slider value sets this back
                // to 1.
                ToggleQuickHideSelectedToolNameStoryboard = 0;
                OnPropertyChanged("SelectedToolName");
            }
        }

        #endregion

        #region Public Methods

        public FloatingTextViewModel()
        {
            _sliderValueTimer.Interval = TimeSpan.FromSeconds(1);
            _sliderValueTimer.Tick += SliderValueTimerOnTick;

            _titleHintTextTimer.Interval = TimeSpan.FromSeconds(2.5);
            _titleHintTextTimer.Tick += TitleHintTextTimerOnTick;
        }

        public void ClearTitleHintText()
        {
            if (!String.IsNullOrEmpty(TitleHintText))
                TitleHintText = "";            
        }

        public void ClearSeletedToolName()
        {
            if (!String.IsNullOrEmpty(SelectedToolName))
                SelectedToolName = "";
        }

        public void ResetAnimationTriggers()
        {
            ClearSeletedToolName();
            ClearTitleHintText();
            // Clearing the tool name sets the slider quick-hide trigger to 1, so the zeroing must
            // come after the clears.
            ToggleQuickHideSelectedToolNameStoryboard = 0;
            ToggleQuickHideSliderValueTextStoryboard = 0;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// One-shot: it stops on its first tick, which comes 1 s after the last slider value
        /// because each value restarts the timer.
        /// </summary>
        private void SliderValueTimerOnTick(object sender, EventArgs eventArgs)
        {
            _sliderValueTimer.Stop();
            ToggleShowHideSliderValueTextStoryboards = 0;
        }

        private void TitleHintTextTimerOnTick(object sender, EventArgs eventArgs)
        {
            _titleHintTextTimer.Stop();
            if (!String.IsNullOrEmpty(TitleHintText))
                TitleHintText = "";
        }        

        #endregion

        public int ToggleShowHideSliderValueTextStoryboards
        {
            get { return _toggleShowHideSliderValueTextStoryboards; }
            set
            {
                _toggleShowHideSliderValueTextStoryboards = value;
                OnPropertyChanged("ToggleShowHideSliderValueTextStoryboards");
            }
        }

        public int ToggleQuickHideSliderValueTextStoryboard
        {
            get { return _toggleQuickHideSliderValueTextStoryboard; }
            set
            {
                _toggleQuickHideSliderValueTextStoryboard = value;
                OnPropertyChanged("ToggleQuickHideSliderValueTextStoryboard");
            }
        }

        /// <summary>
        /// Floating text
        /// </summary>
        public string SliderValueText
        {
            get { return _sliderValueText; }
            set
            {
                // Each value stops and restarts the 1 s timer, so a steady drag keeps the text
                // visible. Only the show trigger's change from 0 to 1 also clears the slider
                // quick-hide trigger; later values leave both triggers as they are.
                if (ShowSliderValue)
                {
                    if (ToggleQuickHideSelectedToolNameStoryboard == 0)
                        ToggleQuickHideSelectedToolNameStoryboard = 1;

                    _sliderValueText = value; 
                    OnPropertyChanged("SliderValueText");
                    if (_sliderValueTimer.IsEnabled)
                        _sliderValueTimer.Stop();

                    if (ToggleShowHideSliderValueTextStoryboards == 0)
                    {
                        ToggleShowHideSliderValueTextStoryboards = 1;
                        ToggleQuickHideSliderValueTextStoryboard = 0;
                    }
                    _sliderValueTimer.Start();
                }
            }
        }
    }
}
