// Stands in for the phone's native LorsaRex runtime: a group of device data items; the bridge fills its items.
using System.Collections.Generic;

namespace LorsaRex.Runtime
{
    public sealed class LorsaRexGroup
    {
        internal LorsaRexGroup(int id, string name, string flags)
        {
            Id = id;
            Name = name;
            Flags = flags;
        }

        public int Id { get; private set; }
        public string Name { get; private set; }

        /// <summary>Values that change while shown (signal, connection), which the pages poll.</summary>
        public bool IsDynamic { get { return HasFlag("dynamic"); } }

        public List<LorsaRexItem> Items { get; internal set; }

        internal string Flags { get; private set; }

        internal bool HasFlag(string flag)
        {
            return ("," + Flags + ",").Contains("," + flag + ",");
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
