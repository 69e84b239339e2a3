namespace velneNex.Umbrella.Services.Messaging
{
	/// <summary>
	/// A dialog view model. The messaging service gives it the controller that closes it.
	/// </summary>
	public interface IMessagingViewModel
	{
		IMessagingController Controller { get; set; }
	}

	public enum MessagingResult
	{
		Complete,
		Cancel,
		// The same two results under the names that the messaging callers read.
		Ok = Complete,
		Yes = Complete,
		Unknown = Complete,
		Canceled = Cancel,
		No = Cancel
	}

	/// <summary>
	/// Closes the dialog with the Complete or Cancel result.
	/// </summary>
	public interface IMessagingController
	{
		void Complete();
		void Cancel();
	}
}
