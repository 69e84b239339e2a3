namespace velneNex.Umbrella.Phone.Utilities.Tasks.PhoneCall
{
	/// <summary>
	/// Allows, when possible (i.e., on a device), to make a PhoneCall
	/// 
	/// </summary>
	public interface IPhoneCallService
	{
		/// <summary>
		/// Takes the number to call and the name shown for it.
		/// </summary>
		void Call( string phoneNumber, string displayName );
	}
}
