using System.IO;

namespace velneNex.Umbrella.Extensions
{
	public static class StreamExtensions
	{
		/// <summary>
		/// The rest of the stream as UTF-8 text; the stream is closed afterwards.
		/// </summary>
		public static string ReadToEnd(this Stream stream)
		{
			using (var reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}
	}
}
