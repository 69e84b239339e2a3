/*
 * Resolves dependencies by matching a key against a fixed switch: the type's full name, plus "_"
 * and the name when one is given. Only an unnamed ITileManager matches. It yields one lazily built
 * PhoneTileManager shared by all calls, and any other key gives null.
 */
using System;
using velneNex.Umbrella.Patterns.IoC;
using velneNex.Umbrella.Utilities.Tiles;
using velneNex.Umbrella.Utilities.Tiles.Managers;

namespace Valraria.Agent
{
	public class FastResolver : IResolver
	{
		public object TryResolve (Type type, string name, Container context)
		{
			// Example: ITileManager with the name "main" gives a key ending in
			// "ITileManager_main", which no case matches.
			var key = type.FullName + (string.IsNullOrEmpty(name) ? "" : @"_" + name);

			switch (key) {
			case "velneNex.Umbrella.Utilities.Tiles.ITileManager":
				return velneNex_Umbrella_Utilities_Tiles_ITileManager_Builder(context);
			}

			return null;
		}

		private object velneNex_Umbrella_Utilities_Tiles_ITileManager_Instance;
		private object velneNex_Umbrella_Utilities_Tiles_ITileManager_Gate = new object ();
		private object velneNex_Umbrella_Utilities_Tiles_ITileManager_Builder (Container c)
		{
			// Double-checked: the outer test skips the lock once the instance exists, and the
			// inner test stops two threads that both passed the outer test from each building one.
			if(velneNex_Umbrella_Utilities_Tiles_ITileManager_Instance == null) {
				lock(velneNex_Umbrella_Utilities_Tiles_ITileManager_Gate) {
					if(velneNex_Umbrella_Utilities_Tiles_ITileManager_Instance == null) {
						Func<object> builder = () => {return new PhoneTileManager ();};
						return velneNex_Umbrella_Utilities_Tiles_ITileManager_Instance = builder ();
					}
				}
			}
			return velneNex_Umbrella_Utilities_Tiles_ITileManager_Instance;
		}
	}
}
