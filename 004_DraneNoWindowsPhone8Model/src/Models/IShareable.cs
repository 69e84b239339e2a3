using System;
using DraneNo.WindowsPhone8.Model.Models.Requests;
namespace DraneNo.WindowsPhone8.Model.Models
{
	/// <summary>
	/// Exposes what a share needs: entity kind and id, link, titles, and a deep link into the app.
	/// </summary>
	public interface IShareable
	{
		EntityType EntityType { get; }
		string EntityId { get; }
		string ShareUrl { get; }
		/// <summary>
		/// Share Entity Name. e.g. for Facebook
		/// </summary>
		string ShareEntityTitle { get; }
		string ShareEntitySecondaryTitle { get; } // e.g. author
		/// <summary>
		/// The deep link leads back into the app, as opposed to the web ShareUrl.
		/// </summary>
		Uri DeepLink { get; }
	}
}
