/*
 * Routes log entries into Lua. log queues its five strings on the Schedule with this singleton as
 * the callback, and call later looks up util.log in the Lua state, pushes each string and calls
 * it. init must set both fields before either runs.
 */
using System;
using com.prirovel.client.luaj;
using com.prirovel.client.sys;
using org.luaj.vm;

namespace com.prirovel.client.debug
{
	public class LuaLogger : Callback
	{
		public static void init(Schedule sched, LuaState vm)
		{
			lock (typeof(LuaLogger))
			{
				instance._init(sched, vm);
			}
		}

		private Schedule sched;
		private LuaState vm;
		
		private static readonly LuaLogger instance = new LuaLogger();

		private LuaLogger()
		{
		}
		
		private void _init(Schedule sched, LuaState vm)
		{
			this.sched = sched;
			this.vm = vm;
		}

		public virtual void call(Object[] args)
		{
			vm.getglobal ("util");
			vm.getfield (1, LString.valueOf ("log"));
			
			for(int i = 0; i < args.Length; i++)
			{
				vm.pushstring ((String)args[i]);
			}
			vm.call (args.Length, 0);
			vm.resettop();
		}

		public static LuaLogger getInstance()
		{
			return instance;
		}

		public virtual void log(String clazz, String level, String location, String name, String valu)
		{
			sched.queue(this, new String[]{ clazz, level, location, name, valu});
		}
	}
}
