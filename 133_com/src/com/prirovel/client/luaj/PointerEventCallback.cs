using com.prirovel.client.sys;
using org.luaj.vm;

namespace com.prirovel.client.luaj
{
	/// <summary>
	/// Delivers a pointer event to Lua as a table with code, x, y, screen id and time, merging
	/// queued drags.
	/// </summary>
	class PointerEventCallback : ClosureCallback
	{
	
		public int code;
		public double x, y;
		public int screenId;
		public int time;
		
		private PointerEventCallback (LuaState vm, LFunction c, int code, double x, double y, int screenId, int time):base(vm,c)
		{
			// define pointer callback                    
			this.code = code;
			this.x = x;
			this.y = y;
			this.screenId = screenId;
			this.time = time;
		}
		
		
		public override void call (object[] args)
		{
			// Cleared before the event table is built, so a drag arriving during the Lua handler
			// gets a new callback and cannot change this one.
			lock (mutex) {
				// If the current drag is complete, allow a new drag event to be enqueued. 
				pendingDrag = null;
			}      
			LTable t = new LTable (0, 5);
			t.put (SysConstants.CODE, LInteger.valueOf (code));
			t.put (SysConstants.X, LDouble.valueOf (x));
			t.put (SysConstants.Y, LDouble.valueOf (y));
			t.put (SysConstants.SCREENID, LInteger.valueOf (screenId));
			t.put (SysConstants.T, LInteger.valueOf (time));
			
			base.call (new LValue[] { t });
		}
	
		internal static void onPointerEvent (Schedule schedule, LuaState vm, LFunction c, int code, double x, double y, int screenId, int time)
		{
			// Code 5 is treated as a drag.
			bool isDrag = code == 5;
								    			
			// allow only one Drag event to be queued at a time. If a new drag event arrives
			// while one is queued but still unprocessed at the Lua level,
			// merge the new drag event with the old one (replacing its x,y,t).
			lock (mutex) {
				if (pendingDrag != null) { 
					if (isDrag) {
						pendingDrag.x = x;
						pendingDrag.y = y; 
						pendingDrag.time = time;
						// A merged drag keeps its queue slot, code and screenId; only x, y and
						// time move forward.
						return;   // merge success
					} else {        
						// a non-drag event arrived, so the next drag event
						// gets a new callback instead of merging into the queued one.
						pendingDrag = null;
					}
				}  
			}
						
			PointerEventCallback cb = new PointerEventCallback (vm, c, code, x, y, screenId, time);
			if (isDrag) {
				// Later drags merge into this one until its call runs.
				pendingDrag = cb;
			}
						
			// queued at priority 2
			schedule.queue (2, cb, new LValue[0]);
		}
	
		private static PointerEventCallback pendingDrag = null;
		private static object mutex = new object();
	}
}
