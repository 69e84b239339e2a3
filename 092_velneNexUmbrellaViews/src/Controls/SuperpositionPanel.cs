/*
 * Stacks every child in the same rectangle. Each child is measured against the panel's available
 * size, with an explicit Width or Height taking precedence, and all children are arranged at the
 * origin over the full final size.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace velneNex.Umbrella.Views.Controls
{
	/// <summary>
	/// This panel does not actually does not allows to overlpay, but it make it possible while we don't have this possilibility
	/// in windows phone 7
	/// </summary>
	public class SuperpositionPanel : Panel
	{


		protected override Size MeasureOverride(Size availableSize)
		{
			var desiredSize = Size.Empty;

			var childSize = availableSize;
			if (!double.IsNaN(Width)) childSize.Width = Width;
			if (!double.IsNaN(Height)) childSize.Height = Height;

			foreach (UIElement child in Children)
			{
				child.Measure(childSize);
				var childDesiredSize = child.DesiredSize;

				// Width and height are maximized separately, so children of 100x20 and 40x60 give
				// 100x60.
				if (childDesiredSize.Width > desiredSize.Width || childDesiredSize.Height > desiredSize.Height)
				{
					var width = Math.Max(desiredSize.Width, childDesiredSize.Width);
					var height = Math.Max(desiredSize.Height, childDesiredSize.Height);
					desiredSize = new Size(width, height);
				}
			}

			// With no children the size stays Size.Empty; it becomes zero only when an explicit
			// dimension will overwrite part of it.
			if (desiredSize.IsEmpty && (!double.IsNaN(Width) || !double.IsNaN(Height)))
				desiredSize = new Size(0, 0);
			if (!double.IsNaN(Width))
				desiredSize.Width = Width;
			if (!double.IsNaN(Height))
				desiredSize.Height = Height;

			return desiredSize;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			var rect = new Rect(new Point(0, 0), finalSize);
			foreach (UIElement child in Children)
			{
				child.Arrange(rect);
			}

			return finalSize;
		}
	}
}
