/*
 * Builds a Popup that hosts a view inside a full-frame Grid and keeps it aligned with the phone
 * frame's orientation. Construction is deferred and run on the given scheduler. The Grid is
 * rotated about its centre by a CompositeTransform and resized with width and height swapped in
 * landscape, and both are recomputed as the frame changes. A view that is a Control also gets
 * orientation visual states, plus "OpenedState" when the popup opens.
 */
using Microsoft.Phone.Controls;
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Reactive.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Views.Extensions;

namespace velneNex.Umbrella.Views
{
	public static class PhonePopup
	{
		public static IAsyncValue<Popup> CreatePopup(this PhoneApplicationFrame frame, UIElement view, IScheduler dispatcher)
		{
			return AsyncValue.DeferredStart(() =>
			    {
			        var transform = new CompositeTransform();
			        UpdateTransform(transform, frame.Orientation, frame.ActualWidth, frame.ActualHeight);

			        var grid = new Grid
			                   {
			                       Width = frame.ActualWidth,
			                       Height = frame.ActualHeight,
			                       RenderTransform = transform,
			                       RenderTransformOrigin = new Point(0.5, 0.5)
			                   };
			        grid.Children.Add(view);
			        grid.Children.Add(new HiddenControl());
			        UpdateGridSize(grid, frame.Orientation, new Size(frame.ActualWidth, frame.ActualHeight));

                    ChangeState(view, frame.Orientation);
			        var popup = new Popup {Child = grid};
			        // Size changes only resize the grid. The transform is recalculated on
			        // orientation changes, from the frame's ActualWidth and ActualHeight at that
			        // moment.
			        frame.ObserveSizeChanged().Select(args => args.EventArgs.NewSize)
			             .SubscribeToElement(grid, size => UpdateGridSize(grid, frame.Orientation, size), err => { });
			        frame.ObserveOrientationChanged().Select(args => args.Orientation)
			             .SubscribeToElement(grid, orientation =>
			                                       {
			                                           var width = frame.ActualWidth;
			                                           var height = frame.ActualHeight;
			                                           UpdateTransform(transform, orientation, width, height);
			                                           UpdateGridSize(grid, orientation, new Size(width, height));
                                                       ChangeState(view, orientation);
                                                   }, error => { });
			        (view as Control).Maybe(control => Observable.FromEventPattern(h => popup.Opened += h, h => popup.Opened -= h).Subscribe(_ => VisualStateManager.GoToState(control, "OpenedState", true), error => { }));
				
			    return popup;
		    }, dispatcher);
		}

	    private static void ChangeState(UIElement view, PageOrientation orientation)
	    {
	            (view as Control)
                    .Maybe(control =>
	            {
	                var state = "PortraitState";
	                // Any orientation other than LandscapeLeft or LandscapeRight, including plain
	                // Landscape, keeps PortraitState.
	                switch (orientation)
	                {
	                    case PageOrientation.LandscapeLeft:
	                        state = "LandscapeLeftState";
	                        break;
	                    case PageOrientation.LandscapeRight:
	                        state = "LandscapeRightState";
	                        break;
	                }
	                VisualStateManager.GoToState(control, state, true);
	            });
	    }

		internal class HiddenControl : Control
		{
			public HiddenControl()
			{
				Width = Height = 1;
				Opacity = 0;
			}
		}

		private static void UpdateTransform(CompositeTransform transform, PageOrientation orientation, double width, double height)
		{
			switch (orientation)
			{
				case PageOrientation.LandscapeLeft:
					transform.Rotation = 90;
					// With width 480 and height 800, (480-800)/2 gives TranslateX -160 and
					// TranslateY 160.
					transform.TranslateX = (width - height) / 2;
					transform.TranslateY = -(width - height) / 2;
					break;
				case PageOrientation.Landscape:
				// Plain Landscape gets the same -90 rotation as LandscapeRight.
				case PageOrientation.LandscapeRight:
					transform.Rotation = -90;
					transform.TranslateX = (width - height) / 2;
					transform.TranslateY = -(width - height) / 2;
					break;
				default:
					transform.Rotation = 0;
					transform.TranslateX = 0;
					transform.TranslateY = 0;
					break;
			}
		}

		private static void UpdateGridSize(Grid grid, PageOrientation orientation, Size size)
		{
			// An orientation counts as landscape when it contains all the Landscape flag bits. In
			// that case the size is swapped, so 480x800 becomes a grid 800 wide and 480 tall.
			if ((orientation & PageOrientation.Landscape) == PageOrientation.Landscape)
			{
				grid.Width = size.Height;
				grid.Height = size.Width;
			}
			else
			{
				grid.Width = size.Width;
				grid.Height = size.Height;
			}
		}
	}
}
