using System.Collections.Generic;
using System.Reactive.Subjects;
using velneNex.Umbrella;
using velneNex.Umbrella.Concurrency;
using System;
using System.Reactive.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using velneNex.Umbrella.Extensions;
using System.Linq;
using velneNex.Umbrella.Utilities.Tiles;

namespace velneNex.Umbrella.Phone.Utilities.Core.Tiles.Extensions
{
    public static class ITileDefinitionExtensions
    {
        /// <summary>
        /// Finds and converts the optional tile property
        /// </summary>
        public static TProperty FindProperty<TProperty>(this ITileDefinition def, string propertyName)
        {
            // A missing property comes back as null, so a value type gives its default, or fails
            // the cast when TProperty is not nullable.
            object value = def.Properties.GetValueOrDefault(propertyName);
            // Only a value of the wrong type reaches the validation, which throws.
            if (value != null && !(value is TProperty))
            ValidateValueAndType<TProperty>(def, propertyName, value);

            return (TProperty)value;
        }

        /// <summary>
        /// Gets and converts the tile property (will throw exception if not present or bad type)
        /// </summary>
        public static TProperty GetProperty<TProperty>(this ITileDefinition def, string propertyName)
        {
            object value = null;
            if (!def.Properties.TryGetValue(propertyName, out value))
            {
                object layout;
                def.Properties.TryGetValue("Tile.Layout", out layout);
                // The error message names the template from the "Tile.Layout" property when it is
                // present.
                throw new Exception("The property {0} is required for the template [{1}]".InvariantCultureFormat(propertyName, layout != null ? (string)layout : "property Layout.Name not defined in WinRT"));
            }

            ValidateValueAndType<TProperty>(def, propertyName, value);

            return (TProperty)value;
        }

        /// <summary>
        /// Helper function in charge of type validation
        /// </summary>
        private static void ValidateValueAndType<TProperty>(ITileDefinition def, string propertyName, object value)
        {
            if (value != null && !(value is TProperty))
            {
                throw new InvalidOperationException("Property [{0}] in [{1}] is [{2}], should be [{3}]".InvariantCultureFormat(propertyName, def.Instance.TileId, value.SelectOrDefault(o => o.GetType().ToString(), "null"), typeof(TProperty)));
            }
        }

        /// <summary>
        /// Returns a filtered version of the definition's properties that only contains the properties of the specified TileNotification.
        /// </summary>
        public static IDictionary<string, object> GetNotificationProperties(this ITileDefinition def,int notificationIndex)
        {
            // Keys are matched by substring, so index 1 also matches keys for 11 or 21, such as
            // "11_TileNotification.".
            return def.Properties.Where(prop => prop.Key.Contains(notificationIndex + "_TileNotification.")).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }
    }
}
