/*
 * Page code-behind that only loads its markup-defined content when constructed.
 */
using System.Windows.Controls;

namespace Telnezo.Pages
{
	public partial class TwitterPage : PageBasedView
	{
		public TwitterPage()
		{
			InitializeComponent();
		}
	}
}
