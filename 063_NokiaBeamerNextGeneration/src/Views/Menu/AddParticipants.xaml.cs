/*
 * Code-behind for a page that only loads its XAML-defined content in the constructor and adds no
 * behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Nokia.Beamer.NextGeneration.L10n;
using Nokia.Beamer;
using Nokia.Beamer.NextGeneration;
using Nokia.Beamer.NextGeneration.ViewModels;

namespace Nokia.Beamer.NextGeneration.Views.Menu
{
	public partial class AddParticipants : PhoneApplicationPage
	{
		public AddParticipants()
		{
			InitializeComponent();
		}
	}
}
