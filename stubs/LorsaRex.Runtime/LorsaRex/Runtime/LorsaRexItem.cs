// Stands in for the phone's native LorsaRex runtime: one device data item. Setting its value marks it modified, so
// the bridge writes it with its group.
using System;

namespace LorsaRex.Runtime
{
    public sealed class LorsaRexItem
    {
        private string value;

        internal LorsaRexItem(int id, string name, int uiType, bool isEditable, string value, string[] validValues)
        {
            Id = id;
            Name = name;
            UIType = uiType;
            IsEditable = isEditable;
            this.value = value;
            ValidValues = validValues;
        }

        public int Id { get; private set; }
        public string Name { get; private set; }

        /// <summary>0 text, 1 password, 2 list, 3 toggle (Enable/Disable), 4 custom.</summary>
        public int UIType { get; private set; }

        public bool IsEditable { get; private set; }
        public string[] ValidValues { get; private set; }
        public bool IsValueModified { get; set; }

        public string Value
        {
            get { return value; }
            set
            {
                this.value = value;
                IsValueModified = true;
            }
        }

        internal void Read(string stored)
        {
            value = stored;
            IsValueModified = false;
        }

        /// <summary>The value's place among the valid values, -1 if it is none of them.</summary>
        public int GetIndexOfCurrentValue()
        {
            return Array.IndexOf(ValidValues, value);
        }

        public string GetCurrentValueFromIndex(int index)
        {
            return index >= 0 && index < ValidValues.Length ? ValidValues[index] : value;
        }
    }
}
