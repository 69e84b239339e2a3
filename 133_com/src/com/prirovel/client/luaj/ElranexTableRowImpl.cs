/*
 * Wraps one Lua table row for a native table control. The constructor copies the row's
 * integer-keyed values, its template name and its "index" entry into native fields. The control
 * then reads or overwrites values by zero-based position. toLuaTable rebuilds a Lua table from
 * those values, including any edits, when the row is passed back to Lua.
 */
using System;
using dorledex;
using org.luaj.vm;

namespace com.prirovel.client.luaj
{
    public class ElranexTableRowImpl : IElranexTableRow
    {
        private static LString INDEX = LString.valueOf("index");
        private int m_nintkeys;
        private Object[] m_values;
        private String m_template;
        public int m_index;
        private Object m_luaindex;

        public ElranexTableRowImpl(LTable row, int index)
        {
            // Fills m_nintkeys and m_values from the row's integer keys; valueAt treats only
            // positions below m_nintkeys as present.
            row.toNativePackedArray(out m_nintkeys, out m_values);

            LValue template = row.getValu(SysUi.TEMPLATE);
            // Any non-string template entry, a missing one included, falls back to "default".
            m_template = template is LString ? template.toNativeString() : "default";

            LValue luaindex = row.getValu(INDEX);
            // A nil "index" entry is kept as null, and toLuaTable writes it back through
            // LValue.fromNativeValue.
            m_luaindex = luaindex is LNil ? null : luaindex.toNativeValue();

            m_index = index;
        }

        public Object luaIndex() { return m_luaindex; }

        public String template() { return m_template; }

        public Object valueAt(int index)
        {
            // Positions outside 0 to m_nintkeys - 1 give null rather than throwing.
            if (index < 0 || index >= m_nintkeys)
                return null;
            return m_values[index];
        }

        public void setValueAt(int index, Object value)
        {
            if (index >= 0 && index < m_values.Length)
                m_values[index] = value;
        }

        internal LValue toLuaTable()
        {
            LValue luarow = LTable.fromNativePackedArray(m_nintkeys, m_values);

            // native java objects as userdata LValues, to be returned to Lua as row data, are not modifiable by Lua as tables.
            // explicitly convert null values to userdata untill this issue is addressed at the luaj level
            for (int i = 0; i < m_nintkeys; i++)
            {
                if ((luarow as LTable).array[i] is LNil && m_values[i] != null)
                    (luarow as LTable).array[i] = new LUserData(m_values[i]);
            }

            (luarow as LTable).hashSet(INDEX, LValue.fromNativeValue(m_luaindex));

            return luarow;
        }
    }
}
