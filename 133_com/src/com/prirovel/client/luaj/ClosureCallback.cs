/*
 * Callback that calls a lua function with the given arguments, each cast to LValue, and discards
 * its results; a null args array calls it with none.
 */
using org.luaj.vm;
using com.prirovel.client.sys;

namespace com.prirovel.client.luaj
{
	public class ClosureCallback : Callback	{
		protected LuaState vm;
		protected LFunction c;

		internal ClosureCallback(LuaState vm, LFunction c)
		{
			this.vm = vm;
			this.c = c;
		}

		public virtual void call(object[] args)
		{
			vm.pushlvalue(c);
			int n = 0;
			if (args != null)
			{
				n = args.Length;
				for (int i = 0; i < n; i++)
				{
					vm.pushlvalue((LValue) args[i]);
				}
			}
			vm.call(n, 0);
		}
	}
}
