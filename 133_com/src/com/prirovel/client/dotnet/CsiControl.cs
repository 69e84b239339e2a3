/*
 * Base control that creates a file cache and a SysController for the given size, then exposes the
 * controller's Sys to subclasses.
 */
using System.Windows.Controls;
using com.prirovel.client.sys;
using Microsoft.Phone.Controls;

namespace com.prirovel.client.dotnet
{
	public class CsiControl : UserControl
	{
		internal SysController controller;
		public Sys sys;

		public CsiControl(int w, int h) : base()
		{			
            Cache cache = new prirovel.client.sys.cache.FileCache();
			
			controller = new SysController(this, w, h, cache);
			this.sys = controller.sys;
        }
	}
}
