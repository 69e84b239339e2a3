// Replaces the phone toolkit's Microsoft.Phone.Controls.TimePickerPage: the texts and direction that the full-screen
// time picking page shows, set by the app before a TimePicker opens it.
using System.Windows;

namespace Microsoft.Phone.Controls
{
    public class TimePickerPage
    {
        public static string PageTitle { get; set; }

        public static string DoneButtonText { get; set; }

        public static string CancelButtonText { get; set; }

        public static FlowDirection flowDirection { get; set; }
    }
}
