using System;


namespace org.luaj.vm
{
	/// <summary>
	/// Subclass of <see cref="LValue" /> serving as the base class for functions.
	/// </summary>
	public abstract class LFunction : LValue
	{
		public override bool Function
		{
			get { return true; }
		}


		/// <returns> "function: " followed by the hash code of the function. </returns>
		public override String toNativeString()
		{
			// Decimal hash code, unlike objId, which uses hexadecimal.
			return "function: " + GetHashCode();
		}

		public override int luaGetType()
		{
			return Lua.LUA_TFUNCTION;
		}

		public override bool luaStackCall(LuaState vm)
		{
			// Runs the function through the VM and returns false whatever the function pushed.
			vm.invokeJavaFunction(this);
			return false;
		}

		/// <summary>
		/// The default pushes nothing and reports 0 results.
		/// </summary>
		public virtual int invoke(LuaState lua)
		{
			return 0;
		}

		public virtual LValue __index(LuaState vm, LValue table, LValue key)
		{
			return vm.luaV_call_index(this, table, key);
		}

		public virtual void __newindex(LuaState vm, LValue table, LValue key, LValue val)
		{
			vm.luaV_call_newindex(this, table, key, val);	
		}
	}
}
