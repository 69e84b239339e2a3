/*
 * Draws a route entry on the dashboard as a templated button whose look is driven by two enums and
 * two flags. ItemSize and ItemState each move the control to a visual state named after the enum
 * member, while IsDayColor and IsPrimary pick foreground and background brushes from app resources
 * by key, with alert states overriding the background. Because the brush choice reads
 * currentState, changing ItemState re-runs the IsDayColor setter so the colours follow the new
 * state. OnApplyTemplate wires the optional NewTrackButton part and replays the current size and
 * state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Drive.Common;
using Microsoft.Phone.Controls;
using Drive.FrameworkExtensions;
using Microsoft.Phone.Shell;
using Drive.Controls.Interfaces;
using Drive.Controls;
using Drive.Controls.Toolkit;

namespace Drive.Controls
{
    /// <summary>
    /// Dashboard button showing a route's destination, estimation and state.
    /// </summary>
    public class MyRouteDashboardItem : Button, IMyRouteDashboardItem
    {
        #region Event and Event Handlers

        /// <summary>
        /// Raised by OnNewTrackButtonClicked when the template's NewTrackButton part is clicked;
        /// the sender is this item, not the inner button.
        /// </summary>
        public event EventHandler<EventArgs> NewTrackButtonClick;

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Identifies the DestinationName dependency property.
        /// </summary>
        public static readonly DependencyProperty DestinationNameProperty =
            DependencyProperty.Register("DestinationName", typeof(string), typeof(MyRouteDashboardItem), null);

        /// <summary>
        /// Identifies the TrackName dependency property.
        /// </summary>
        public static readonly DependencyProperty TrackNameProperty =
            DependencyProperty.Register("TrackName", typeof(string), typeof(MyRouteDashboardItem), null);

        /// <summary>
        /// Identifies the EstimationUnit dependency property.
        /// </summary>
        public static readonly DependencyProperty EstimationUnitProperty =
            DependencyProperty.Register("EstimationUnit", typeof(string), typeof(MyRouteDashboardItem), null);

        /// <summary>
        /// Identifies the EstimationValue dependency property.
        /// </summary>
        public static readonly DependencyProperty EstimationValueProperty =
            DependencyProperty.Register("EstimationValue", typeof(string), typeof(MyRouteDashboardItem), null);

        /// <summary>
        /// Identifies the ForegroundBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty ForegroundBrushProperty =
            DependencyProperty.Register("ForegroundBrush", typeof(Brush), typeof(MyRouteDashboardItem), null);

        /// <summary>
        /// Identifies the BackgroundBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty BackgroundBrushProperty =
            DependencyProperty.Register("BackgroundBrush", typeof(Brush), typeof(MyRouteDashboardItem), null);

        #endregion

        #region CLR Properties

        public uint TrackId { get; set; }

        /// <summary>
        /// Last estimation information of the track.
        /// </summary>
        public TimeSpan LastEstimatedTime { get; set; }
        /// <summary>
        /// Found in OnApplyTemplate; stays null when the template has no ImageButton named
        /// NewTrackButton, and then NewTrackButtonClick is never raised.
        /// </summary>
        private ImageButton newTrackButton;

        /// <summary>
        /// Both fields start at their enums' default values, and setting a property to its current
        /// value makes no GoToState call, so defaults reach the visuals only through
        /// OnApplyTemplate.
        /// </summary>
        private MyRouteDashboardItemState currentState;
        private MyRouteDashboardItemSize currentSize;

        public MyRouteDashboardItemSize ItemSize
        {
            get { return currentSize; }
            set 
            {
                // Only a real change triggers a transition. The state name is the enum member's
                // ToString(), so a member without a matching state in the template leaves the
                // visuals unchanged.
                if (value != currentSize)
                {
                    currentSize = value;
                    VisualStateManager.GoToState(this, currentSize.ToString(), false);
                }
            }
        }

        public MyRouteDashboardItemState ItemState
        {
            get { return currentState; }
            set 
            {
                if (value != currentState)
                {
                    // The field is stored before the brushes are recomputed because the IsDayColor
                    // setter and GetBackgroundResourceKey both read currentState. Assigning
                    // IsDayColor to itself just re-runs that setter with the unchanged flag.
                    currentState = value;
                    // Update visual colors
                    this.IsDayColor = this.IsDayColor;
                    VisualStateManager.GoToState(this, currentState.ToString(), false);
                }
            }
        }

        public string DestinationName
        {
            get { return (string)GetValue(DestinationNameProperty); }
            set { SetValue(DestinationNameProperty, value); }
        }

        public string TrackName
        {
            get { return (string)GetValue(TrackNameProperty); }
            set { SetValue(TrackNameProperty, value); }
        }

        public string EstimationValue
        {
            get { return (string)GetValue(EstimationValueProperty); }
            set { SetValue(EstimationValueProperty, value); }
        }

        public string EstimationUnit
        {
            get { return (string)GetValue(EstimationUnitProperty); }
            set { SetValue(EstimationUnitProperty, value); }
        }

        public Brush ForegroundBrush
        {
            get { return (Brush)GetValue(ForegroundBrushProperty); }
            set { SetValue(ForegroundBrushProperty, value); }
        }

        public Brush BackgroundBrush
        {
            get { return (Brush)GetValue(BackgroundBrushProperty); }
            set { SetValue(BackgroundBrushProperty, value); }
        }

        private bool isDayColor;
        public bool IsDayColor
        {
            get { return isDayColor; }
            set 
            {
                isDayColor = value;
                // useDayColors is true only at night with a state other than the default and
                // NewTrack. Example: IsDayColor false with state Alert still picks the day
                // foreground brush, while IsDayColor false with NewTrack picks the night brush.
                bool useDayColors = !value && this.currentState != default(MyRouteDashboardItemState) 
                    && this.currentState != MyRouteDashboardItemState.NewTrack;
                string foregroundBrushResKey = value || useDayColors
                    ? "UI_MyRouteDashboardItem_Foreground_Day_Brush"
                    : "UI_MyRouteDashboardItem_Foreground_Night_Brush";
                this.ForegroundBrush = AppResources.Get<Brush>(foregroundBrushResKey);
                // The setter has no change check, so every assignment, including the
                // self-assignment in ItemState, reloads both brushes from resources.
                this.BackgroundBrush = AppResources.Get<Brush>(GetBackgroundResourceKey());
            }
        }

        private bool isPrimary;
        public bool IsPrimary
        {
            get { return isPrimary; }
            set
            {
                isPrimary = value;
                // Only the background depends on isPrimary, so the foreground brush is left as it
                // is.
                this.BackgroundBrush = AppResources.Get<Brush>(GetBackgroundResourceKey());
            }
        }

        /// <summary>
        /// Checks in priority order: Alert, TrafficAlert and Blocked map to the alert brush
        /// whatever the colour mode; any other state combines day or night with primary or
        /// non-primary. Example: NewTrack at night with isPrimary true gives the night primary
        /// brush.
        /// </summary>
        private string GetBackgroundResourceKey()
        {
            if (currentState == MyRouteDashboardItemState.Alert 
                || currentState == MyRouteDashboardItemState.TrafficAlert
                || currentState == MyRouteDashboardItemState.Blocked)
            {
                return "UI_MyRouteDashboardItem_Alert_BackgroundBrush";
            }

            if (isDayColor)
            {
                if (!isPrimary)
                {
                    return "UI_MyRouteDashboardItem_Background_Day_NonPrimary_Brush";
                }
                else
                {
                    return "UI_MyRouteDashboardItem_Background_Day_Primary_Brush";
                }
            }

            if (!isPrimary)
            {
                return "UI_MyRouteDashboardItem_Background_Night_NonPrimary_Brush";
            }
            else
            {
                return "UI_MyRouteDashboardItem_Background_Night_Primary_Brush";
            }
        }

        #endregion
        #region Methods

        private void OnNewTrackButtonClicked(object sender, RoutedEventArgs e)
        {
            if (NewTrackButtonClick != null)
            {
                NewTrackButtonClick(this, new EventArgs());
            }
        }

        /// <summary>
        /// Constructs a MyRouteDashboardItem with its default style.
        /// </summary>
        public MyRouteDashboardItem()
        {
            // Base constructor for TrackBrowserItem too, which replaces this key with its own type
            // after this line runs.
            this.DefaultStyleKey = typeof(MyRouteDashboardItem);                 
        }

        /// <summary>
        /// Builds the visual tree for the MyRouteDashboardItem control when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            newTrackButton = this.GetTemplateChild("NewTrackButton") as ImageButton;
            if (newTrackButton != null)
            {
                newTrackButton.Click += OnNewTrackButtonClicked;
            }

            // Refresh the visual state.
            VisualStateManager.GoToState(this, currentSize.ToString(), false);
            // Together with the size call above, this replays values assigned before the template
            // existed, when GoToState had no state groups to move between.
            VisualStateManager.GoToState(this, currentState.ToString(), false);
        }

        #endregion
    }
}
