namespace velneNex.Umbrella.Phone.Utilities.Tasks.Email
{
	/// <summary>
	/// Allows sending email messages
	/// 
	/// </summary>
	public interface IEmailService
	{
		/// <summary>
		/// Every field is optional and defaults to null.
		/// </summary>
		void Send( string subject = null, string body = null, string to = null, string cc = null );
	}

}
