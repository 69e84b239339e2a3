/*
 * Page code-behind that only loads its markup-defined content when constructed.
 */
using System.Windows;


namespace Telnezo.Pages
{
	public partial class TipsPage : PageBasedView
	{
		public TipsPage()
		{
			InitializeComponent();
		}
	}
}
