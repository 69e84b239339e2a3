/*
 * Holds an attribute paired with a name, settable through either constructor or by assigning the
 * public fields.
 */
using System;

namespace com.prirovel.client.luaj
{
    public class SysUINamedAttributeID
    {
        public string Name;
        public SysUIAttribute Attribute;
        public SysUINamedAttributeID(string name, SysUIAttribute attr)
        {
            Name = name;
            Attribute = attr;
        }

        public SysUINamedAttributeID()
        {
        }
    }
}
