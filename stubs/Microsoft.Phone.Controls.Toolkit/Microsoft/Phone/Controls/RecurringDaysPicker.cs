// Replaces the phone toolkit's Microsoft.Phone.Controls.RecurringDaysPicker: a ListPicker of the week's days, any
// number of which may be picked.
using System.Globalization;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class RecurringDaysPicker : ListPicker
    {
        public RecurringDaysPicker()
        {
            SelectionMode = SelectionMode.Multiple;
            foreach (string day in CultureInfo.CurrentCulture.DateTimeFormat.DayNames)
            {
                Items.Add(day);
            }
        }
    }
}
