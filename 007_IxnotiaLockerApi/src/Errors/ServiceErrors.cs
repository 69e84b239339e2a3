/*
 * Names the numeric error codes that service calls can report. None is zero, so a default value
 * means no error. Every member has an explicit value and the members are not in numeric order, so
 * reordering or inserting members does not shift existing codes. Some values repeat, and an
 * integer with no listed member still casts to an unnamed ServiceErrors value.
 */
namespace Ixnotia.Locker.Api.Errors
{
	public enum ServiceErrors
	{
		/// <summary>
		/// No error exist.
		/// </summary>
		None															= 0,
		UnableToCommunicateWithSdpYourRequestCannotBeProcessed											= 116,
		GuidNotAvailableForHashKey																		= 118,
		UnableToCommunicateWithFulcrumYourRequestCannotBeProcessed										= 120,
		AnErrorOccurredInFulcrumWhileProcessingTheRequest												= 125,
		InvalidLengthOfShareComments																	= 128,
		BadXmlPayloadOrRequestUriParameter																= 129,
		UnableToCommunicateWithTheJmsServerCannotShareContent											= 130,
		UserNotLoggedInToGainAccessToThisService														= 139,
		GuidNotAvailableForTheSpecifiedHashKey															= 150,
		DatabaseErrorOccured																			= 167,
		/// <summary>
		/// Value 151. The member at 309 has a near-identical name but a different value, so match
		/// these two by number rather than by name.
		/// </summary>
		GuidNotAvailableBecauseTheSpecifiedHashKeyHasExpired											= 151,
		InvalidStatusPassedForThisOperationData															= 152,
		UnhandledInternalExceptionFullErrorMessageAndStacktraceWillAppearInTheElement					= 199,
		NoPinRequested																					= 221,
		InvalidXmlRequestInvalidPhoneNumber																= 206,
		InvalidIxnotiaCtn																					= 263,
		/// <summary>
		/// 752 equals ExceededQuotaForValidationPinRequest in AuthorizationAndVaildationFailures,
		/// so the same numeric code appears in both enums.
		/// </summary>
		ExceededTheAllowedQuotaForValidationPinRequestPleaseWaitForSomeTimeAndThenTryAgainLater			= 752,
		PinHasExpired																					= 222,
		IncorrectPin																					= 223,
		CtnAlreadyAssignedAsMainCtnForAnotherUser														= 265,
		ExceededMaximumLimitForPinValidationTryAgainLater												= 286,
		ErrorAssigningAsMainCtnMpsSystemError															= 801,
		InvalidPhoneNumber																				= 506,
		/// <summary>
		/// InvalidToken and GuidNotAvailable both equal 315, so a received 315 compares equal to
		/// either name, and ToString may return either one.
		/// </summary>
		InvalidToken                                                                                    = 315,
		NoUserProfileExists																				= 210,
		FulcrumDatabaseError																			= 211,
		InternalServerError																				= 500,
		InternalServerErrorDownstream																	= 300,
		SoapFaultException																				= 301,
		ProtocolException																				= 302,
		RuntimeException																				= 303,
		UnhandledInternalException																		= 304,
		NoPaymentHistoryAvailable																		= 305,
		NeedAValidHashKey																				= 306,
		NoValidHashKey																					= 307,
		PrimaryEmailAddressNotAvailable																	= 308,
		GuidNotAvailableBecauseTheSpecifiedHashKeyHasExpried											= 309,
		ActionMustBeSpecified																			= 310,
		ExceptionWhileSendingAnEmail																	= 311,
		GuidNotAvailable																				= 315,
		UnableToCommunicateWithCe																		= 110,
		ReasonCodeNotAllowed																			= 319,
		WirelessCtnHasReachedTheSpendingLimitRefillAccountOrIncreaseLimit								= 316,
		WirelessCtnHasInsufficientBalanceInIt															= 317,
		InvalidCreditCardProfile																		= 318,
		WirelessCtnIsLockedForUpgrade																	= 320,
		FailedToChargeTheCard																			= 321,
		AnErrorOccurredWhileAttemptingToCommunicateWithTheSocialGateway									= 400,
		SngAuthenticationError																			= 410,
		UnsupportedUserId																				= 322
	}
}
