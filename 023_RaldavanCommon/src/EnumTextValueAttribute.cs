using System;

namespace Raldavan.Common
{
    /// <summary>
    /// You can apply this attribute to an enum value so you can retrieve a more user-friendly text for the value
    /// </summary>
    /// <example>
    /// public enum EmployeeStatus 
    /// {
    ///     [EnumTextValue("Inactive")] Inactive = 0,
    ///     [EnumTextValue("Active")] Active = 1
    /// }
    /// </example>
    public class EnumTextValueAttribute : System.Attribute
    {
        /// <summary>
        /// Set once in the constructor; Text returns it unchanged, including null.
        /// </summary>
        private readonly string enumTextValue;

        /// <summary>
        /// The text of this enum item.
        /// </summary>
        public virtual string Text
        {
            get { return enumTextValue; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="text">User friendly text for the value</param>
        public EnumTextValueAttribute(string text)
        {
            enumTextValue = text;
        }
    }
}
