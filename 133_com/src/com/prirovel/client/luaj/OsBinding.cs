/*
 * Exposes a Lua `os` table whose entries are instances of this class, each dispatched by an
 * integer id through a switch in `invoke`. `install` must run first: it stores the host `OsLib` in
 * a static field that all instances share, and it registers one function per name using that
 * name's array index as its id. Environment lookup, command execution, exit and pause are
 * delegated to the `OsLib`; date and time go to `OsDateTime`.
 */
using System;
using org.luaj.vm;
using System.Globalization;

namespace com.prirovel.client.luaj
{
	public class OsBinding : LFunction
	{
		public interface OsLib
		{
		    String getenv(String name);
		    bool exec(String url);
		    void exit();
		    void pause();
		    bool isDaylight(TimeZoneInfo tz, long time);
		    String getTimezone(TimeZoneInfo tz, Calendar cal);
		}
		
		private const int OS_BASE = 0;
		
		/// <summary>
		/// Each id constant must equal its name's index in `OS_NAMES`, because `install` passes the
		/// array index as the id.
		/// </summary>
		private const int DATE = 0;
		private const int GETENV = 1;
		private const int EXECUTE = 2;
		private const int EXIT = 3;
		private const int TIME = 4;
		private const int PAUSE = 5;
		
		public static readonly String[] OS_NAMES = {
			"date", "getenv", "execute", "exit", "time", "pause"
		};

		/// <summary>
		/// This field is static, so a second `install` replaces the host library for every existing
		/// binding.
		/// </summary>
		private static OsLib oslib;
		private int id;
		
		public static void install(LTable globals, OsLib oslib)
		{
			OsBinding.oslib = oslib;
			
			LTable os = new LTable();
			globals.put("os", os);
			for (int i=0; i < OS_NAMES.Length; ++i) {
				os.put(OS_NAMES[i], new OsBinding(i));
			}
		}
	
		private OsBinding(int id)
		{
			this.id = id;
		}

		public override int invoke(LuaState vm)
		{
	        LValue rc;
	        switch (id) {
	        case DATE:
	            // The `os` table is looked up in globals at call time, not captured at install.
	            rc = OsDateTime.date(oslib, vm._G.getValu(LString.valueOf("os")), vm.topointer(1), vm.tolnumber(2));
	            vm.pushlvalue(rc);
	            return 1;
	        case GETENV: /*  getenv (varname)  */
	            {
	        	    String varname = vm.tostring(1);
	        	    String s = oslib.getenv(varname);
	     			if ( s != null )
	            	    vm.pushstring(s);
	     			else
	            	    vm.pushnil();
	        	    return 1;
	            }
	        case EXECUTE: /*  execute (cmd)  */
	            {
	        	    String cmd = vm.tostring(1);
	        	    try {
	        	    	bool success = oslib.exec(cmd);
	        	    	// The result is pushed as 1 or 0 rather than a Lua boolean.
	        	    	vm.pushinteger(success? 1: 0);
	        	    	return 1;
	        	    } catch (Exception e) {
	        	    	Console.Error.WriteLine("os: "+e.ToString());
	        	    	// When an exception is thrown, two values are returned: -1 and the
	        	    	// exception text.
	        	    	vm.pushinteger(-1);
	        	    	vm.pushstring(e.ToString());
	        	    	return 2;
	        	    }
	            }
	        case EXIT: /*  exit (no args)  */
	            {
	        	    oslib.exit();
	        	    return 0;
	            }
	        case TIME:
	            rc = OsDateTime.time(tableOrNull(vm, "time", 1));
	            vm.pushlvalue(rc);
	            return 1;
	        case PAUSE:
	        	oslib.pause();
	        	return 0;
	        }
			// This is reached only for an id that no case matches, and it returns no values.
			return 0;
		}
		
		private LTable tableOrNull(LuaState vm, String fname, int index)
		{
		    if (vm.isnil(index))
		    	return null;
		    if (vm.istable(index))
		    	return vm.totable(index);
		    // Any argument that is neither nil nor a table is reported through `vm.error` with its
		    // type name.
		    vm.error("bad argument #"+index+" to '"+fname+"' (table expected, got "+vm.typename(index)+")");
		    return null;
		}
	}
}
