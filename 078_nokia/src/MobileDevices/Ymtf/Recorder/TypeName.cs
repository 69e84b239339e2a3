/*
 * Holds a UI element with its runtime type and the string value of its public Name property,
 * looked up by reflection. The recorder uses these entries to build name paths.
 */
using System;
using System.Reflection;
using System.Windows;
using nokia.test.applicationtestlib;

namespace Nokia.MobileDevices.Ymtf.Recorder
{
    public class TypeName
    {
        /// <summary>
        /// Looks up the Name property itself. ElementName stays null when the type has no such
        /// property or its value is not a string.
        /// </summary>
        public TypeName(UIElement element)
        {
            ElementType = element.GetType();
            PropertyInfo prop = element.GetType().GetProperty("Name");
            if (prop != null)
            {
                ElementName = prop.GetValue(element) as string;
            }
            ElementObject = element;
        }

        /// <summary>
        /// Takes a Name property the caller has already resolved, which avoids a second reflection
        /// lookup. A null property leaves ElementName null.
        /// </summary>
        public TypeName(UIElement element, PropertyInfo nameProperty)
        {
            ElementType = element.GetType();
            if (nameProperty != null)
            {
                ElementName = nameProperty.GetValue(element) as string;
            }
            ElementObject = element;
        }

        private Type elementType;
        public Type ElementType
        {
            get { return elementType; }
            set { elementType = value; }
        }

        /// <summary>
        /// The short type name without its namespace. It throws if ElementType has been set to
        /// null.
        /// </summary>
        public string ElementTypeAsText
        {
            get { return ElementType.Name; }
        }

        private string elementName;
        public string ElementName
        {
            get { return elementName; }
            set { elementName = value; }
        }


        private UIElement elementObject;

        public UIElement ElementObject
        {
            get { return elementObject; }
            set { elementObject = value; }
        }
    }
}
