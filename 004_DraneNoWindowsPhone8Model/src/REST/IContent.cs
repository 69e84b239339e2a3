using System;
using System.IO;

namespace DraneNo.WindowsPhone8.Model.REST
{
	/// <summary>
	/// Represents content of a <see cref="IServerResponse"/> or <see cref="IServerRequest"/>
	/// </summary>
	public interface IContent : IDisposable
	{
		/// <summary>
		/// Serializes content into a stream
		/// </summary>
		/// <param name="stream">Stream where content will be serialized into</param>
		void WriteToStream(Stream stream);

		/// <summary>
		/// Deserializes content from stream
		/// </summary>
		/// <param name="stream">Stream of serialized content</param>
		void ReadFromStream(Stream stream);

		/// <summary>
		/// Gets HTTP content type
		/// </summary>
		string ContentType { get; }
	}
}
