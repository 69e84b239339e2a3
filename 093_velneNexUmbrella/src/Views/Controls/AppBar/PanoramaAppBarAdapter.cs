/*
 * Shows app bar menu items only on chosen panorama items. AttachTo looks up the Panorama named
 * PanoramaName under the app bar's page and forwards every SelectionChanged event into the refresh
 * subject exposed as Refresh. IsVisible then compares the selected item's Name with the
 * comma-separated names in a menu item's attached ItemNames property.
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
    public class PanoramaAppBarAdapter : FrameworkElement, IAppBarAdapter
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

        public string PanoramaName { get; set; }

        public Panorama Panorama { get; private set; }

        public void AttachTo(AppBar appBar)
        {
            // Without a page the Panorama is not looked up; if none was found before, it stays
            // null and IsVisible hides every item.
            if (appBar.Page == null)
                return;

            var unit = default(Unit);
            Panorama = appBar.Page.FindFirstChild<Panorama>(s => s.Name == PanoramaName);

            if (Panorama == null)
                throw new ArgumentOutOfRangeException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Cannot find selector named {0}. (Panorama must be in 10 first level under PhonePage)", PanoramaName));

            // StartWith emits one signal at once, so visibility is worked out for the initial
            // selection and not only after the first selection change.
            Observable.FromEventPattern<EventHandler<SelectionChangedEventArgs>, SelectionChangedEventArgs>(h => new EventHandler<SelectionChangedEventArgs>(h), h => Panorama.SelectionChanged += h, h => Panorama.SelectionChanged -= h)
                .Select(_ => unit)
                .StartWith(unit)
                .Subscribe(refresh);
        }

        public bool IsVisible(MenuItem item)
        {
            if (Panorama == null)
                return false;

            var currentPanoramaItem = Panorama.SelectedItem as FrameworkElement;

            if (currentPanoramaItem == null)
                return false;

            var itemNames = GetItemNames(item);

            // Entries are not trimmed and are compared ignoring case: "home,settings" shows the
            // item on a panorama item named Settings, while "home, settings" does not.
            if (itemNames != string.Empty)
                return
                    itemNames.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Any(itemName => itemName.Equals(currentPanoramaItem.Name, StringComparison.OrdinalIgnoreCase));

            // The default empty ItemNames shows the item on every panorama item.
            return true;
        }

        private ISubject<Unit> refresh = new Subject<Unit>();
        public IObservable<Unit> Refresh
        {
            get { return refresh; }
        }
    }
}
