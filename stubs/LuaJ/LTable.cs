// Stands in for LuaJ's org.luaj.vm.LTable: a Lua table, kept as a MoonSharp table of the one script so the script
// and the C# side see the same table. Reads and writes here are raw (no metamethods).
using System.Collections;
using System.Collections.Generic;
using MoonSharp.Interpreter;

namespace org.luaj.vm
{
    public class LTable : LValue, IEnumerable<KeyValuePair<LValue, LValue>>
    {
        internal readonly Table m_table;

        /// <summary>The array part, 0-based, as LuaJ exposes it: element i is t[i + 1].</summary>
        public readonly ArrayPart array;

        public LTable() : this(new Table(LuaState.Script)) { }
        public LTable(int narray, int nhash) : this() { }

        internal LTable(Table table)
        {
            m_table = table;
            array = new ArrayPart(this);
            LuaState.Register(table, this);
        }

        public sealed class ArrayPart : IEnumerable<LValue>
        {
            private readonly LTable owner;
            internal ArrayPart(LTable owner) { this.owner = owner; }
            public LValue this[int i]
            {
                get { return owner.getValu(i + 1); }
                set { owner.put(i + 1, value); }
            }
            public int Length { get { return owner.m_table.Length; } }

            public IEnumerator<LValue> GetEnumerator()
            {
                for (int i = 1, n = owner.m_table.Length; i <= n; i++) yield return owner.getValu(i);
            }

            IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        }

        /// <summary>
        /// The keys of the hash part (all but 1..#t), in a fixed order while no key is added.
        /// </summary>
        public LValue[] hashKeys
        {
            get
            {
                List<LValue> keys = new List<LValue>();
                int n = m_table.Length;
                foreach (DynValue k in m_table.Keys)
                {
                    if (k.Type == DataType.Number && k.Number >= 1 && k.Number <= n && k.Number == System.Math.Floor(k.Number)) continue;
                    keys.Add(LuaState.FromDyn(k));
                }
                return keys.ToArray();
            }
        }

        /// <summary>The values of hashKeys, in the same order, as native objects; writes go to the table.</summary>
        public HashValues hashValues { get { return new HashValues(this, hashKeys); } }

        public sealed class HashValues
        {
            private readonly LTable owner;
            private readonly LValue[] keys;
            internal HashValues(LTable owner, LValue[] keys) { this.owner = owner; this.keys = keys; }
            public int Length { get { return keys.Length; } }
            public object this[int i]
            {
                get { return ToNative(owner.getValu(keys[i])); }
                set { owner.hashSet(keys[i], value); }
            }
        }

        /// <summary>Userdata give their object, tables and functions themselves, nil null, others their C# value.</summary>
        internal static object ToNative(LValue v)
        {
            if (v == null || v.Nil) return null;
            if (v is LUserData) return ((LUserData)v).m_instance;
            if (v is LTable || v is LFunction) return v;
            return v.toNativeValue();
        }

        /// <summary>A C# value as a Lua value: Lua values stay, other objects become userdata.</summary>
        internal static LValue FromNative(object o)
        {
            if (o == null) return LNil.NIL;
            if (o is LValue) return (LValue)o;
            if (o is string || o is int || o is long || o is double || o is bool) return LValue.fromNativeValue(o);
            return new LUserData(o);
        }

        public object hashGet(LValue key) { return ToNative(getValu(key)); }
        public void hashSet(LValue key, object val) { put(key, FromNative(val)); }

        /// <summary>
        /// The array part (1..#t) then the hash part as key, value pairs, all as native objects.
        /// </summary>
        public void toNativePackedArray(out int nintkeys, out object[] values)
        {
            nintkeys = m_table.Length;
            LValue[] keys = hashKeys;
            values = new object[nintkeys + 2 * keys.Length];
            for (int i = 0; i < nintkeys; i++) values[i] = ToNative(getValu(i + 1));
            for (int i = 0; i < keys.Length; i++)
            {
                values[nintkeys + 2 * i] = ToNative(keys[i]);
                values[nintkeys + 2 * i + 1] = ToNative(getValu(keys[i]));
            }
        }

        /// <summary>HTTP headers: name = value entries, or a list of {name, value} pairs.</summary>
        public string[][] toHeaders()
        {
            List<string[]> headers = new List<string[]>();
            foreach (KeyValuePair<LValue, LValue> kv in this)
            {
                LTable pair = kv.Value as LTable;
                if (kv.Key is LNumber && pair != null) headers.Add(new[] { pair.getValu(1).toNativeString(), pair.getValu(2).toNativeString() });
                else headers.Add(new[] { kv.Key.toNativeString(), kv.Value.toNativeString() });
            }
            return headers.ToArray();
        }

        /// <summary>True when every key is in 1..#t.</summary>
        public bool isArray() { return hashKeys.Length == 0; }

        public IEnumerator<KeyValuePair<LValue, LValue>> GetEnumerator()
        {
            foreach (TablePair p in m_table.Pairs) yield return new KeyValuePair<LValue, LValue>(LuaState.FromDyn(p.Key), LuaState.FromDyn(p.Value));
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        /// <summary>
        /// The first nintkeys values fill the array part from index 1; the rest are key, value pairs.
        /// </summary>
        public static LTable fromNativePackedArray(int nintkeys, params object[] values)
        {
            LTable t = new LTable();
            for (int i = 0; i < nintkeys; i++) t.put(i + 1, LValue.fromNativeValue(values[i]));
            for (int i = nintkeys; i + 1 < values.Length; i += 2) t.put(LValue.fromNativeValue(values[i]), LValue.fromNativeValue(values[i + 1]));
            return t;
        }

        public override int luaGetType() { return Lua.LUA_TTABLE; }
        public override bool Table { get { return true; } }
        public override string toNativeString() { return "table: " + objId(); }
        public override int luaLength() { return m_table.Length; }

        public void put(LValue key, LValue val) { m_table.Set(LuaState.ToDyn(key), LuaState.ToDyn(val)); }
        public void put(int key, LValue val) { m_table.Set(key, LuaState.ToDyn(val)); }
        public void put(string key, LValue val) { put(LString.valueOf(key), val); }
        public void put(LValue key, string val) { put(key, val == null ? (LValue)LNil.NIL : LString.valueOf(val)); }
        public void put(int key, string val) { put(key, val == null ? (LValue)LNil.NIL : LString.valueOf(val)); }
        public void put(string key, string val) { put(LString.valueOf(key), val == null ? (LValue)LNil.NIL : LString.valueOf(val)); }
        public void put(string key, int val) { put(LString.valueOf(key), LInteger.valueOf(val)); }
        public void put(string key, bool val) { put(LString.valueOf(key), LBoolean.valueOf(val)); }
        public void put(string key, double val) { put(LString.valueOf(key), LDouble.numberOf(val)); }
        public void hashSet(LValue key, LValue val) { put(key, val); }

        public LValue getValu(LValue key) { return LuaState.FromDyn(m_table.RawGet(LuaState.ToDyn(key))); }
        public LValue getValu(int key) { return LuaState.FromDyn(m_table.RawGet(key)); }
        public LValue getValu(string key) { return getValu(LString.valueOf(key)); }

        public bool containsKey(LValue key) { return !getValu(key).Nil; }
        public bool containsKey(string key) { return containsKey(LString.valueOf(key)); }
        public void remove(LValue key) { m_table.Remove(LuaState.ToDyn(key)); }
        public void remove(string key) { remove(LString.valueOf(key)); }

        /// <summary>Number of entries, array and hash parts together.</summary>
        public int size()
        {
            int n = 0;
            foreach (TablePair p in m_table.Pairs) n++;
            return n;
        }

        public LValue[] Keys
        {
            get
            {
                List<LValue> keys = new List<LValue>();
                foreach (DynValue k in m_table.Keys) keys.Add(LuaState.FromDyn(k));
                return keys.ToArray();
            }
        }

        /// <summary>Appends val at the end of the array part when pos is 0, else inserts it at pos.</summary>
        public void insert(int pos, LValue val)
        {
            int n = m_table.Length;
            if (pos <= 0 || pos > n) { put(n + 1, val); return; }
            for (int i = n; i >= pos; i--) m_table.Set(i + 1, m_table.RawGet(i) ?? DynValue.Nil);
            put(pos, val);
        }

        /// <summary>
        /// Pushes the entry after key (the first for nil) onto the stack, key then value, and
        /// answers whether there was one.
        /// </summary>
        public bool next(LuaState vm, LValue key, bool indexedonly)
        {
            TablePair? p = m_table.NextKey(LuaState.ToDyn(key));
            if (!p.HasValue || p.Value.Key.IsNil()) return false;
            if (indexedonly && p.Value.Key.Type != DataType.Number) return false;
            vm.pushlvalue(LuaState.FromDyn(p.Value.Key));
            vm.pushlvalue(LuaState.FromDyn(p.Value.Value));
            return true;
        }

        public override LTable luaGetMetatable()
        {
            Table mt = m_table.MetaTable;
            return mt == null ? null : (LTable)LuaState.FromDyn(DynValue.NewTable(mt));
        }

        public override LTable luaSetMetatable(LValue metatable)
        {
            LTable mt = metatable as LTable;
            m_table.MetaTable = mt == null ? null : mt.m_table;
            return this;
        }

        public override bool Equals(object obj)
        {
            LTable t = obj as LTable;
            return t != null && ReferenceEquals(t.m_table, m_table);
        }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(m_table); }
    }
}
