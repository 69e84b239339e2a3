using System;

namespace velneNex.Umbrella.Phone.Utilities
{
	/// <summary>
	/// File names and addresses in the app's isolated store.
	/// </summary>
	public static class Runtime
	{
		/// <summary>
		/// The name with every character a file name cannot hold escaped as %XX.
		/// </summary>
		public static string GetSafeFilename(string name)
		{
			return Uri.EscapeDataString(name);
		}

		public static Uri GetIsolatedStorageUri(string path)
		{
			return new Uri("isostore:/" + path.TrimStart('/'), UriKind.Absolute);
		}
	}
}
