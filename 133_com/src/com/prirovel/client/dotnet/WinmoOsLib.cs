using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Windows;
using Microsoft.Phone.Controls;
using com.prirovel.client.luaj;
using org.luaj.vm;

namespace com.prirovel.client.dotnet
{
	/// <summary>
	/// Platform specific OS library for the lua scripts.
	/// </summary>
	public class WinmoOsLib : OsBinding.OsLib
	{
		/// <summary>
		/// Application settings are checked before the emulator flag and env in getenv.
		/// </summary>
		public static IsolatedStorageSettings environment = IsolatedStorageSettings.ApplicationSettings;
		public static Dictionary<String, String> env = null;

		public static void install(LTable globals)
		{
			OsBinding.install(globals, new WinmoOsLib());
		}

		private WinmoOsLib()
		{
		}

		public virtual bool exec(String url)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Navigate back from the current page when possible.
		/// </summary>
		public virtual void exit()
		{
			// Navigation is queued to the UI thread. Nothing happens when the frame has no back
			// entry.
			UiInvoker.queueOnUiThread(new UIQueueDelegate((object[] args) =>
			{
				PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
				if (!(frame.Content is PhoneApplicationPage))
				{
					throw new Exception("expected a page");
				}
				if (frame.CanGoBack)
				{
					PhoneApplicationPage page = (PhoneApplicationPage) frame.Content;
					page.NavigationService.GoBack();
				}
			}), new object[0]);
		}

		/// <summary>
		/// Get the value of an environment variable from the application settings,
		/// the emulator flag or the static environment map.
		/// </summary>
		public virtual String getenv(String name)
		{
			// Lookup order is application settings, then the emulator flag, then env. The result
			// is null when none of them has the name.
			String value = null;
			environment.TryGetValue<String>(name, out value);
			if (value == null)
			{
				if ("emulator".Equals(name) && Microsoft.Devices.Environment.DeviceType == Microsoft.Devices.DeviceType.Emulator)
				{
					value = "true";
				}
				else if (env != null && env.ContainsKey(name))
				{
					value = env[name];
				}
			}
			return value;
		}

		public virtual void pause()
		{
			throw new NotSupportedException("pause not supported on winphone");
		}

		public virtual String getTimezone(TimeZoneInfo tz, Calendar cal)
		{
			return tz.ToString();
		}

		public virtual bool isDaylight(TimeZoneInfo tz, long time)
		{
			// new DateTime(long) reads time as 100-nanosecond ticks, not seconds.
			return tz.IsDaylightSavingTime(new DateTime(time));
		}
	}
}
