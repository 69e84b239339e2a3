/*
 * Converts enums to and from JSON strings by handing the work to an inner StringEnumConverter.
 * When reading fails, it returns the enum member marked with DefaultEnumValueAttribute. If no
 * member is marked, the original error is rethrown.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Linq;
using System;

namespace DraneNo.WindowsPhone8.Model.REST
{
    public class FailSafeEnumConverter : StringEnumConverter
    {
        /// <summary>
        /// A separate default-configured instance does all the conversion, so settings applied to
        /// this converter's inherited members do not affect it.
        /// </summary>
        private StringEnumConverter internalConverter = new StringEnumConverter();

        public override bool CanConvert(Type objectType)
        {
            return this.internalConverter.CanConvert(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                var result = this.internalConverter.ReadJson(reader, objectType, existingValue, serializer);
                return result;
            }
            catch (Exception)
            {
                // Any read failure lands here, for example an unknown name sent by the server. The
                // first field carrying the marker is chosen.
                var failSafeField = objectType.GetFields()
                    .Where(f => f.HasAttribute<DefaultEnumValueAttribute>())
                    .FirstOrDefault();

                if (failSafeField != null)
                    return failSafeField.GetValue(objectType);
                else
                    throw;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            this.internalConverter.WriteJson(writer, value, serializer);
        }
    }

    /// <summary>
    /// Put on one enum member to make it the value used when a JSON string cannot be read.
    /// </summary>
    public class DefaultEnumValueAttribute : Attribute
    { }
}
