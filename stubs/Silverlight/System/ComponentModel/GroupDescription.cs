// Stands in for the phone's System.ComponentModel.GroupDescription (Silverlight's System.Windows.dll).
using System.Globalization;

namespace System.ComponentModel
{
    public abstract class GroupDescription
    {
        protected GroupDescription() { }

        public abstract object GroupNameFromItem(object item, int level, CultureInfo culture);
    }
}
