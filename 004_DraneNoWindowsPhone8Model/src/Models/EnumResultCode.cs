using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models {
	/// <summary>
	/// Result codes returned by the server. Every number is explicit and must match the server
	/// exactly, so never renumber or reuse a member. Success is 4, not 0, so a zero-initialized
	/// value reads as InvalidCredentials rather than success. NetworkError is -1 and sits outside
	/// the server's range, so it can mark a request that never got a reply. Add new codes only
	/// after 33.
	/// </summary>
	[DataContract]
	public enum EnumResultCode {
		/// <summary>
		/// Network error
		/// </summary>
		[EnumMember]
		NetworkError = -1,

		/// <summary>
		/// Invalid or Expired authentication token
		/// </summary>
		[EnumMember]
		InvalidCredentials = 0,

		/// <summary>
		/// Invalid or missing parameter(s)
		/// </summary>
		[EnumMember]
		InvalidOrMissingParameter = 1,

		/// <summary>
		/// Invalid Facebook e-mail address / token
		/// </summary>
		[EnumMember]
		InvalidFacebookToken = 2,

		/// <summary>
		/// Unknown error
		/// </summary>
		[EnumMember]
		UnknownError = 3,

		/// <summary>
		/// Success
		/// </summary>
		[EnumMember]
		Success = 4,

		/// <summary>
		/// E-Mail address or User name already registered
		/// </summary>
		[EnumMember]
		UserAlreadyRegistered = 5,

		/// <summary>
		/// An account with the specified e-mail address or Facebook account already exists
		/// </summary>
		[EnumMember]
		EmailAlreadyRegistered = 6,

		/// <summary>
		/// Client version is not supported
		/// </summary>
		[EnumMember]
		NotSupportedClientVersion = 7,

		/// <summary>
		/// Registration is closed for non-approved users
		/// </summary>
		[EnumMember]
		RegistrationClosed = 8,

		/// <summary>
		/// An account with this name already exists
		/// </summary>
		[EnumMember]
		ExistingTwitterUser = 9,

		/// <summary>
		/// A unknown error occured
		/// </summary>
		[EnumMember]
		GeneralError = 10,

		/// <summary>
		/// Username not available
		/// </summary>
		[EnumMember]
		InvalidUsername = 11,

		/// <summary>
		/// Facebook user not found
		/// </summary>
		[EnumMember]
		FacebookUserNotFound = 12,

		/// <summary>
		/// Pocket Plays User Not Found
		/// </summary>
		[EnumMember]
		NoAUserNotFound = 13,

		/// <summary>
		/// Twitter User Not Found
		/// </summary>
		[EnumMember]
		TwitterUserNotFound = 14,

		/// <summary>
		/// Client version is invalid
		/// </summary>
		[EnumMember]
		InvalidClientVersion = 15,

		/// <summary>
		/// Maximum number of allowed lists is reached
		/// </summary>
		[EnumMember]
		AppListCountLimitReached = 16,

		/// <summary>
		/// Maximum number of app categories is reached
		/// </summary>
		[EnumMember]
		AppCountLimitReached = 17,

		/// <summary>
		/// Only registered users are allowed to send feedback
		/// </summary>
		[EnumMember]
		RegisteredUsersOnly = 18,

		/// <summary>
		/// Not allowed 
		/// </summary>
		[EnumMember]
		NotAllowedMoreThan20OwnedList = 19,

		/// <summary>
		/// Checksum is not matched
		/// </summary>
		[EnumMember]
		InvalidChecksum = 20,

		/// <summary>
		/// The requested application is not available
		/// </summary>
		[EnumMember]
		AppNotAvailable = 21,

		/// <summary>
		/// Pocket Plays account with the specified e-mail address or Facebook account already exists
		/// </summary>
		[EnumMember]
		NoAUserAlreadyRegistered = 22,

		/// <summary>
		/// User is not approved
		/// </summary>
		[EnumMember]
		UserNotApproved = 23,

		/// <summary>
		/// Content is not available in region
		/// </summary>
		[EnumMember]
		ContentNotAvailableInRegion = 24,

		/// <summary>
		/// Content is not available in country
		/// </summary>
		[EnumMember]
		ContentNotAvailableInCountry = 25,

		/// <summary>
		/// Application alredy added
		/// </summary>
		[EnumMember]
		AppAlreadyAdded = 26,

		/// <summary>
		/// Invalid Platform
		/// </summary>
		[EnumMember]
		InvalidPlatform = 27,

		/// <summary>
		/// Not supported platform
		/// </summary>
		NotSupportedPlatform = 28,

		/// <summary>
		/// Push notification subscription failed
		/// </summary>
		[EnumMember]
		PushNotification_SubscribeFailed = 29,

		/// <summary>
		/// Push notification sending failed
		/// </summary>
		[EnumMember]
		PushNotification_SendingFailed = 30,

		/// <summary>
		/// Push notification unsubscribe failed
		/// </summary>
		[EnumMember]
		PushNotification_UnsubscribeFailed = 31,

		/// <summary>
		/// Clients device is not registered
		/// </summary>
		[EnumMember]
		PushNotification_DeviceNotRegistered = 32,

		/// <summary>
		/// Clients chanel uri is not valid
		/// </summary>
		[EnumMember]
		PushNotification_InvalidChannelURI = 33,
	}
}
