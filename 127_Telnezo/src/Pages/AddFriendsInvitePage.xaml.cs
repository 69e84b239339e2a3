/*
 * Page code-behind whose only behavior is loading its markup-defined content in the constructor;
 * anything else comes from PageBasedView.
 */
using System.Windows;
using Telnezo.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using System.Windows.Controls;
using System.Device.Location;
using System.Windows.Controls.Primitives;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Xna.Framework.Media;
using Windows.Networking;
using Windows.Storage.Streams;
using System.Runtime.InteropServices.WindowsRuntime;

namespace Telnezo.Pages
{
	public partial class AddFriendsInvitePage : PageBasedView
	{
		public AddFriendsInvitePage()
		{
			// This call builds the page's visual tree, so named elements from the markup exist
			// only after it returns.
			InitializeComponent();
		}
	}
}
