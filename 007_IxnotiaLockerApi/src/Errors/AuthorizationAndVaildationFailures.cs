namespace Ixnotia.Locker.Api.Errors
{
	/// <summary>
	/// Each value is the service code from the comment beside it. 206 and 506 also appear in
	/// ServiceErrors with other meanings, so read a code against the enum it came from.
	/// </summary>
	public enum AuthorizationAndVaildationFailures
	{
 		// 0 	No error, the request is successful. 		Request has been fulfilled for the requested operation.
		None										= 0,
		//206		Data Validation Error (Recipient, file size, file type)											206
		DataValidationError							= 206,
		//401		App Not Authorized (One of the following or access to library item not for library app)	401
		NotAuthorizedNotAppropriateStatus			= 401,
		//402		Not Authorized as Invalid Cert or URL													402
		NotAuthorizedInvalidCertOrUrl				= 402,
		//403		Not Authorized to access service														403
		NotAuthorizedToAccessService				= 403,
		//500		Internal Server Error																	500
		InternalServerError							= 500,
		//505		Server not available																	505
		ServerUnavailable							= 505,
		//506		Exceeded Quota for Sharing per Time Period	(actual or unlimited counter)				506
		ExceedQuotaForSharingPerTimePeriodActual	= 506,
		//509		App Not Authorized (Country Is Blocked)													509
		NotAuthorizedCountryIsBlocked				= 509,
		//751		Exceeded Quota for Sharing per Time Period (sim)										751
		ExceedQuotaForSharingPerTimePeriod			= 751,
		//752		Exceeded Quota for ValidationPin Request.												752
		ExceededQuotaForValidationPinRequest		= 752,
	}
}
