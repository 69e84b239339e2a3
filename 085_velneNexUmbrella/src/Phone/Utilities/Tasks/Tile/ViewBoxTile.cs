/*
 * Grid with the accent background that shows wrapping text inside a Viewbox. Text laid out at
 * width 173 is scaled to fit. Text reads and writes the inner TextBlock.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.Tile
{
	public class ViewBoxTile : Grid
	{
		private TextBlock _textBlock = new TextBlock();

		public ViewBoxTile()
		{
			_textBlock.TextWrapping = TextWrapping.Wrap;
			_textBlock.Width = 173;
			_textBlock.Style = Application.Current.Resources["PhoneTextNormalStyle"] as Style;

			Children.Add(new Viewbox { Child = _textBlock });

			Background = Application.Current.Resources["PhoneAccentBrush"] as Brush;
		}

		public string Text
		{
			get { return _textBlock.Text; }
			set { _textBlock.Text = value; }
		}
	}
}
