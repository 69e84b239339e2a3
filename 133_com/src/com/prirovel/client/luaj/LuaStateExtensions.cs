/*
 * Extension methods that read system userdata from the lua stack. The opt forms return null when
 * touserdata gives null or an object of another type, while the check forms go through checkudata.
 * The varint helpers let an argument be given either as a Var, whose current value wins, or as a
 * plain integer at the stack index.
 */
using System;
using com.prirovel.client.sys;
using org.luaj.vm;

namespace com.prirovel.client.luaj
{
	/// <summary>
	/// Helpers on the lua state to read the system userdata types from the stack.
	/// </summary>
	public static class LuaStateExtensions
	{
		#region Optional type-dependent values

		/// <summary>
		/// IsInstanceOfType also accepts subclasses, so an object of a type derived from expected
		/// is returned too.
		/// </summary>
		internal static object optudata(this LuaState vm, int i, Type expected)
		{
			object o = vm.touserdata(i);
			return o != null && expected.IsInstanceOfType(o) ? o : null;
		}

		/// <summary>
		/// Get the variable at the given stack index, or null if there is none.
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		internal static Var optvar(this LuaState vm, int i)
		{
			return (Var) optudata(vm, i, typeof(Var));
		}

		/// <summary>
		/// When var is null, the integer is checked at index; otherwise index is ignored. Example:
		/// a var holding 5 returns 5 whatever sits at index.
		/// </summary>
		internal static int checkvarint(this LuaState vm, Var var, int index)
		{
			return var == null
				? vm.checkint(index)
				: var.getValue();
		}

		/// <summary>
		/// defval reaches optint only when var is null; a non-null var returns its value regardless
		/// of defval.
		/// </summary>
		internal static int optvarint(this LuaState vm, Var var, int index, int defval)
		{
			return var == null
				? vm.optint(index, defval)
				: var.getValue();
		}
		#endregion

		#region Required userdata values
		internal static PaintOp checkpaintop(this LuaState vm, int i)
		{
			return (PaintOp) vm.checkudata(i,typeof(PaintOp));
		}

		internal static PaintOp optpaintop(this LuaState vm, int i)
		{
			return (PaintOp)optudata(vm, i, typeof(PaintOp));
		}

		internal static SysFont checksysfont(this LuaState vm, int i)
		{
			return (SysFont) vm.checkudata(i, typeof(SysFont));
		}

		internal static com.prirovel.client.sys.Buffer checkpaintbuffer(this LuaState vm, int i)
		{
			return (com.prirovel.client.sys.Buffer) vm.checkudata(i, typeof(com.prirovel.client.sys.Buffer));
		}

		internal static Var checkvar(this LuaState vm, int index)
		{
			return (Var)vm.checkudata(index, typeof(Var));
		}

		internal static CSISocket checksocket(this LuaState vm, int i)
		{
			return (CSISocket) vm.checkudata(i, typeof(CSISocket));
		}

		internal static Task checktask(this LuaState vm, int i)
		{
			return (Task) vm.checkudata(i, typeof(Task));
		}

		internal static Playback checkplayback(this LuaState vm, int i)
		{
			return (Playback) vm.checkudata(i, typeof(Playback));
		}

		#endregion
	}
}
