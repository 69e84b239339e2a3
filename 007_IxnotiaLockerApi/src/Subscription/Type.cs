/*
 * Enums for the billing source, the payment info filters and the user agent kind.
 */
namespace Ixnotia.Locker.Api.Subscription
{
	public enum BillingTypeEnum
	{
		IXNOTIA,
		ITUNES
	}

	public enum PaymentInfoFilterTypes
	{
		All,
		Offer,
		Subscription,
		BillingCtns,
		UserProfile
	}

	public enum UserAgentType
	{
		WEB,
		MOBILE
	}
}
