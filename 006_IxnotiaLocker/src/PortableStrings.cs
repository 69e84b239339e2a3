/*
 * Lazily creates a shared Strings instance on first read, then returns that same instance.
 */
using System.Resources;
using Ixnotia.Locker;


namespace Ixnotia.Locker
	{
	public class PortableStrings
		{
		private static Strings _strings;
		public static Strings Strings 
			{ 
			get 
				{
				if (_strings == null) 
					{
					_strings = new Strings ();
					}
				return _strings;
				}	
			}
		}
	}
