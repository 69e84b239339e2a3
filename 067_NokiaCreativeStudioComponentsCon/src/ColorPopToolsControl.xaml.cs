/*
 * Drives the ColorPop tool strip, which has up to five dominant-colour toggle buttons, a flood
 * tool and a manual mask-editing tool, and couples it to a ColorPopEditingControl and the
 * ColorPopViewModel. Activate must run before the other operations: it prepares the view model,
 * initialises the editing control with its display rectangle and images, builds the buttons and
 * hooks the canvas gestures, and Deactivate undoes this in reverse. The _editingState field
 * records whether the flood tool, manual editing or neither is active, and it decides how each
 * gesture on the drawing canvas is interpreted. State changes are reported to the host page
 * through four events whose accessors update their backing delegates with compare-and-swap loops.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Nokia.CreativeStudio.Model;
using Nokia.CreativeStudio.ViewModel;
using System.Threading.Tasks;
using Nokia.CreativeStudio.L10n.Resx;
using System.Threading;

namespace Nokia.CreativeStudio.Components.Controls
{
    /// <summary>
    /// Represents the tools of ColorPop tool page.
    /// </summary>
    public partial class ColorPopToolsControl
    {
        /// <summary>
        /// Matches the five cases in ColorButton; every loop over all buttons uses this bound, so a
        /// sixth button would need a new case there as well.
        /// </summary>
        private const int MaxColorButtonCount = 5;

        /// <summary>
        /// Backing delegate for OnColorPopConfirmToolStateChanged; it is raised with IsActive true
        /// when a tool opens and IsActive false when it closes.
        /// </summary>
        private EventHandler<ColorPopConfirmToolStateChangedArgs> 
            _onColorPopConfirmToolStateChanged;
        private EventHandler _onColorpopManipulationCompleted;
        private EventHandler _onColorpopManipulationStarted;
        private EventHandler _onColorPopToolsControlTap;

        private ColorPopEditingControl _editingControl;
        /// <summary>
        /// Last canvas position used for mask editing, so each manipulation delta draws a segment
        /// from the previous point to the current one.
        /// </summary>
        private Point _previousPoint;
        private ColorPopEditingState _editingState;
        /// <summary>
        /// True from manipulation start until the first delta arrives, so in manual edit a plain
        /// tap can be told apart from a drag when the manipulation completes.
        /// </summary>
        private bool _editDrawingTap;

        public event EventHandler<ColorPopConfirmToolStateChangedArgs>
            OnColorPopConfirmToolStateChanged
        {
            add
            {
                // The field is read once, then CompareExchange stores the combined delegate only
                // if the field still holds that value; if another thread changed it in between,
                // the loop retries with the value that was returned.
                var handler = this._onColorPopConfirmToolStateChanged;
                EventHandler<ColorPopConfirmToolStateChangedArgs> comparand;
                do
                {
                    comparand = handler;
                    handler = Interlocked.CompareExchange(
                        ref this._onColorPopConfirmToolStateChanged,
                        (EventHandler<ColorPopConfirmToolStateChangedArgs>)Delegate.Combine(comparand, value),
                        comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                // Same compare-and-swap loop as add, but using Delegate.Remove; removing a handler
                // that was never added yields the same delegate, so the loop stops after one pass
                // and nothing changes.
                var handler = this._onColorPopConfirmToolStateChanged;
                EventHandler<ColorPopConfirmToolStateChangedArgs> comparand;
                do
                {
                    comparand = handler;
                    handler = Interlocked.CompareExchange(
                        ref this._onColorPopConfirmToolStateChanged,
                        (EventHandler<ColorPopConfirmToolStateChangedArgs>)Delegate.Remove(comparand, value),
                        comparand);
                }
                while (handler != comparand);
            }
        }

        public event EventHandler OnColorpopManipulationCompleted
        {
            add
            {
                // Lock-free add, same pattern as the confirm-state event: retry until no other
                // thread replaced the delegate between the read and the swap.
                var handler = this._onColorpopManipulationCompleted;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    handler = Interlocked.CompareExchange(
                        ref this._onColorpopManipulationCompleted,
                        (EventHandler)Delegate.Combine(comparand, value),
                        comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                var handler = this._onColorpopManipulationCompleted;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    handler = Interlocked.CompareExchange(
                        ref this._onColorpopManipulationCompleted,
                        (EventHandler)Delegate.Remove(comparand, value),
                        comparand);
                }
                while (handler != comparand);
            }
        }


        public event EventHandler OnColorpopManipulationStarted
        {
            add
            {
                // Lock-free add; retried until the swap sees an unchanged field.
                var handler = this._onColorpopManipulationStarted;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    handler = Interlocked.CompareExchange(
                        ref this._onColorpopManipulationStarted,
                        (EventHandler)Delegate.Combine(comparand, value),
                        comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                var handler = this._onColorpopManipulationStarted;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    handler = Interlocked.CompareExchange(
                        ref this._onColorpopManipulationStarted,
                        (EventHandler)Delegate.Remove(comparand, value),
                        comparand);
                }
                while (handler != comparand);
            }
        }

        public event EventHandler OnColorPopToolsControlTap
        {
            add
            {
                // Lock-free add for the tap event; it is raised only through
                // OnEditingControlOnTap.
                var handler = this._onColorPopToolsControlTap;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    handler = Interlocked.CompareExchange(
                        ref this._onColorPopToolsControlTap,
                        (EventHandler)Delegate.Combine(comparand, value),
                        comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                var handler = this._onColorPopToolsControlTap;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    handler = Interlocked.CompareExchange(
                        ref this._onColorPopToolsControlTap,
                        (EventHandler)Delegate.Remove(comparand, value),
                        comparand);
                }
                while (handler != comparand);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorPopToolsControl"/> class.
        /// </summary>
        public ColorPopToolsControl()
        {
            InitializeComponent();

            // The data context is set here and again in OnLoaded if it is still null when the
            // control loads.
            DataContext = this.ColorPopViewModel;
            SetRotationElementsAndContainers();
            this.Loaded += this.OnLoaded;
            this.InitializeStoryBoards();

            // Identifies this control as the ColorPop tool group.
            UiControlId = ToolGroupId.ColorPop;
        }

        /// <summary>
        /// Gets or sets the IsBusy status
        /// </summary>
        public IsBusyViewModel IsBusyViewModel { get; set; }

        /// <summary>
        /// Gets or sets the FloatingText view model
        /// </summary>
        public FloatingTextViewModel FloatingTextViewModel { get; set; }

        /// <summary>
        /// Gets the ColorPopViewModel
        /// </summary>
        private ColorPopViewModel ColorPopViewModel { get;  set; }

        public ColorPopEditingState EditingState
        {
            // Read-only to callers; it changes only through Activate, EnableFloodingTool,
            // EditBtn_OnClick and the Close methods.
            get { return _editingState; }
        }

        /// <summary>
        /// Puts the six orientation-specific ColorPop storyboards into the generic show and hide
        /// storyboard properties, so show and hide can choose one per orientation.
        /// </summary>
        private void InitializeStoryBoards()
        {
            StoryboardShowPortrait = StoryboardShowColorPopToolsOnPortrait;
            StoryboardShowLandscapeLeft = StoryboardShowColorPopToolsOnLandscapeLeft;
            StoryboardShowLandscapeRight = StoryboardShowColorPopToolsOnLandscapeRight;
            StoryboardHidePortrait = StoryboardHideColorPopToolsOnPortrait;
            StoryboardHideLandscapeLeft = StoryboardHideColorPopToolsOnLandscapeLeft;
            StoryboardHideLandscapeRight = StoryboardHideColorPopToolsOnLandscapeRight;

            // initialize rotation here because of ui-thread nuances
            StoryboardHideColorPopToolsOnPortrait.Begin();
        }

        private void ShowButtons()
        {
            ColorButtonsContainer.Visibility = Visibility.Visible;
            ToolSelectionButtonsContainer.Visibility = Visibility.Visible;
        }

        private void HideColorPopToolButtons()
        {
            ColorButtonsContainer.Visibility = Visibility.Collapsed;
            ToolSelectionButtonsContainer.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Builds the colour buttons from the view model. With no dominant colours, five disabled
        /// buttons are shown and flooding is turned off. In either case the edit button is enabled
        /// only when the effect already has a mask.
        /// </summary>
        private void InitializeTools()
        {
            if (ColorPopViewModel.ColorCount > 0)
            {
                CreateColorBtns();
                // Restores the saved checked pattern onto the new buttons, one bit per button
                // index.
                SetDominantColorButtonSelections(ColorPopViewModel.CurrentButtonState);
                FloodBtn.IsEnabled = true;
            }
            else
            {
                CreateDisabledColorBtns();
                FloodBtn.IsEnabled = false;
            }

            SetEditToolBtnIsEnabled(ColorPopViewModel.ColorPopEffectHasMask);
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (this.DataContext == null)
                this.DataContext = this.ColorPopViewModel;
        }

        public override void OnOrientationChanged(PageOrientation pageOrientation)
        {
            base.OnOrientationChanged(pageOrientation);

            // The view model needs the new orientation before GetImageDisplayRect is called,
            // because the editing control is resized from that rectangle.
            ColorPopViewModel.AppPageOrientation = pageOrientation;
            // Null until Activate has run, so an orientation change before activation only updates
            // the view model.
            if (_editingControl != null)
            {
                _editingControl.SetSize(ColorPopViewModel.GetImageDisplayRect());
                _editingControl.SetTransform(CurrentOrientation);
            }
        }

        public override void ResetViewState(PageOrientation pageOrientation)
        {
            // Landscape and LandscapeLeft share one visual state, and every other orientation
            // value falls back to Portrait. Transitions are animated only while the control is
            // visible.
            switch (pageOrientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                    VisualStateManager.GoToState(this, "LandscapeLeft", this.IsVisible);
                    break;
                case PageOrientation.LandscapeRight:
                    VisualStateManager.GoToState(this, "LandscapeRight", this.IsVisible);
                    break;
                default:
                    VisualStateManager.GoToState(this, "Portrait", this.IsVisible);
                    break;
            }

            base.ResetViewState(pageOrientation);
        }

        /// <summary>
        /// Ends whichever tool is open. Confirmed keeps the edited mask and unconfirmed restores
        /// the earlier one.
        /// </summary>
        public void CloseColorPopTool(bool confirmed)
        {
            // Raised before the state is reset so listeners receive the tool being closed; after
            // the Close methods run, _editingState is Idle.
            if (_onColorPopConfirmToolStateChanged != null)
                _onColorPopConfirmToolStateChanged(this
                    , new ColorPopConfirmToolStateChangedArgs
                    {
                        IsActive = false, ColorPopEditingState = _editingState
                    });

            if (_editingState == ColorPopEditingState.Flooding)
            {
                CloseFloodingTool(confirmed);
                return;
            }

            CloseEditTool(confirmed);
        }

        /// <summary>
        /// Inverse of EnableFloodingTool. The mask is restored or saved, the Tap subscription
        /// removed on entry is added back, and the hidden tool layout is shown again.
        /// </summary>
        private void CloseFloodingTool(bool confirmed)
        {
            if (!confirmed)
            {
                ColorPopViewModel.RestoreColorPopMask();
            }
            else
            {
                ColorPopViewModel.SaveMaskToEditingContext();
            }

            _editingControl.Tap += OnEditingControlOnTap;

            // Flooding may have created or cleared the mask, so the edit button's enabled state is
            // recomputed.
            SetEditToolBtnIsEnabled(ColorPopViewModel.ColorPopEffectHasMask);
            FloodBtn.IsChecked = false;
            _editingControl.Deactivate();
            _editingState = ColorPopEditingState.Idle;
            LayoutRoot.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Switches to flooding. Draw and erase are unchecked, the tool layout is hidden and canvas
        /// taps stop raising OnColorPopToolsControlTap until CloseFloodingTool subscribes them
        /// again.
        /// </summary>
        private async Task EnableFloodingTool()
        {
            ColorPopViewModel.IsBusyViewModel.TopScreenIndicatorIsVisible = true;
            ColorPopViewModel.IsBusyViewModel.IsBusy = true;
            _editingControl.Tap -= OnEditingControlOnTap;

            DrawColorBtn.IsChecked = false;
            EraseColorBtn.IsChecked = false;
            LayoutRoot.Visibility = Visibility.Collapsed;
            _editingState = ColorPopEditingState.Flooding;

            _editingControl.ActivateFlooding();
            // The busy flag is cleared only after the view model has finished preparing flooding,
            // and the opened event is raised after that point.
            await ColorPopViewModel.EnableFloodingTool();

            ColorPopViewModel.IsBusyViewModel.IsBusy = false;

            if (_onColorPopConfirmToolStateChanged != null)
                _onColorPopConfirmToolStateChanged(this
                    , new ColorPopConfirmToolStateChangedArgs
                    {
                        IsActive = true, ColorPopEditingState = _editingState
                    });
        }

        /// <summary>
        /// Maps a zero-based index to one of the five colour buttons; any index outside 0 to 4
        /// throws ArgumentException.
        /// </summary>
        private IconToggleButton ColorButton(int index)
        {
            switch (index)
            {
                case 0: return ColorBox1Btn;
                case 1: return ColorBox2Btn;
                case 2: return ColorBox3Btn;
                case 3: return ColorBox4Btn;
                case 4: return ColorBox5Btn;
                default:
                    throw new ArgumentException("Wrong color button index");
            }
        }

        /// <summary>
        /// Packs the checked colour buttons into a bit mask, with bit i for button i. Example: with
        /// buttons 0 and 2 checked the result is 1 | 4 = 5. A ColorCount above five would make
        /// ColorButton throw.
        /// </summary>
        private byte GetButtonsState()
        {
            byte buttonStates = 0;
            for (int i = 0; i < ColorPopViewModel.ColorCount; i++)
            {
                if (ColorButton(i).IsChecked.HasValue && ColorButton(i).IsChecked.Value)
                    buttonStates |= (byte)(1 << i);
            }
            return buttonStates;
        }

        /// <summary>
        /// Inverse of GetButtonsState. Example: a value of 5 checks buttons 0 and 2 and unchecks 1,
        /// 3 and 4, for as many buttons as ColorCount covers.
        /// </summary>
        private void SetDominantColorButtonSelections(byte buttonStates)
        {
            for (int i = 0; i < ColorPopViewModel.ColorCount; i++)
                ColorButton(i).IsChecked = (buttonStates & (1 << i)) != 0;
        }

        /// <summary>
        /// Casts an event sender to IconToggleButton. It throws if the sender is of another type or
        /// its Tag is not a string.
        /// </summary>
        private static IconToggleButton ValidateToggleBtnSender(object sender)
        {
            var iconToggleBtn = sender as IconToggleButton;
            if (iconToggleBtn == null)
                throw new ArgumentNullException("Invalid event registration");
            if (!(iconToggleBtn.Tag is String))
            {
                throw new Exception("Invalid Tag");
            }
            return iconToggleBtn;
        }

        /// <summary>
        /// Fire-and-forget handler: nothing awaits the returned void, so the NullReferenceException
        /// catch is the only guard, and it also clears IsBusy so later colour taps are applied.
        /// </summary>
        private async void ChangeButtonState()
        {
            try
            {
                this.ColorPopViewModel.IsBusyViewModel.TopScreenIndicatorIsVisible = true;
                this.ColorPopViewModel.IsBusyViewModel.IsBusy = true;

                // The new checked pattern goes to the view model first, so SetDominantColorAsync
                // recomputes the effect from the updated ColorBits.
                this.ColorPopViewModel.ChangeButtonState(this.GetButtonsState());
                //set the dominant color again
                await this.ColorPopViewModel.SetDominantColorAsync(this.ColorPopViewModel.ColorBits, this.ColorPopViewModel.ColoringMode);

                // The recomputed effect may now have a mask or may have lost it, so the edit
                // button's enabled state is updated before the busy flag is cleared.
                SetEditToolBtnIsEnabled(ColorPopViewModel.ColorPopEffectHasMask);
                this.ColorPopViewModel.IsBusyViewModel.IsBusy = false;
            }
            catch (NullReferenceException)
            {
                this.ColorPopViewModel.IsBusyViewModel.IsBusy = false;
            }
        }

        /// <summary>
        /// While not busy, the tap is applied through ChangeButtonState. While busy, the sender's
        /// IsChecked is inverted, so the selection the view model holds and the button state stay
        /// in step.
        /// </summary>
        private void ColorBoxBtn_OnTap(object sender, GestureEventArgs e)
        {
            if (!ColorPopViewModel.IsBusyViewModel.IsBusy)
            {
                ChangeButtonState();
                return;
            }

            var colorBoxBtn = sender as IconToggleButton;
            colorBoxBtn.IsChecked = !colorBoxBtn.IsChecked;
        }

        /// <summary>
        /// Used when there are no dominant colours: all five buttons stay visible but are unchecked
        /// and cannot be pressed.
        /// </summary>
        private void CreateDisabledColorBtns()
        {
            for (int i = 0; i < MaxColorButtonCount; i++)
            {
                this.ColorButton(i).IsEnabled = false;
                this.ColorButton(i).IsChecked = false;
                this.ColorButton(i).Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Gives one button per dominant colour, in order, its colour as background, and collapses
        /// the rest. Example: three colours fill buttons 0 to 2 and collapse buttons 3 and 4. More
        /// than five colours would throw in ColorButton.
        /// </summary>
        private void CreateColorBtns()
        {
            int i = 0;
            foreach (var ce in ColorPopViewModel.DominantColors)
            {
                ColorButton(i).Background = new SolidColorBrush(ce);
                ColorButton(i).IsEnabled = true;
                ColorButton(i).Visibility = Visibility.Visible;
                ++i;
            }
            for (; i < MaxColorButtonCount; i++)
            {
                ColorButton(i).Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The two lists are index-aligned: each tool button is paired with the wrapper at the same
        /// position, which the orientation handling uses to rotate the buttons.
        /// </summary>
        private void SetRotationElementsAndContainers()
        {
            RotationElements = new List<UIElement>
            {
                DrawColorBtn,
                EraseColorBtn,
                FloodBtn,
                EditBtn
            };
            RotationContainers = new List<UIElement>
            {
                DrawColorBtnOrientationWrap,
                EraseColorBtnOrientationWrap,
                FloodColorBtnOrientationWrap,
                EditBtnOrientationWrap
            };
        }

        private void FloodColorBtn_Click(object sender, RoutedEventArgs e)
        {
            // The returned task is not awaited, so the click handler returns while the view model
            // prepares flooding.
            this.EnableFloodingTool();
        }

        /// <summary>
        /// Unchecks both tool buttons as well as hiding their container, so they appear unchecked
        /// when shown again.
        /// </summary>
        private void HideToolSelectionButtons()
        {
            EditBtn.IsChecked = false;
            FloodBtn.IsChecked = false;
            ToolSelectionButtonsContainer.Visibility = Visibility.Collapsed;
        }

        private void SetEditToolBtnIsEnabled(bool isEnabled)
        {
            EditBtn.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Draw and erase are mutually exclusive: checking erase unchecks draw, and unchecking
        /// erase leaves no editing mode, so canvas drags stop changing the mask.
        /// </summary>
        private void EraseColorBtn_Click(object sender, RoutedEventArgs e)
        {
            if (EraseColorBtn.IsChecked.HasValue && EraseColorBtn.IsChecked.Value)
            {
                DrawColorBtn.IsChecked = false;
                _editingControl.SetEditingMode(MaskEditMode.Erasing);
            }
            else
            {
                _editingControl.SetEditingMode(MaskEditMode.None);
            }
        }

        /// <summary>
        /// Mirror of EraseColorBtn_Click for drawing mode.
        /// </summary>
        private void DrawColorBtn_Click(object sender, RoutedEventArgs e)
        {
            if (DrawColorBtn.IsChecked.HasValue && DrawColorBtn.IsChecked.Value)
            {
                EraseColorBtn.IsChecked = false;
                _editingControl.SetEditingMode(MaskEditMode.Drawing);
            }
            else
            {
                _editingControl.SetEditingMode(MaskEditMode.None);
            }
        }

        /// <summary>
        /// Enters manual mask editing. The editing control gets the current opacity mask, the
        /// colour and tool buttons give way to the edit buttons, and draw and erase start
        /// unchecked.
        /// </summary>
        private void EditBtn_OnClick(object sender, RoutedEventArgs e)
        {
            HideColorPopToolButtons();
            _editingControl.ActivateMaskEditing(ColorPopViewModel.GetOpacityMask());
            SetEditButtonsVisibility(Visibility.Visible);
            EraseColorBtn.IsChecked = false;
            DrawColorBtn.IsChecked = false;

            ColorPopViewModel.ShowHintText(ColorPopHintText.EditMask);

            // Set before the event is raised so listeners receive ManualEdit as the opened state.
            _editingState = ColorPopEditingState.ManualEdit;
            if (_onColorPopConfirmToolStateChanged != null)
                _onColorPopConfirmToolStateChanged(this
                    , new ColorPopConfirmToolStateChangedArgs
                    {
                        IsActive = true,
                        ColorPopEditingState = _editingState
                    }
                );
        }

        private void SetEditButtonsVisibility(Visibility mode)
        {
            EditButtonsContainer.Visibility = mode;
        }

        /// <summary>
        /// Confirmed applies the edited mask to the effect through UpdateColorPop. Otherwise the
        /// mask saved earlier is restored. Afterwards the normal colour and tool buttons return.
        /// </summary>
        private void CloseEditTool(bool confirmed)
        {
            if (confirmed)
                ColorPopViewModel.UpdateColorPop();
            else
                ColorPopViewModel.RestoreColorPopMask();

            _editingControl.Deactivate();

            SetEditButtonsVisibility(Visibility.Collapsed);
            EditBtn.IsChecked = false;
            _editingState = ColorPopEditingState.Idle;
            ShowButtons();
        }

        /// <summary>
        /// The function to activate the ColorPop tools.
        /// </summary>
        /// <param name="editingControl">ColorPopEditingControl</param>
        /// <param name="token">CancellationToken</param>
        public async Task Activate(ColorPopEditingControl editingControl, CancellationToken token)
        {
            // Busy is raised before the view model activates, so colour taps during loading take
            // the busy branch of ColorBoxBtn_OnTap.
            IsBusyViewModel.IsBusy = true;
            // The view model must be activated first, because the display rectangle, the colour
            // and grey images and the brush size read below come from it.
            await ColorPopViewModel.Activate(token);

            // Stored before InitializeTools and RegisterEvents, because both of them and every
            // later handler dereference _editingControl.
            _editingControl = editingControl;
            _editingControl.Initialize(ColorPopViewModel.DisplayRect, CurrentOrientation, ColorPopViewModel.GetColorImage(),
                                       ColorPopViewModel.GetGrayImage());

            _editingControl.BrushSize = ColorPopViewModel.BrushSize;

            _editingState = ColorPopEditingState.Idle;
            InitializeTools();
            ShowButtons();
            
            // Gesture handlers are attached only after the editing control is initialised, so no
            // canvas event can reach this control before then.
            RegisterEvents();
        
            IsBusyViewModel.IsBusy = false;
            ColorPopViewModel.ShowHintText(ColorPopHintText.First);
        }       

        /// <summary>
        /// Any open tool is closed unconfirmed, which discards its edits, before events are
        /// detached and the editing control is closed. Activate must have run first, because
        /// _editingControl is used unconditionally.
        /// </summary>
        public void Deactivate()
        {
            if (EditingState != ColorPopEditingState.Idle)
                CloseColorPopTool(false);
            UnregisterEvents();
            ColorPopViewModel.Deactivate();
            _editingControl.Close();
        }

        public void ResetColorPop()
        {
            ColorPopViewModel.ResetColorPop();
            // Buttons are rebuilt after the reset because the dominant colours and the mask may
            // have changed.
            InitializeTools();
        }

        private void RegisterEvents()
        {
            _editingControl.Tap += OnEditingControlOnTap;
            _editingControl.ColorpopDrawingCanvas.ManipulationStarted += OnDrawingStarted;
            _editingControl.ColorpopDrawingCanvas.ManipulationDelta +=OnDrawingDelta;
            _editingControl.ColorpopDrawingCanvas.ManipulationCompleted +=OnDrawingCompleted;
        }

        /// <summary>
        /// Detaches exactly the four handlers that RegisterEvents attached.
        /// </summary>
        private void UnregisterEvents()
        {
            _editingControl.Tap -= OnEditingControlOnTap;
            _editingControl.ColorpopDrawingCanvas.ManipulationStarted -= OnDrawingStarted;
            _editingControl.ColorpopDrawingCanvas.ManipulationDelta -= OnDrawingDelta;
            _editingControl.ColorpopDrawingCanvas.ManipulationCompleted -= OnDrawingCompleted;
        }

        private void OnEditingControlOnTap(object sender, GestureEventArgs gestureEventArgs)
        {
            if (_onColorPopToolsControlTap != null)
                _onColorPopToolsControlTap(this, new EventArgs());
        }

        private void OnDrawingStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            // While a mask is being edited, the tool layout is hidden for the duration of the
            // gesture and restored in OnDrawingCompleted.
            if (_editingState == ColorPopEditingState.ManualEdit)
                LayoutRoot.Visibility = Visibility.Collapsed;

            if (_onColorpopManipulationStarted != null)
                _onColorpopManipulationStarted(sender, e);

            // Seeds the segment start for the first delta and marks the gesture as a possible tap.
            _previousPoint = e.ManipulationOrigin;
            _editDrawingTap = true;

            base.OnManipulationStarted(e);
        }

        private void OnDrawingDelta(object sender, System.Windows.Input.ManipulationDeltaEventArgs e)
        {
            // Any delta, a pinch included, means the gesture is no longer a tap.
            _editDrawingTap = false;
            // Pinch gestures are marked handled and never draw on the mask.
            if (e.PinchManipulation != null)
            {
                e.Handled = true;
                return;
            }

            // Mask strokes are drawn only in manual edit with draw or erase selected; otherwise
            // deltas are ignored apart from clearing the tap flag.
            if (_editingState == ColorPopEditingState.ManualEdit && _editingControl.Mode != MaskEditMode.None)
            {
                _editingControl.EditMask(e.ManipulationOrigin, _previousPoint);
                _previousPoint = e.ManipulationOrigin;
            }
        }

        private void OnDrawingCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
            // In Idle state a completed manipulation does nothing here.
            switch (_editingState)
            {
                case ColorPopEditingState.Flooding:
                    // Converts the screen point into image coordinates using the output height and
                    // width. The flood fill runs only if that point lies inside the image, but the
                    // completed event is raised either way.
                    var point = _editingControl.CalculatePoint
                        (e.ManipulationOrigin, (int)this.ColorPopViewModel.OutputHeight, (int)this.ColorPopViewModel.OutputWidth);

                    if (_editingControl.IsPointInsideImage(point, (int)this.ColorPopViewModel.OutputHeight, (int)this.ColorPopViewModel.OutputWidth))
                        ColorPopViewModel.FloodDominantColor(point);

                    if (_onColorpopManipulationCompleted != null)
                        _onColorpopManipulationCompleted(sender, e);


                    break;
                case ColorPopEditingState.ManualEdit:
                    // Restores the layout hidden in OnDrawingStarted. The completed event is
                    // raised only for drags, not for plain taps, which leave _editDrawingTap true.
                    LayoutRoot.Visibility = Visibility.Visible;
                    if (!_editDrawingTap)
                    {
                        if (_onColorpopManipulationCompleted != null)
                            _onColorpopManipulationCompleted(sender, e);
                    }
                    break;
            }
        }
    }
}
