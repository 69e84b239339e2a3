/*
 * Contract for objects that write and read themselves as binary streams.
 */
using System.IO;

namespace DraneNo.WindowsPhone8.Model.REST
{
	public interface IBinarySerializable
	{
		void Write(BinaryWriter writer, int schemaVersion);
		/// <summary>
		/// The schema version is passed by ref, so Read may change it.
		/// </summary>
		void Read(BinaryReader reader, ref int schemaVersion);
	}
}
