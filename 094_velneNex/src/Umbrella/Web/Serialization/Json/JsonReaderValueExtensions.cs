using System.Globalization;

namespace Umbrella.Web.Serialization.Json
{
	/// <summary>
	/// Reads the value that follows a property's colon, as the static deserializers ask for it: a
	/// number may come bare or quoted. A literal hands back the char that ended it as the over char.
	/// </summary>
	public static class JsonReaderValueExtensions
	{
		public static string ReadString(this JsonReader reader, out char? overChar)
		{
			return reader.ReadValue(reader.ReadNonWhiteSpaceChar(), out overChar);
		}

		public static int ReadInteger(this JsonReader reader, out char? overChar)
		{
			var text = reader.ReadString(out overChar);
			return string.IsNullOrEmpty(text) ? 0 : int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		public static long ReadLong(this JsonReader reader, out char? overChar)
		{
			return reader.ReadNullableLong(out overChar) ?? 0;
		}

		public static long? ReadNullableLong(this JsonReader reader, out char? overChar)
		{
			var text = reader.ReadString(out overChar);
			return string.IsNullOrEmpty(text) ? (long?)null : long.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		public static void SkipItem(this JsonReader reader, out char? overChar)
		{
			reader.ReadValue(reader.ReadNonWhiteSpaceChar(), out overChar);
		}
	}
}
