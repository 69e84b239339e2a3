using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Nokia.CreativeStudio.Model;
using Nokia.CreativeStudio.ViewModel;

namespace Nokia.CreativeStudio.Components.Controls
{
    /// <summary>
    /// The depth of field tool panel. With the focus or the blur tool, strokes drawn on the editing overlay mark the
    /// foreground or the background, and the segmentation is made from them when a stroke ends; the edit button opens
    /// the mask for brushing, which the page confirms or cancels.
    /// </summary>
    public partial class DepthOfFieldToolsControl : RotatingControlBase
    {
        private DepthOfFieldEditingControl _editingControl;
        private WriteableBitmap _scribbles;
        private Point? _lastPoint;

        public DepthOfFieldViewModel DepthOfFieldViewModel { get; set; }

        public event EventHandler<bool> DofMaskEditStateChanged;

        public event EventHandler OnDofManipulationStarted;

        public event EventHandler OnDofManipulationCompleted;

        public event EventHandler OnDofTap;

        public DepthOfFieldToolsControl()
        {
            InitializeComponent();

            DataContext = DepthOfFieldViewModel;
            RotationElements = new List<UIElement> { FocusBtn, BlurBtn, EditBtn, BlurModeBtn };
            RotationContainers = new List<UIElement> { FocusBtnOrientationWrap, BlurBtnOrientationWrap, EditBtnOrientationWrap, BlurModeBtnOrientationWrap };

            StoryboardShowPortrait = StoryboardShowDofToolsOnPortrait;
            StoryboardShowLandscapeLeft = StoryboardShowDofToolsOnLandscapeLeft;
            StoryboardShowLandscapeRight = StoryboardShowDofToolsOnLandscapeRight;
            StoryboardHidePortrait = StoryboardHideDofToolsOnPortrait;
            StoryboardHideLandscapeLeft = StoryboardHideDofToolsOnLandscapeLeft;
            StoryboardHideLandscapeRight = StoryboardHideDofToolsOnLandscapeRight;
            StoryboardHideDofToolsOnPortrait.Begin();

            UiControlId = ToolGroupId.DepthOfField;
        }

        public bool IsEditActive
        {
            get { return DepthOfFieldViewModel.IsMaskEditingActive; }
        }

        public async Task ActivateAsync(DepthOfFieldEditingControl editingControl, CancellationToken token)
        {
            _editingControl = editingControl;
            _editingControl.ManipulationStarted += EditingControl_ManipulationStarted;
            _editingControl.ManipulationDelta += EditingControl_ManipulationDelta;
            _editingControl.ManipulationCompleted += EditingControl_ManipulationCompleted;
            _editingControl.Tap += EditingControl_Tap;
            await DepthOfFieldViewModel.InitializeAsync(token);
            _scribbles = new WriteableBitmap((int)DepthOfFieldViewModel.OutputWidth, (int)DepthOfFieldViewModel.OutputHeight);
        }

        public void Deactivate()
        {
            if (_editingControl != null)
            {
                _editingControl.ManipulationStarted -= EditingControl_ManipulationStarted;
                _editingControl.ManipulationDelta -= EditingControl_ManipulationDelta;
                _editingControl.ManipulationCompleted -= EditingControl_ManipulationCompleted;
                _editingControl.Tap -= EditingControl_Tap;
                _editingControl.DestroyEditingMask();
                _editingControl = null;
            }
            _scribbles = null;
            DepthOfFieldViewModel.Deactivate();
        }

        /// <summary>
        /// Leaves mask editing, keeping the brushed mask (true) or dropping it.
        /// </summary>
        public void CloseMaskEditing(bool updateEditMask)
        {
            DepthOfFieldViewModel.CloseMaskEditing(updateEditMask);
            _editingControl.DestroyEditingMask();
            RaiseEditStateChanged(false);
        }

        private void FocusBtn_Click(object sender, RoutedEventArgs e)
        {
            DepthOfFieldViewModel.SetCurrentToolId(ToolId.DepthOfFieldFocusTool);
        }

        private void BlurBtn_Click(object sender, RoutedEventArgs e)
        {
            DepthOfFieldViewModel.SetCurrentToolId(ToolId.DepthOfFieldBlurTool);
        }

        private void EditBtn_Click(object sender, RoutedEventArgs e)
        {
            DepthOfFieldViewModel.ActivateMaskEditing();
            DepthOfFieldViewModel.SetCurrentToolId(ToolId.DepthOfFieldAddBlurMaskTool);
            _editingControl.CreateEditingMask();
            _editingControl.EditingMask.Source = DepthOfFieldViewModel.GetEditingMask();
            RaiseEditStateChanged(true);
        }

        private void BlurModeBtn_Click(object sender, RoutedEventArgs e)
        {
            DepthOfFieldViewModel.SetToNextBlurMode();
        }

        private void DofSlider_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            DepthOfFieldViewModel.UpdateBlurLevel(DepthOfFieldViewModel.DofSliderItem.SliderValue);
        }

        private void EditingControl_Tap(object sender, GestureEventArgs e)
        {
            if (OnDofTap != null)
            {
                OnDofTap(this, EventArgs.Empty);
            }
        }

        private void EditingControl_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            _lastPoint = null;
            if (OnDofManipulationStarted != null)
            {
                OnDofManipulationStarted(this, EventArgs.Empty);
            }
        }

        private void EditingControl_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            Point point = e.ManipulationOrigin;
            if (DepthOfFieldViewModel.IsMaskEditingActive)
            {
                DepthOfFieldViewModel.EditMask(point, _lastPoint ?? point, _editingControl.ActualWidth, _editingControl.ActualHeight);
            }
            else if (DepthOfFieldViewModel.CurrentToolId == ToolId.DepthOfFieldFocusTool || DepthOfFieldViewModel.CurrentToolId == ToolId.DepthOfFieldBlurTool)
            {
                DrawScribble(point);
            }
            _lastPoint = point;
        }

        private async void EditingControl_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (OnDofManipulationCompleted != null)
            {
                OnDofManipulationCompleted(this, EventArgs.Empty);
            }
            if (_lastPoint != null && !DepthOfFieldViewModel.IsMaskEditingActive && DepthOfFieldViewModel.CurrentToolId != ToolId.Undefined)
            {
                await DepthOfFieldViewModel.CreateEffectWithSegmentationAsync(_scribbles);
            }
            _lastPoint = null;
        }

        /// <summary>
        /// A dot of the stroke, in the foreground colour for the focus tool and the background colour for the blur
        /// tool, at the image point under the screen point.
        /// </summary>
        private void DrawScribble(Point screenPoint)
        {
            string key = DepthOfFieldViewModel.CurrentToolId == ToolId.DepthOfFieldFocusTool ? UiResources.DepthOfFieldForegroundScribbleColor : UiResources.DepthOfFieldBackgroundScribbleColor;
            Color color = (Color)Application.Current.Resources[key];
            int argb = color.A << 24 | color.R << 16 | color.G << 8 | color.B;
            Windows.Foundation.Rect display = DepthOfFieldViewModel.GetImageDisplayRect();
            int x = (int)((screenPoint.X - display.X) * _scribbles.PixelWidth / display.Width);
            int y = (int)((screenPoint.Y - display.Y) * _scribbles.PixelHeight / display.Height);
            int radius = Math.Max(1, _scribbles.PixelWidth / 100);
            for (int dy = -radius; dy <= radius; dy++)
            {
                for (int dx = -radius; dx <= radius; dx++)
                {
                    if (x + dx >= 0 && y + dy >= 0 && x + dx < _scribbles.PixelWidth && y + dy < _scribbles.PixelHeight)
                    {
                        _scribbles.Pixels[(y + dy) * _scribbles.PixelWidth + x + dx] = argb;
                    }
                }
            }
        }

        private void RaiseEditStateChanged(bool active)
        {
            if (DofMaskEditStateChanged != null)
            {
                DofMaskEditStateChanged(this, active);
            }
        }
    }
}
