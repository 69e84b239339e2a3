using System;

using com.prirovel.client.luaj;
using com.prirovel.client.sys.evnt;


namespace org.luaj.vm
{
    using System.IO;

	/// <summary>
	/// Base class for all Lua value types.
	/// <para>
	/// Provides the main unifying class
	/// Type hierarchy: <see cref="LValue" /><ul>
	/// <li><see cref="LNil" /></li>
	/// <li><see cref="LBoolean" /></li>
	/// <li><see cref="LNumber" /> : subclasses <see cref="LDouble" /> and <see cref="LInteger" /></li>
	/// <li><see cref="LString" /></li>
	/// <li><see cref="LTable" /></li>
	/// <li><see cref="LFunction" /></li>
	/// </ul>
	/// </para>
	/// </summary>
	public abstract class LValue
	{
		#region Constants
		/// <summary>
		/// Metamethod and metatable field names, built once and shared by all values.
		/// </summary>
		public static readonly LString TM_INDEX = new LString("__index");
		public static readonly LString TM_NEWINDEX = new LString("__newindex");
        public static readonly LString TM_METATABLE = new LString("__metatable");
		public static readonly LString TM_MODE = new LString("__mode");
		#endregion

		#region Constructor
		protected LValue()
		{
		}
		#endregion

		#region Public instance methods
		/// <summary>
		/// Index into LString.LTYPENAMES, which luaGetTypeName uses for error messages.
		/// </summary>
		public abstract int luaGetType();

		#region Value type operatoins

		/// <summary>
		/// Type tests default to false; each subclass overrides the test for its own type.
		/// </summary>
		public virtual bool Integer
		{
			get { return false; }
		}

		public virtual bool Nil
		{
			get { return false; }
		}

		public virtual bool String
		{
			get { return false; }
		}

		public virtual bool Table
		{
			get { return false; }
		}


		public virtual bool Function
		{
			get { return false; }
		}

		public virtual bool UserData
		{
			get { return false; }
		}


		public virtual bool Number
		{
			get { return false; }
		}

        public virtual bool Closure
        {
            get { return false; }
        }

		/// <summary>
		/// Throws on every call; this is the base default for conversions the type does not
		/// support.
		/// </summary>
		protected internal virtual void conversionError(String target)
		{
			throw new LuaErrorException("bad conversion: " + luaGetTypeName() + " to " + target);
		}
		#endregion



		/// <summary>
		/// Perform arithmetic or throw error if not possible.
		/// </summary>
		/// <param name="type"> type to use in error message </param>
		/// <returns> LValue never returns. </returns>
		private static LValue arithmeticError(object type)
		{
			throw new LuaErrorException("attempt to perform arithmetic on ? (a " + type + " value)");
		}

		/// <summary>
		/// Throw an error when comparing two types
		/// </summary>
		/// <param name="typea"> </param>
		/// <param name="typeb"> </param>
		/// <returns> LValue does not actually return, method is flagged as returning value so it can be used in code that returns. </returns>
		protected internal static LValue compareError(object typea, object typeb)
		{
			throw new LuaErrorException("attempt to compare " + typea + " with " + typeb);
		}




		/// <summary>
		/// Throw an error for the inability to index this type </summary>
		/// <param name="nontable">  type to use in the error message </param>
		/// <returns> LValue never returns. </returns>
		private LValue indexError(LuaState vm, LValue nontable)
		{
			// Reports through the VM; the NIL return is reached only if vm.error returns.
			vm.error("attempt to index ? (a "+nontable.luaGetTypeName()+" value)");
			return LNil.NIL;
		}


		/// <summary>
		/// Gets the ID for the object
		/// </summary>
		public virtual string objId()
		{
			// Hexadecimal hash code; for example, 255 gives "ff".
			return Convert.ToString(this.GetHashCode(), 16);
		}

		/// <summary>
		/// Push each return values onto the stack of lua.
		/// </summary>
		public virtual bool luaStackCall(LuaState vm)
		{
			// Default for values that cannot be called; LFunction overrides it.
			vm.error("attempt to call " + this);
			return false;
		}



		#region Arithmetic, Comparison, and unary operators

		/// <summary>
		/// Arithmetic defaults: any operand type without its own override raises an arithmetic
		/// error.
		/// </summary>
		public virtual LValue luaBinOpUnknown(int opcode, LValue lhs)
		{
			return arithmeticError(luaGetTypeName());
		}

		public virtual LValue luaBinOpInteger(int opcode, long m_value)
		{
			return arithmeticError(luaGetTypeName());
		}

		public virtual LValue luaBinOpDouble(int opcode, double m_value)
		{
			return arithmeticError(luaGetTypeName());
		}



		/// <summary>
		/// Equality on unknown types is reference identity; any other comparison raises an error,
		/// so the final return is never reached.
		/// </summary>
		public virtual bool luaBinCmpUnknown(int opcode, LValue lhs)
		{
			if (opcode == Lua.OP_EQ)
			{
				return lhs == this;
			}
			// not comparable
			compareError(lhs.luaGetTypeName(), luaGetTypeName());
			return false;
		}

		/// <summary>
		/// A value of this type never equals a string, and ordering the two raises an error.
		/// </summary>
		public virtual bool luaBinCmpString(int opcode, LString rhs)
		{
			if (opcode == Lua.OP_EQ)
			{
				return false;
			}
			// not comparable
			compareError(luaGetTypeName(), "string");
			return false;
		}

		/// <summary>
		/// Same rule for numbers: never equal, and ordering raises an error.
		/// </summary>
		public virtual bool luaBinCmpInteger(int opcode, long rhs)
		{
			if (opcode == Lua.OP_EQ)
			{
				return false;
			}
			// not comparable
			compareError(luaGetTypeName(), "number");
			return false;
		}

		public virtual bool luaBinCmpDouble(int opcode, double rhs)
		{
			if (opcode == Lua.OP_EQ)
			{
				return false;
			}
			// not comparable
			compareError(this.luaGetTypeName(), "number");
			return false;
		}

		#endregion


		#region Table operations
		
		public virtual void luaSetTable(LuaState vm, LValue key, LValue val)
		{
			vm.luaV_settable(this, key, val);
		}

		public virtual LValue luaGetTable(LuaState vm, LValue key)
		{
			return vm.luaV_gettable(this, key);
		}

		#endregion


		#region Unary operations

		public virtual LString luaAsString()
		{
			return new LString(toNativeString());
		}

		/// <summary>
		/// Returns null for types that keep the base toNativeString.
		/// </summary>
		public override string ToString()
		{
			return toNativeString();
		}

		/// <summary>
		/// Return the negative or inverse of this value, or raise an error if not possible.
		/// </summary>
		/// <returns> <see cref="LValue" /> as the result of the operation. </returns>
		public virtual LValue luaUnaryMinus()
		{
			return arithmeticError(luaGetTypeName());
		}

		public virtual int luaLength()
		{
			throw new LuaErrorException("attempt to get length of ? (a " + luaGetTypeName() + " value)");
		}

		public virtual LTable luaGetMetatable()
		{
			return null;
		}

		public virtual LTable luaSetMetatable(LValue metatable)
		{
			throw new LuaErrorException("cannot set metatable for " + luaGetTypeName());
		}

		public virtual LString luaGetTypeName()
		{
			return LString.LTYPENAMES[luaGetType()];
		}
		#endregion
		#endregion

		#region Native conversion methods        

		public virtual String toNativeString()
		{
			return null;
		}

		public virtual bool toNativeBoolean()
		{
			return true; // nil and false are all that return false        
		}

		/// <summary>
		/// Numeric conversions call conversionError for non-numbers, so the returns after it are
		/// reached only if a subclass overrides conversionError to return.
		/// </summary>
		public virtual sbyte toNativeByte()
		{
			conversionError("number");
			return 0;
		}

		public virtual char toNativeChar()
		{
			conversionError("number");
			return (char) 0;
		}


		public virtual double toNativeDouble()
		{
			conversionError("number");
			return 0;
		}

		public virtual float toNativeFloat()
		{
			conversionError("number");
			return 0;
		}

		public virtual int toNativeInt()
		{
			conversionError("number");
			return 0;
		}

		public virtual long toNativeLong()
		{
			conversionError("number");
			return 0;
		}

		public virtual short toNativeShort()
		{
			conversionError("number");
			return 0;
		}

		public virtual object toNativeInstance()
		{
			conversionError("instance");
			return 0;
		}

		#endregion

		#region Environment Operations
		/// <summary>
		/// Only types with an environment accept one; false means it was not set.
		/// </summary>
		public virtual bool luaSetEnv(LTable t)
		{
			return false;
		}

		/// <summary>
		/// With no environment of its own, the value returns the given default d.
		/// </summary>
		public virtual LTable luaGetEnv(LTable d)
		{
			return d;
		}
		#endregion
		#region Auxiliary operations

		/// <summary>
		/// Nil means the value cannot be converted to a number.
		/// </summary>
		public virtual LValue luaToNumber()
		{
			return LNil.NIL;
		}
		#endregion

		/// <summary>
		/// By default the value serves as its own strong reference.
		/// </summary>
		public virtual LValue toStrongReference()
		{
			return this;
		}

		public virtual void luaConcatTo(MemoryStream baos)
		{
			throw new LuaErrorException("attempt to concatenate " + luaGetTypeName());
		}
		
		/// <summary>
		/// One shared empty array is returned; callers must not write into it.
		/// </summary>
		public virtual Object[] toNativeArray()
		{
			return EMPTY_NATIVE_ARRAY;
		}
		
		public virtual Object toNativeValue()
		{
			return null;
		}

		#region Static Methods

		/// <summary>
		/// Maps string, int, long, double and bool; anything else, including null and float,
		/// becomes nil. Example: a boxed 2.5 becomes an LDouble, but 2.5f becomes nil.
		/// </summary>
		public static LValue fromNativeValue(object obj)
		{
			if (obj is String)
			{
				return new LString((String) obj);
			}
			else if (obj is int)
			{
				return LInteger.valueOf((int) obj);
			}
			else if (obj is long)
			{
				return LInteger.valueOf((long)obj);
			}
			else if (obj is double)
			{
				return new LDouble((double) obj);
			}
			else if (obj is bool)
			{
				return LBoolean.valueOf((bool) obj);
			}
			else
			{
				return LNil.NIL;
			}
		}
		#endregion
		#region Constants
		private static Object[] EMPTY_NATIVE_ARRAY = new Object[0];
		private const int MAXTAGLOOP = 100;
		#endregion
	}
}
