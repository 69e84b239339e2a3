using System.Collections.Generic;
using Ixnotia.Locker.Api.Errors;
using Ixnotia.Locker.Authentication;
using Ixnotia.Locker.Models;
using Ixnotia.Locker.Models.Errors;
using Ixnotia.Locker.Models.Library;
using Ixnotia.Locker.Models.Sharing;
using Ixnotia.Locker.Utilities;

namespace Ixnotia.Locker.Api.Sharing
{
	public interface IShareInfo
	{
		/// <summary>
		/// Each item carries its own ShareableItemType, so one share may mix types.
		/// </summary>
		IList<IShareableItem> Items { get; }

		RecipientType RecipientType { get; }

		string ShareMessage { get; }

		bool AsLink { get; }
	}
}
