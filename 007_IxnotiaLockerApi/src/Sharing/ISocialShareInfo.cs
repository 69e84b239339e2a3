/*
 * Extends share info with the details of a social account.
 */
using Ixnotia.Locker.Models.Sharing;

namespace Ixnotia.Locker.Api.Sharing
{
	public interface ISocialShareInfo : IShareInfo
	{
		ISocialAccountInfo SocialAccountInfo { get; }
	}
}
