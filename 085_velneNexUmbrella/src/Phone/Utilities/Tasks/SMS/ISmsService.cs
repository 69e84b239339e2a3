namespace velneNex.Umbrella.Phone.Utilities.Tasks.SMS
{
	/// <summary>
	/// Allows sending SMS Text messages
	/// 
	/// </summary>
	public interface ISmsService
	{
		/// <summary>
		/// Both fields are optional.
		/// </summary>
		void Send( string body = null, string to = null );
	}
}
