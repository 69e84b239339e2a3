using System;

using com.prirovel.client.sys;
using com.prirovel.client.debug;
using org.luaj.vm;

namespace com.prirovel.client.luaj
{
	/// <summary>
	/// Runs a lua application: installs the system bindings into the lua state
	/// and queues the init and main scripts on the schedule.
	/// </summary>
	public class LuaJApp : Callback
	{
		#region lua resources
		public static String INIT = "init.lua";
		/// <summary>
		/// Static, so assigning it affects every LuaJApp; main reads it when it queues the scripts.
		/// </summary>
		public static String SCRIPT = "main.lua";
		#endregion

		public LuaState vm;

		#region Callback API

		/// <summary>
		/// Override to report status messages
		/// </summary>
		/// <param name="message"> </param>
		protected internal virtual void status(String message)
		{
		}
		#endregion

		public LuaJApp()
		{
			vm = Platform.defaultLuaState();
		}
		
		public LuaJApp(LuaState vm)
		{
			this.vm = vm;
		}
		

		#region Implementations
		public virtual void setup(Sys sys) {
			SysBinding.install(vm, sys);
		}

		/// <summary>
		/// Set the unset property.
		/// </summary>
		/// <param name="name"> key for the property to set </param>
		/// <param name="valu"> default value for the property to set </param>
		public virtual void setPropertyIfUnset(LTable table, String name, String valu)
		{
			if (valu != null)
			{
				LString key = LString.valueOf(name);
				// Only nil counts as unset; false or an empty string is kept.
				if (table.getValu(key).Nil)
				{
					table.put(key, LString.valueOf(valu));
				}
			}
		}
		#endregion
		#region Callback Activity
		
		public virtual void main(Sys sys)
		{
			Schedule schedule = sys.schedule;
			// Init is queued first; neither script runs inside this call.
			schedule.queue(this, new String[] {INIT});
			schedule.queue(this, new String[] {SCRIPT});
		}
		
		public virtual void call(Object[] args)
		{
			String main = (String) args[0];
			
			status("script: " + main);
			String result = "load error";
			String str = "";
			
			try
			{
				vm.getglobal("loadfile");
				vm.pushstring(main);
				// loadfile gives the chunk, or nil and an error message; two results are kept
				// either way.
				vm.call(1, 2);
				if (vm.isfunction(1))	{
					// loaded the script, run the code we just loaded
					vm.settop(1);
					vm.call(0, 1);
					result = "script returned";
				}
				// Top is the script's return value, or the load error message when loading failed.
				str = vm.poplvalue().toNativeString();
			}
			catch (System.Exception t)
			{
				result = "exception";
				str = t.ToString();
			}
			finally
			{
				// Clears the stack on every path so the next queued script starts empty.
				vm.resettop();
			}
			status(result + ": " + str);
		}
		
		public virtual void shutdown()
		{
			status("shutting down");
			vm.shutdown();
		}
		#endregion

	}
}
