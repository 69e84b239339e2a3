/*
 * Holds an integer app time, defaulting to zero, and a UTC timestamp.
 */
using System;

namespace com.prirovel.client.luaj {
	public class AppExit {
		public int apptime = 0;
		public DateTime utc;
		public AppExit ()
		{
		}
	}
}
