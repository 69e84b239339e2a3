/*
 * Limits app bar menu items to chosen pivot items. AttachTo finds the Pivot named PivotName under
 * the app bar's page and passes each SelectionChanged event, plus one initial signal, to the
 * refresh subject behind Refresh. IsVisible matches the selected item's Name against the comma
 * list in the menu item's attached ItemNames property.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using velneNex.Umbrella.Views.Extensions;

namespace velneNex.Umbrella.Views.Controls.AppBar
{
    public class PivotAppBarAdapter : FrameworkElement, IAppBarAdapter
    {
        public static readonly DependencyProperty ItemNamesProperty = DependencyPropertyFactory.RegisterAttached(() => ItemNamesProperty, string.Empty);

        public static void SetItemNames(DependencyObject obj, string value)
        {
            obj.SetValue(ItemNamesProperty, value);
        }

        public static string GetItemNames(DependencyObject obj)
        {
            return obj.GetValue(ItemNamesProperty) as string;
        }

        public string PivotName { get; set; }

        public Pivot Pivot { get; private set; }

        public void AttachTo(AppBar appBar)
        {
            // With no page the search is skipped; a Pivot that is still null makes IsVisible
            // return false for all items.
            if (appBar.Page == null)
                return;

            var unit = default(Unit);
            Pivot = appBar.Page.FindFirstChild<Pivot>(s => s.Name == PivotName);

            if (Pivot == null)
                throw new ArgumentOutOfRangeException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Cannot find selector named {0}. (Pivot must be in 10 first level under PhonePage)", PivotName));

            Observable.FromEventPattern<SelectionChangedEventHandler, SelectionChangedEventArgs>(h => new SelectionChangedEventHandler(h), h => Pivot.SelectionChanged += h, h => Pivot.SelectionChanged -= h)
                .Select(_ => unit)
                .StartWith(unit)
                .Subscribe(refresh);
        }

        public bool IsVisible(MenuItem item)
        {
            if (Pivot == null)
                return false;

            var currentPivotItem = Pivot.SelectedItem as FrameworkElement;

            // No selection, or a selected item that is not a FrameworkElement, hides every item,
            // since there is no Name to match.
            if (currentPivotItem == null)
                return false;

            var itemNames = GetItemNames(item);

            // Matching ignores case but does not trim: "Main,Details" matches a pivot item named
            // details. An empty ItemNames skips this check and shows the item on every pivot item.
            if (itemNames != string.Empty)
                return
                    itemNames.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Any(itemName => itemName.Equals(currentPivotItem.Name, StringComparison.OrdinalIgnoreCase));

            return true;
        }

        private ISubject<Unit> refresh = new Subject<Unit>();
        public IObservable<Unit> Refresh
        {
            get { return refresh; }
        }
    }
}
