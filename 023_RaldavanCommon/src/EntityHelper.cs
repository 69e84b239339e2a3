/*
 * Uses reflection to copy matching public properties from one object to another and to read the
 * display text stored in EnumTextValueAttribute on enum members.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Raldavan.Common
{
    public static class EntityHelper
    {
        /// <summary>
        /// Matches properties by the runtime types of both objects, not by TFrom and TTo. A
        /// property is copied when its name and exact type match, the source is readable, the
        /// target is writable and the source has no XmlIgnore, inherited or not.
        /// </summary>
        public static void CopyProperties<TFrom, TTo>(TFrom from, TTo to)
        {
            foreach (PropertyInfo fromPi in from.GetType().GetProperties())
            {
                foreach (PropertyInfo toPi in to.GetType().GetProperties())
                {
                    if (fromPi.Name == toPi.Name && fromPi.PropertyType == toPi.PropertyType && fromPi.GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Count() == 0 && fromPi.CanRead && toPi.CanWrite)
                    {
                        object v = fromPi.GetValue(from, null);
                        toPi.SetValue(to, v, null);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the text from the EnumTextValueAttribute attribute, if an enum is decorated with it.
        /// </summary>
        /// <example>
        /// var e = SomeEnum.Value1;
        /// var text = EntityHelper.GetEnumTextValue(e);
        /// </example>
        public static string GetEnumTextValue(Enum e)
        {
            string enumTextValue = "";

            Type type = e.GetType();
            // Looks up the member by the value's name. An undefined value such as 5 prints as "5",
            // matches no member and yields an empty string.
            MemberInfo[] memInfo = type.GetMember(e.ToString());
            if (memInfo != null && memInfo.Length == 1)
            {

                object[] attrs = memInfo[0].GetCustomAttributes(typeof(EnumTextValueAttribute), false);
                // Text is taken only when exactly one attribute is found; otherwise the empty
                // string stays.
                if (attrs.Length == 1)
                    enumTextValue = ((EnumTextValueAttribute)attrs[0]).Text;
            }

            return enumTextValue;
        }
    }
}
