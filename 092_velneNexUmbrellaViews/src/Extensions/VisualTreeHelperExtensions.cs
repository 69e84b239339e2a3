using System;
using System.Windows;

namespace velneNex.Umbrella.Views.Extensions
{
	public static class VisualTreeHelperExtensions
	{
		/// <summary>
		/// Returns null when the elements share no visual tree or a corner cannot be transformed,
		/// for example before layout.
		/// </summary>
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
					// Maps the element's top-left and bottom-right corners from its ActualWidth
					// and ActualHeight into the other element's coordinates.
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
	}
}
