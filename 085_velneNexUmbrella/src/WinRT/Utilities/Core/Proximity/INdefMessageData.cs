using Windows.Storage.Streams;

namespace velneNex.Umbrella.WinRT.Utilities.Core.Proximity
{
	/// <summary>
	///     Represents a buffer and a type to publish to another device using NFC.
	/// </summary>
	public interface INdefMessageData
	{
		/// <summary>
		///     Gets the buffer.
		/// </summary>
		IBuffer Buffer
		{
			// The payload to publish over NFC.
			get;
		}

		/// <summary>
		///     Gets the type of the message to publish.
		/// </summary>
		string MessageType
		{
			// The type under which the buffer is published.
			get;
		}
	}
}
