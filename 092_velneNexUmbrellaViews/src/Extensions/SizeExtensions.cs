/*
 * Adjusts sizes and rectangles by a thickness and picks the item whose selected size lies nearest
 * a target. Width and height results are clamped at zero, and FindClosest can first drop
 * candidates lying on one side of the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace velneNex.Umbrella.Views.Extensions
{
	public static class SizeExtensions
	{
		public static Size RemoveInnerMargin( this Size originalSize, Thickness innerMarginToApply )
		{
			var width = originalSize.Width - ( innerMarginToApply.Left + innerMarginToApply.Right );
			var height = originalSize.Height - ( innerMarginToApply.Top + innerMarginToApply.Bottom );

			return CreateSize( width, height );
		}

		public static Size AddMargin( this Size originalSize, Thickness marginToApply )
		{
			var width = originalSize.Width + ( marginToApply.Left + marginToApply.Right );
			var height = originalSize.Height + ( marginToApply.Top + marginToApply.Bottom );

			return CreateSize( width, height );
		}

		/// <summary>
		/// Shifts the origin by the left and top margins and shrinks by both sides: a 100x50 rect
		/// at (0,0) with a uniform 10 thickness becomes 80x30 at (10,10).
		/// </summary>
		public static Rect RemoveInnerMargin( this Rect originalRect, Thickness innerMarginToApply )
		{
			return 
				new Rect( originalRect.X + innerMarginToApply.Left,
						  originalRect.Y + innerMarginToApply.Top,
						  Math.Max( originalRect.Width - ( innerMarginToApply.Left + innerMarginToApply.Right ), 0 ),
						  Math.Max( originalRect.Height - ( innerMarginToApply.Top + innerMarginToApply.Bottom ), 0 ) );
		}

		private static Size CreateSize( double width, double height )
		{
			return new Size( Math.Max( width, 0 ), Math.Max( height, 0 ) );
		}

		private static Func<double, bool> GetClosestFilter( ClosestOption option )
		{
			switch( option )
			{
				// Null means no filtering, so every candidate takes part in the ranking.
				case ClosestOption.Closer: return null;
				case ClosestOption.UpperOnly: return i => i >= 0;
				case ClosestOption.LowerOnly: return i => i <= 0;
			}
			throw new ArgumentOutOfRangeException( "option" );
		}

		public static T FindClosest<T>( this IEnumerable<T> source, Func<T, Size> selector, Size target, ClosestOption option = ClosestOption.Closer )
		{
			var items = source.Select( t =>
				{
					var size = selector( t );
					return new
						{
							Value = t,
							Size = size,
							WidthDifference = size.Width - target.Width,
							HeightDifference = size.Height - target.Height
						};
				} );

			var filter = GetClosestFilter( option );
			if( filter != null )
			{
				// A candidate survives only if both its width and height differences pass, so a
				// size wider but shorter than the target is dropped under either one-sided option.
				items = items.Where( x => filter( x.WidthDifference ) && filter( x.HeightDifference ) );
			}

			// Absolute differences are summed, so opposite signs do not cancel: a size 10 wider and
			// 10 shorter than the target scores 20.
			var closest = items.OrderBy( x => Math.Abs( x.WidthDifference ) + Math.Abs( x.HeightDifference ) ).Select( x => x.Value ).FirstOrDefault();

			// Default (null for reference types) when the source or the filtered set is empty;
			// ties keep source order because OrderBy is stable.
			return closest;
		}

		public enum ClosestOption
		{
			Closer,
			UpperOnly,
			LowerOnly,
		}
	}
}
