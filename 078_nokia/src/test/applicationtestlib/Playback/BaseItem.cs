using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace nokia.test.applicationtestlib.Playback
{
    /// <summary>
    /// Base of everything written to a test case file. An item is written as one line: its type and the
    /// properties that GetProperties names, as a serialized dictionary (see StringUtils); a property that
    /// is null is left out, and is left at its default when the line is read back.
    /// </summary>
    [DataContract(Name = "BaseItem", Namespace = "http://www.vendor.example/UITestManager")]
    public abstract class BaseItem
    {
        private const string TYPE_KEY = "Type";

        /// <summary>
        /// Names of the properties written as text. Each subclass appends its own to the base list.
        /// </summary>
        protected virtual IList<string> GetProperties()
        {
            return new List<string>();
        }

        /// <summary>
        /// Appends the item as one line of text.
        /// </summary>
        public void WriteAsText(StringBuilder sb)
        {
            var values = new Dictionary<string, string>();
            values.Add(TYPE_KEY, GetType().FullName);
            foreach (string name in GetProperties())
            {
                values[name] = ToText(GetType().GetProperty(name).GetValue(this, null));
            }
            sb.AppendLine(StringUtils.SerializeDictionary(values));
        }

        /// <summary>
        /// Creates the item that WriteAsText wrote as the text.
        /// </summary>
        protected static BaseItem CreateInstance(string text)
        {
            Dictionary<string, string> values = StringUtils.DeserializeDictionary(text.TrimEnd('\r', '\n'));
            Type type = typeof(BaseItem).Assembly.GetType(values[TYPE_KEY], true);
            var item = (BaseItem)Activator.CreateInstance(type, true);
            foreach (var value in values.Where(v => v.Key != TYPE_KEY))
            {
                PropertyInfo property = type.GetProperty(value.Key);
                property.SetValue(item, FromText(value.Value, property.PropertyType), null);
            }
            return item;
        }

        /// <summary>
        /// Reads the items of a test case file, one a line; blank lines (between test cases) are skipped.
        /// Each item maps to the line it was read from.
        /// </summary>
        public static Dictionary<BaseItem, string> ReadAllActions(TextReader reader)
        {
            var items = new Dictionary<BaseItem, string>();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                {
                    items.Add(CreateInstance(line), line);
                }
            }
            return items;
        }

        public static List<BaseItem> GetBaseItemsFromString(string text)
        {
            return new List<BaseItem>(ReadAllActions(new StringReader(text)).Keys);
        }

        protected static List<string> SerializeList<T>(List<T> items) where T : BaseItem
        {
            return items.Select(item =>
            {
                var sb = new StringBuilder();
                item.WriteAsText(sb);
                return sb.ToString();
            }).ToList();
        }

        protected static List<T> DeserializeList<T>(List<string> texts) where T : BaseItem
        {
            return texts.Select(text => (T)CreateInstance(text)).ToList();
        }

        private static string ToText(object value)
        {
            if (value == null || value is string)
            {
                return (string)value;
            }
            if (value is IEnumerable)
            {
                // a list of strings: a dictionary of its entries by index
                int index = 0;
                return StringUtils.SerializeDictionary(((IEnumerable)value).Cast<string>().ToDictionary(s => (index++).ToString(CultureInfo.InvariantCulture)));
            }
            var formattable = value as IFormattable;
            return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }

        private static object FromText(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(List<string>))
            {
                return StringUtils.DeserializeDictionary(text).Values.ToList();
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
