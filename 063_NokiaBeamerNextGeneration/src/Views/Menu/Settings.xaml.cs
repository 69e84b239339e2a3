/*
 * Code-behind that only loads the page's XAML content, with no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Nokia.Beamer.NextGeneration.Views.Menu
{
	public partial class Settings : Microsoft.Phone.Controls.PhoneApplicationPage
	{
		public Settings()
		{
			InitializeComponent();
		}
	}
}
