/*
 * Pairs a picture's file name with the stream holding its data; both are fixed at construction.
 */
using System.IO;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.Camera
{
	public class CameraPicture
	{
		public CameraPicture(string fileName, Stream stream)
		{
			this.FileName = fileName;
			this.Stream = stream;
		}

		public string FileName { get; private set; }
		public Stream Stream { get; private set; }
	}
}
