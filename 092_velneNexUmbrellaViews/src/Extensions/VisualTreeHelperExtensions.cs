/*
 * Visual tree helpers: GetBoundsRelativeTo maps an element's rendered box into another element's
 * coordinates, giving null when no mapping is found, and FindFirstParent walks up parents until
 * one has the requested type.
 */
using System;
using System.Windows;

namespace velneNex.Umbrella.Views.Extensions
{
	public static class VisualTreeHelperExtensions
	{
		public static Rect? GetBoundsRelativeTo( this FrameworkElement element, UIElement otherElement )
		{
			if( element == null )
			{
				throw new ArgumentNullException( "element" );
			}

			if( otherElement == null )
			{
				throw new ArgumentNullException( "otherElement" );
			}

			try
			{
				var transform = element.TransformToVisual( otherElement );
				if( transform != null )
				{
					Point topLeft, bottomRight;
					// Corners come from the origin and ActualWidth/ActualHeight, so an element not
					// yet laid out yields a zero-size rect at its mapped position.
					if( transform.TryTransform( new Point(), out topLeft ) && transform.TryTransform( new Point( element.ActualWidth, element.ActualHeight ), out bottomRight ) )
					{
						return new Rect( topLeft, bottomRight );
					}
				}
			}
			catch( ArgumentException )
			{
			}

			return null;
		}

		/// <summary>
		/// The nearest ancestor of the type, starting from the element itself when asked; null when
		/// there is none.
		/// </summary>
		public static T FindFirstParent<T>( this DependencyObject element, bool includeSelf = false ) where T : DependencyObject
		{
			// Without includeSelf the search starts at the parent, so the element itself is never
			// returned.
			var current = includeSelf ? element : System.Windows.Media.VisualTreeHelper.GetParent( element );
			while ( current != null && !( current is T ) )
			{
				current = System.Windows.Media.VisualTreeHelper.GetParent( current );
			}
			return (T)current;
		}
	}
}
