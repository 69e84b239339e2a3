// Stands in for the phone's native field-test bridge: one reading of a group. Items are the same item when their
// ids are; a new reading comes as a new item, passed to the old one's ValueChanged.
using System;

namespace Nokia.FTD
{
    public sealed class FtdItem
    {
        internal FtdItem(int id, string name, string value)
        {
            Id = id;
            Name = name;
            Value = value;
        }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public string Value { get; private set; }

        public event Action<object> ValueChanged;

        internal void RaiseValueChanged(FtdItem reading)
        {
            Action<object> handler = ValueChanged;
            if (handler != null) handler(reading);
        }

        public override bool Equals(object obj)
        {
            FtdItem other = obj as FtdItem;
            return other != null && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id;
        }

        public override string ToString()
        {
            return Id + " " + Name + "=" + Value;
        }
    }
}
