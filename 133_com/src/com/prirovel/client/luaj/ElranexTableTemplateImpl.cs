/*
 * Holds a table template's column IDs and style string exactly as passed to the constructor; the
 * style is reachable only through the IElranexTableTemplate interface.
 */
using System;
using dorledex;
using org.luaj.vm;

namespace com.prirovel.client.luaj
{
    public class ElranexTableTemplateImpl : IElranexTableTemplate
    {
        private SysUINamedAttributeID[] m_columns;
        private String m_style;
        
        public ElranexTableTemplateImpl(SysUINamedAttributeID[] columns, String style)
        {
            m_columns = columns;
            m_style = style;
        }

        public SysUINamedAttributeID[] columns()
        {
            return m_columns;
        }

        String IElranexTableTemplate.style()
        {
            return m_style;
        }
    }
}
