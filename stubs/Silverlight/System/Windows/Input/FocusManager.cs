// Stands in for the phone's System.Windows.Input.FocusManager (Silverlight): which control has the focus.
namespace System.Windows.Input
{
    public static class FocusManager
    {
        private static object focused;

        public static object GetFocusedElement() { return focused; }

        internal static void SetFocused(System.Windows.Controls.Control control)
        {
            System.Windows.Controls.Control old = focused as System.Windows.Controls.Control;
            if (old == control) return;
            focused = control;
            if (old != null) old.SetFocusState(false);
            if (control != null) control.SetFocusState(true);
        }
    }
}
