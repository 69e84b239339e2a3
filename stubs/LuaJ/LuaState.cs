// Stands in for LuaJ's org.luaj.vm.LuaState (the LuaJ VM is outside code): the stack API that the runtime's
// bindings use, over the MoonSharp interpreter, which parses and runs the scripts. C# functions (LFunction) run
// in a call frame of this stack; the script's functions, tables and userdata are the same objects on both sides.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Loaders;

namespace org.luaj.vm
{
    public class LuaState
    {
        private static readonly object sync = new object();
        private static Script script;
        private static LuaState current;
        private static readonly ConditionalWeakTable<Table, LTable> tables = new ConditionalWeakTable<Table, LTable>();
        private static readonly ConditionalWeakTable<LFunction, DynValue> callbacks = new ConditionalWeakTable<LFunction, DynValue>();
        private static readonly ConditionalWeakTable<Closure, LClosure> closures = new ConditionalWeakTable<Closure, LClosure>();
        private static readonly ConditionalWeakTable<LUserData, DynValue> userdatas = new ConditionalWeakTable<LUserData, DynValue>();

        public readonly LTable _G;
        private readonly List<LValue> stack = new List<LValue>();
        private int @base;

        /// <summary>The one interpreter of the process; every table belongs to it.</summary>
        internal static Script Script
        {
            get
            {
                lock (sync)
                {
                    if (script == null)
                    {
                        script = new Script(CoreModules.Preset_Complete);
                        script.Options.ScriptLoader = new PlatformScriptLoader();
                        script.Options.DebugPrint = s => System.Diagnostics.Debug.WriteLine(s);
                    }
                    return script;
                }
            }
        }

        public LuaState()
        {
            _G = (LTable)FromDyn(DynValue.NewTable(Script.Globals));
            current = this;
        }

        internal static void Register(Table table, LTable wrapper)
        {
            tables.AddOrUpdate(table, wrapper);
        }

        #region Values across the two sides
        internal static DynValue ToDyn(LValue v)
        {
            if (v == null || v.Nil) return DynValue.Nil;
            if (v is LBoolean) return DynValue.NewBoolean(v.toNativeBoolean());
            if (v is LNumber) return DynValue.NewNumber(v.toNativeDouble());
            if (v is LString) return DynValue.NewString(((LString)v).ToScriptString());
            if (v is LTable) return DynValue.NewTable(((LTable)v).m_table);
            if (v is LClosure) return ((LClosure)v).m_function;
            if (v is LFunction)
            {
                LFunction f = (LFunction)v;
                return callbacks.GetValue(f, fn =>
                {
                    CallbackFunction cb = new CallbackFunction((ctx, args) => CallFromScript(fn, args), fn.GetType().Name);
                    cb.AdditionalData = fn;
                    return DynValue.NewCallback(cb);
                });
            }
            if (v is LUserData) return userdatas.GetValue((LUserData)v, u => UserData.Create(u, UserDataDescriptor.Instance));
            throw new LuaErrorException("value cannot be passed to the script: " + v.GetType().Name);
        }

        internal static LValue FromDyn(DynValue d)
        {
            if (d == null) return LNil.NIL;
            switch (d.Type)
            {
                case DataType.Boolean: return LBoolean.valueOf(d.Boolean);
                case DataType.Number: return LDouble.numberOf(d.Number);
                case DataType.String: return LString.FromScriptString(d.String);
                case DataType.Table:
                    LTable t;
                    return tables.TryGetValue(d.Table, out t) ? t : new LTable(d.Table);
                case DataType.Function: return closures.GetValue(d.Function, c => new LClosure(d));
                case DataType.ClrFunction: return d.Callback.AdditionalData as LFunction ?? new LClosure(d);
                case DataType.UserData:
                    object o = d.UserData.Object;
                    return o as LUserData ?? new LUserData(o);
                case DataType.Tuple: return d.Tuple.Length == 0 ? LNil.NIL : FromDyn(d.Tuple[0]);
                default: return LNil.NIL;
            }
        }

        private static DynValue CallFromScript(LFunction f, CallbackArguments args)
        {
            IList<DynValue> a = args.GetArray();
            LValue[] argv = new LValue[a.Count];
            for (int i = 0; i < argv.Length; i++) argv[i] = FromDyn(a[i]);
            LValue[] results;
            try
            {
                results = (current ?? new LuaState()).invoke(f, argv);
            }
            catch (LuaErrorException e)
            {
                throw new ScriptRuntimeException(e.Message);
            }
            if (results.Length == 0) return DynValue.Void;
            if (results.Length == 1) return ToDyn(results[0]);
            DynValue[] r = new DynValue[results.Length];
            for (int i = 0; i < r.Length; i++) r[i] = ToDyn(results[i]);
            return DynValue.NewTuple(r);
        }
        #endregion

        #region Calls
        /// <summary>Calls f with the arguments in a new frame and answers its results.</summary>
        internal LValue[] invoke(LValue f, LValue[] args)
        {
            LFunction fn = f as LFunction;
            if (fn == null)
            {
                LTable mt = f.luaGetMetatable();
                LValue call = mt == null ? LNil.NIL : mt.getValu(LString.valueOf("__call"));
                if (!(call is LFunction)) throw new LuaErrorException("attempt to call a " + f.luaGetTypeName().toNativeString() + " value");
                LValue[] withSelf = new LValue[args.Length + 1];
                withSelf[0] = f;
                Array.Copy(args, 0, withSelf, 1, args.Length);
                return invoke(call, withSelf);
            }
            int saveBase = @base;
            int saveTop = stack.Count;
            @base = saveTop;
            stack.AddRange(args);
            try
            {
                int n = Math.Max(0, Math.Min(fn.invoke(this), stack.Count - @base));
                return stack.GetRange(stack.Count - n, n).ToArray();
            }
            finally
            {
                if (stack.Count > saveTop) stack.RemoveRange(saveTop, stack.Count - saveTop);
                @base = saveBase;
            }
        }

        /// <summary>Runs a script function with the arguments of the current frame; pushes its results.</summary>
        internal int invokeClosure(LClosure c)
        {
            DynValue[] args = new DynValue[gettop()];
            for (int i = 0; i < args.Length; i++) args[i] = ToDyn(stack[@base + i]);
            DynValue r;
            try
            {
                r = Script.Call(c.m_function, args);
            }
            catch (InterpreterException e)
            {
                throw new LuaErrorException(e.DecoratedMessage ?? e.Message);
            }
            if (r.Type == DataType.Tuple)
            {
                foreach (DynValue v in r.Tuple) pushlvalue(FromDyn(v));
                return r.Tuple.Length;
            }
            if (r.Type == DataType.Void) return 0;
            pushlvalue(FromDyn(r));
            return 1;
        }

        /// <summary>Runs f in the current frame (its arguments are the frame's values).</summary>
        public void invokeJavaFunction(LFunction f)
        {
            LValue[] args = stack.GetRange(@base, gettop()).ToArray();
            LValue[] res = invoke(f, args);
            settop(0);
            foreach (LValue v in res) pushlvalue(v);
        }

        /// <summary>
        /// Calls the function below the nargs arguments on top of the stack; its results replace
        /// them, as many as nresults asks (all when negative).
        /// </summary>
        public void call(int nargs, int nresults)
        {
            int fpos = stack.Count - nargs - 1;
            if (fpos < @base) throw new LuaErrorException("call: not enough values on the stack");
            LValue f = stack[fpos];
            LValue[] args = stack.GetRange(fpos + 1, nargs).ToArray();
            stack.RemoveRange(fpos, nargs + 1);
            LValue[] res = invoke(f, args);
            int n = nresults < 0 ? res.Length : nresults;
            for (int i = 0; i < n; i++) pushlvalue(i < res.Length ? res[i] : LNil.NIL);
        }

        /// <summary>As call, but an error leaves its message on the stack and answers non-zero.</summary>
        public int pcall(int nargs, int nresults)
        {
            int fpos = stack.Count - nargs - 1;
            try
            {
                call(nargs, nresults);
                return 0;
            }
            catch (Exception e) when (e is LuaErrorException || e is InterpreterException)
            {
                if (stack.Count > fpos) stack.RemoveRange(fpos, stack.Count - fpos);
                pushstring(e.Message);
                return 1;
            }
        }

        public int pcall(int nargs, int nresults, int errfunc) { return pcall(nargs, nresults); }

        /// <summary>Calls f with no arguments, dropping its results.</summary>
        public void call(LFunction f)
        {
            pushlvalue(f);
            call(0, 0);
        }

        public void shutdown() { settop(0); }

        /// <summary>
        /// The frame at the given level. Script frames are MoonSharp's own, so every level answers
        /// a closure whose environment is the globals.
        /// </summary>
        public CallInfo getStackFrame(int level)
        {
            return new CallInfo(new LClosure(DynValue.NewTable(Script.Globals)));
        }
        #endregion

        #region Tables with metamethods
        public LValue luaV_gettable(LValue t, LValue key)
        {
            for (int loop = 0; loop < 100; loop++)
            {
                LTable mt;
                LTable table = t as LTable;
                if (table != null)
                {
                    LValue v = table.getValu(key);
                    if (!v.Nil || (mt = table.luaGetMetatable()) == null) return v;
                }
                else if ((mt = t.luaGetMetatable()) == null)
                {
                    throw new LuaErrorException("attempt to index ? (a " + t.luaGetTypeName().toNativeString() + " value)");
                }
                LValue h = mt.getValu(LValue.TM_INDEX);
                if (h.Nil) return LNil.NIL;
                if (h is LFunction) return luaV_call_index((LFunction)h, t, key);
                t = h;
            }
            throw new LuaErrorException("loop in gettable");
        }

        public void luaV_settable(LValue t, LValue key, LValue val)
        {
            for (int loop = 0; loop < 100; loop++)
            {
                LTable mt;
                LTable table = t as LTable;
                if (table != null)
                {
                    if (!table.getValu(key).Nil || (mt = table.luaGetMetatable()) == null || mt.getValu(LValue.TM_NEWINDEX).Nil)
                    {
                        table.put(key, val);
                        return;
                    }
                }
                else if ((mt = t.luaGetMetatable()) == null)
                {
                    throw new LuaErrorException("attempt to index ? (a " + t.luaGetTypeName().toNativeString() + " value)");
                }
                LValue h = mt.getValu(LValue.TM_NEWINDEX);
                if (h.Nil) throw new LuaErrorException("attempt to index ? (a " + t.luaGetTypeName().toNativeString() + " value)");
                if (h is LFunction)
                {
                    luaV_call_newindex((LFunction)h, t, key, val);
                    return;
                }
                t = h;
            }
            throw new LuaErrorException("loop in settable");
        }

        public LValue luaV_call_index(LFunction f, LValue table, LValue key)
        {
            LValue[] r = invoke(f, new LValue[] { table, key });
            return r.Length > 0 ? r[0] : LNil.NIL;
        }

        public void luaV_call_newindex(LFunction f, LValue table, LValue key, LValue val)
        {
            invoke(f, new LValue[] { table, key, val });
        }
        #endregion

        #region Stack
        private int index2pos(int i) { return i > 0 ? @base + i - 1 : stack.Count + i; }

        public int gettop() { return stack.Count - @base; }

        public void settop(int n)
        {
            int top = n >= 0 ? @base + n : stack.Count + n + 1;
            while (stack.Count < top) stack.Add(LNil.NIL);
            if (stack.Count > top) stack.RemoveRange(top, stack.Count - top);
        }

        public void resettop() { settop(0); }

        public LValue topointer(int i)
        {
            int p = index2pos(i);
            return p >= @base && p < stack.Count ? stack[p] : LNil.NIL;
        }

        public void pushlvalue(LValue v) { stack.Add(v ?? LNil.NIL); }
        public void pushnil() { pushlvalue(LNil.NIL); }
        public void pushboolean(bool b) { pushlvalue(LBoolean.valueOf(b)); }
        public void pushinteger(int n) { pushlvalue(LInteger.valueOf(n)); }
        public void pushinteger(long n) { pushlvalue(LInteger.valueOf(n)); }
        public void pushnumber(double d) { pushlvalue(LDouble.numberOf(d)); }
        public void pushstring(string s) { pushlvalue(s == null ? (LValue)LNil.NIL : LString.valueOf(s)); }
        public void pushlstring(LString s) { pushlvalue(s); }
        public void pushlstring(byte[] bytes) { pushlvalue(new LString(bytes)); }
        public void pushlstring(byte[] bytes, int offset, int length) { pushlvalue(new LString(bytes, offset, length)); }
        public void pushfunction(LFunction f) { pushlvalue(f); }
        public void pushvalue(int i) { pushlvalue(topointer(i)); }
        public void pushuserdata(object o) { pushlvalue(o as LValue ?? new LUserData(o)); }
        public void pushuserdata(object o, LTable mt) { pushlvalue(new LUserData(o, mt)); }
        public void pushNativeValue(object o) { pushlvalue(o as LValue ?? LValue.fromNativeValue(o)); }

        public LValue poplvalue()
        {
            LValue v = topointer(-1);
            pop(1);
            return v;
        }

        public void pop(int n) { settop(-n - 1); }

        /// <summary>Moves the top value to index i, shifting the values above it up.</summary>
        public void insert(int i)
        {
            LValue v = poplvalue();
            stack.Insert(index2pos(i), v);
        }

        public void getglobal(string name) { pushlvalue(luaV_gettable(_G, LString.valueOf(name))); }
        public void getfield(int i, string name) { getfield(i, LString.valueOf(name)); }
        public void getfield(int i, LString name) { pushlvalue(luaV_gettable(topointer(i), name)); }
        #endregion

        #region Type tests and conversions
        public int type(int i)
        {
            int p = index2pos(i);
            return p >= @base && p < stack.Count ? stack[p].luaGetType() : Lua.LUA_TNONE;
        }

        public string typename(int i)
        {
            int t = type(i);
            return t == Lua.LUA_TNONE ? "no value" : LString.LTYPENAMES[t].toNativeString();
        }

        public bool isnil(int i) { return topointer(i).Nil; }
        public bool isnoneornil(int i) { return type(i) <= Lua.LUA_TNIL; }
        public bool isboolean(int i) { return type(i) == Lua.LUA_TBOOLEAN; }
        public bool isnumber(int i) { return !topointer(i).luaToNumber().Nil; }
        public bool isstring(int i) { int t = type(i); return t == Lua.LUA_TSTRING || t == Lua.LUA_TNUMBER; }
        public bool istable(int i) { return type(i) == Lua.LUA_TTABLE; }
        public bool isfunction(int i) { return type(i) == Lua.LUA_TFUNCTION; }
        public bool isuserdata(int i) { return type(i) == Lua.LUA_TUSERDATA; }

        public bool toboolean(int i) { return topointer(i).toNativeBoolean(); }
        public int tointeger(int i) { LValue n = topointer(i).luaToNumber(); return n.Nil ? 0 : n.toNativeInt(); }
        public LValue tolnumber(int i) { return topointer(i).luaToNumber(); }
        public string tostring(int i) { LString s = tolstring(i); return s == null ? null : s.toNativeString(); }

        public LString tolstring(int i)
        {
            LValue v = topointer(i);
            return v is LString || v is LNumber ? v.luaAsString() : null;
        }

        public LTable totable(int i) { return topointer(i) as LTable; }

        public object touserdata(int i)
        {
            LUserData u = topointer(i) as LUserData;
            return u == null ? null : u.m_instance;
        }
        #endregion

        #region Argument checks
        public void error(string message) { throw new LuaErrorException(message); }

        public void argerror(int narg, string extramsg)
        {
            error("bad argument #" + narg + " (" + extramsg + ")");
        }

        public void argcheck(bool cond, int narg, string extramsg)
        {
            if (!cond) argerror(narg, extramsg);
        }

        public void typerror(int narg, string tname)
        {
            argerror(narg, tname + " expected, got " + typename(narg));
        }

        public void typerror(int narg, int t)
        {
            typerror(narg, LString.LTYPENAMES[t].toNativeString());
        }

        public LValue checktype(int narg, int t)
        {
            if (type(narg) != t) typerror(narg, LString.LTYPENAMES[t].toNativeString());
            return topointer(narg);
        }

        public LValue checkany(int narg)
        {
            if (type(narg) == Lua.LUA_TNONE) argerror(narg, "value expected");
            return topointer(narg);
        }

        public LNumber checknumber(int narg)
        {
            LNumber n = topointer(narg).luaToNumber() as LNumber;
            if (n == null) typerror(narg, "number");
            return n;
        }

        public int checkint(int narg) { return checknumber(narg).toNativeInt(); }
        public LInteger checkinteger(int narg) { return LInteger.valueOf(checknumber(narg).toNativeLong()); }
        public long checklong(int narg) { return checknumber(narg).toNativeLong(); }

        public LString checklstring(int narg)
        {
            LString s = tolstring(narg);
            if (s == null) typerror(narg, "string");
            return s;
        }

        public string checkstring(int narg) { return checklstring(narg).toNativeString(); }

        public LTable checktable(int narg)
        {
            LTable t = totable(narg);
            if (t == null) typerror(narg, "table");
            return t;
        }

        public LFunction checkfunction(int narg)
        {
            LFunction f = topointer(narg) as LFunction;
            if (f == null) typerror(narg, "function");
            return f;
        }

        public object checkudata(int narg, Type t)
        {
            object o = touserdata(narg);
            if (o == null || !t.IsInstanceOfType(o)) typerror(narg, t.Name);
            return o;
        }

        public int optint(int narg, int d) { return isnoneornil(narg) ? d : checkint(narg); }
        public long optlong(int narg, long d) { return isnoneornil(narg) ? d : checklong(narg); }
        public LNumber optnumber(int narg, LNumber d) { return isnoneornil(narg) ? d : checknumber(narg); }
        public string optstring(int narg, string d) { return isnoneornil(narg) ? d : checkstring(narg); }
        public LFunction optfunction(int narg) { return optfunction(narg, null); }
        public LFunction optfunction(int narg, LFunction d) { return isnoneornil(narg) ? d : checkfunction(narg); }
        #endregion

        /// <summary>The process's state, made on first use.</summary>
        internal static LuaState Default
        {
            get
            {
                lock (sync)
                {
                    return current ?? new LuaState();
                }
            }
        }

        /// <summary>loadfile and require read the scripts through the platform (the app's files).</summary>
        private sealed class PlatformScriptLoader : ScriptLoaderBase
        {
            public override object LoadFile(string file, Table globalContext)
            {
                System.IO.Stream s = Platform.Instance == null ? null : Platform.Instance.openFile(file);
                if (s == null) throw new ScriptRuntimeException("cannot open " + file);
                using (System.IO.MemoryStream m = new System.IO.MemoryStream())
                {
                    s.CopyTo(m);
                    s.Dispose();
                    return System.Text.Encoding.Latin1.GetString(m.ToArray());
                }
            }

            public override bool ScriptFileExists(string name)
            {
                System.IO.Stream s = Platform.Instance == null ? null : Platform.Instance.openFile(name);
                if (s == null) return false;
                s.Dispose();
                return true;
            }
        }

        /// <summary>Userdata in the script: indexing and the other metamethods go through its metatable.</summary>
        private sealed class UserDataDescriptor : IUserDataDescriptor
        {
            internal static readonly UserDataDescriptor Instance = new UserDataDescriptor();

            public string Name { get { return "LUserData"; } }
            public Type Type { get { return typeof(LUserData); } }

            public DynValue Index(Script s, object obj, DynValue index, bool isDirectIndexing)
            {
                LuaState vm = Default;
                try
                {
                    return ToDyn(vm.luaV_gettable((LUserData)obj, FromDyn(index)));
                }
                catch (LuaErrorException e)
                {
                    throw new ScriptRuntimeException(e.Message);
                }
            }

            public bool SetIndex(Script s, object obj, DynValue index, DynValue value, bool isDirectIndexing)
            {
                LuaState vm = Default;
                try
                {
                    vm.luaV_settable((LUserData)obj, FromDyn(index), FromDyn(value));
                    return true;
                }
                catch (LuaErrorException e)
                {
                    throw new ScriptRuntimeException(e.Message);
                }
            }

            public string AsString(object obj) { return ((LUserData)obj).toNativeString(); }

            public DynValue MetaIndex(Script s, object obj, string metaname)
            {
                LTable mt = ((LUserData)obj).m_metatable;
                if (mt == null) return null;
                LValue h = mt.getValu(LString.valueOf(metaname));
                return h.Nil ? null : ToDyn(h);
            }

            public bool IsTypeCompatible(Type type, object obj) { return type.IsInstanceOfType(obj); }
        }
    }
}
