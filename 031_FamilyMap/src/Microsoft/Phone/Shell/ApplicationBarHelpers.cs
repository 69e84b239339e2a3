/*
 * Extension methods that switch a phone application bar's interaction on or off as a whole. The
 * overflow menu flag and every icon button's IsEnabled are always set to the same value together.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace Microsoft.Phone.Shell
{
    public static class ApplicationBarHelpers
    {
        public static void Enable(this IApplicationBar appBar)
        {
            appBar.IsMenuEnabled = true;
            foreach (var item in appBar.Buttons)
            {
                // Buttons may hold other kinds of objects; only ApplicationBarIconButton entries
                // are changed, and the rest are skipped without throwing.
                var actualItem = item as ApplicationBarIconButton;
                if (actualItem != null)
                {
                    actualItem.IsEnabled = true;
                }
            }
        }

        public static void Disable(this IApplicationBar appBar)
        {
            appBar.IsMenuEnabled = false;
            foreach (var item in appBar.Buttons)
            {
                var actualItem = item as ApplicationBarIconButton;
                if (actualItem != null)
                {
                    actualItem.IsEnabled = false;
                }
            }
        }
    }
}
