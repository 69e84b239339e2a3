/*
 * Holds a default value for a parameter or property in a read-only field set once by the
 * constructor.
 */
using System;

namespace DraneNo.WindowsPhone8.Model.REST
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property)]
    public class DefaultParameterValueAttribute : Attribute
    {
        public readonly object Value;

        public DefaultParameterValueAttribute(object value)
        {
            Value = value;
        }
    }
}
