using System.IO;

namespace velneNex.Umbrella.Patterns.Serialization
{
	/// <summary>
	/// Reads an object of the asked type from a stream.
	/// </summary>
	public interface ISerializer
	{
		T Deserialize<T>(Stream stream);
	}
}
