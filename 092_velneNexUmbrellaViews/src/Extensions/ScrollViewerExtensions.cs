using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace velneNex.Umbrella.Views.Extensions
{
	public static class ScrollViewerExtensions
	{
		private static readonly DependencyProperty AnimatedVerticalOffsetProperty = DependencyProperty.RegisterAttached(
			"AnimatedVerticalOffset", typeof( double ), typeof( ScrollViewerExtensions ), new PropertyMetadata( 0.0, OnAnimatedVerticalOffsetChanged ) );

		private static readonly DependencyProperty AnimatedHorizontalOffsetProperty = DependencyProperty.RegisterAttached(
			"AnimatedHorizontalOffset", typeof( double ), typeof( ScrollViewerExtensions ), new PropertyMetadata( 0.0, OnAnimatedHorizontalOffsetChanged ) );

		private static void OnAnimatedVerticalOffsetChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			var scrollViewer = d as ScrollViewer;
			if( scrollViewer != null )
			{
				scrollViewer.ScrollToVerticalOffset( (double)e.NewValue );
			}
		}

		private static void OnAnimatedHorizontalOffsetChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			var scrollViewer = d as ScrollViewer;
			if( scrollViewer != null )
			{
				scrollViewer.ScrollToHorizontalOffset( (double)e.NewValue );
			}
		}

		public static void ScrollIntoView( this ScrollViewer viewer, FrameworkElement element )
		{
			if( viewer == null )
			{
				throw new ArgumentNullException( "viewer" );
			}
			if( element == null )
			{
				throw new ArgumentNullException( "element" );
			}

			viewer.ScrollIntoView( element, 0, 0, TimeSpan.Zero );
		}

		/// <summary>
		/// Scrolls just enough to show the element plus the margins; with a zero duration the jump
		/// is immediate, otherwise it is animated.
		/// </summary>
		public static void ScrollIntoView( this ScrollViewer viewer, FrameworkElement element, double horizontalMargin, double verticalMargin, Duration duration )
		{
			if( viewer == null )
			{
				throw new ArgumentNullException( "viewer" );
			}
			if( element == null )
			{
				throw new ArgumentNullException( "element" );
			}

			var boundsOption = element.GetBoundsRelativeTo( viewer );

			// At this point, it is possible that the bounds are not known yet, as the element is not yet measured.
			// In this case, all we can do is ignore the call. 
			// (Use for ex. the LayoutUpdated on the element if you need to ScrollIntoView an element which is not actually loaded) 
			if( !boundsOption.HasValue )
			{
				return;
			}

			// Element bounds are relative to the viewer's visible area, so shifts add directly to
			// the current offsets.
			var offsetY = viewer.VerticalOffset;
			var verticalShift = 0.0;

			var offsetX = viewer.HorizontalOffset;
			var horizontalShift = 0.0;

			var currentViewportBottomPosition = viewer.ViewportHeight;
			var elementY2 = boundsOption.Value.Bottom + verticalMargin;

			// Calculate part of element below viewport to move it into view
			if( currentViewportBottomPosition < elementY2 )
			{
				// Example: viewport height 400, element bottom 450, margin 10 gives a shift of 60
				// down.
				verticalShift = elementY2 - currentViewportBottomPosition;
				offsetY += verticalShift;
			}

			// Calculate part of element above viewport and decrease vertical shift to position element on top of viewport
			// (instead of just below it) when possible
			var elementY1 = boundsOption.Value.Top - verticalMargin;
			// After the shift the element top would sit above the viewport, so scroll back until
			// the top is visible; the top wins when the element is taller than the viewport.
			if( elementY1 - verticalShift < 0 )
			{
				offsetY -= verticalShift - elementY1;
			}

			var currentViewportRightPosition = viewer.ViewportWidth;
			var elementX2 = boundsOption.Value.Right + horizontalMargin;

			// Calculate part of element right of viewport to move it into view
			if( currentViewportRightPosition < elementX2 )
			{
				horizontalShift = elementX2 - currentViewportRightPosition;
				offsetX += horizontalShift;
			}

			// Calculate part of element left of viewport and decrease horizontal shift to position element on the left of viewport 
			// (instead of just right of it) when possible
			var elementX1 = boundsOption.Value.Left - horizontalMargin;
			if( elementX1 - horizontalShift < 0 )
			{
				offsetX -= horizontalShift - elementX1;
			}

			// A zero duration takes this branch, which is what the two-argument overload relies
			// on.
			if( duration == TimeSpan.Zero )
			{
				viewer.ScrollToVerticalOffset( offsetY );
				viewer.ScrollToHorizontalOffset( offsetX );

				return;
			}

			var storyboard = new Storyboard();

			var animationY = new DoubleAnimation
				{
					From = viewer.VerticalOffset,
					To = offsetY,
					Duration = duration
				};

			var animationX = new DoubleAnimation
				{
					From = viewer.HorizontalOffset,
					To = offsetX,
					Duration = duration
				};

			Storyboard.SetTarget( animationY, viewer );
			Storyboard.SetTarget( animationX, viewer );
			Storyboard.SetTargetProperty( animationY, new PropertyPath( AnimatedVerticalOffsetProperty ) );
			Storyboard.SetTargetProperty( animationX, new PropertyPath( AnimatedHorizontalOffsetProperty ) );
			storyboard.Children.Add( animationX );
			storyboard.Children.Add( animationY );

			storyboard.Begin();
		}
	}
}
