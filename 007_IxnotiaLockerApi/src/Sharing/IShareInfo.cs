/*
 * Describes a share: the items to share, the recipient type, a message, and whether the share is
 * sent as a link.
 */
using System.Collections.Generic;
using Ixnotia.Locker.Api.Errors;
using Ixnotia.Locker.Models;
using Ixnotia.Locker.Models.Sharing;

namespace Ixnotia.Locker.Api.Sharing
{
	public interface IShareInfo
	{
		IList<IShareableItem> Items { get; }

		RecipientType RecipientType { get; }

		string ShareMessage { get; }

		bool AsLink { get; }
	}
}
