/*
 * Extends share info with a sender address and a list of recipient addresses.
 */
using System.Collections.Generic;

namespace Ixnotia.Locker.Api.Sharing
{
	public interface IEmailShareInfo : IShareInfo
	{
        string EmailFrom { get; }

        IList<string> EmailTos { get; }
	}
}
