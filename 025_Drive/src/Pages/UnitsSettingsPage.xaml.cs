/*
 * Page for choosing a unit system from three radio items; it exposes their clicks as events and
 * lets a caller set which item is checked and the state of the US imperial item.
 */
using Drive.Controls;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Drive.Pages
{
    public partial class UnitsSettingsPage : ApplicationPage, Interfaces.IUnitsSettingsPage
    {
        public event RoutedEventHandler MetricClicked
        {
            // Add and remove forward straight to the item's Click, so handlers are attached to the
            // control itself and no backing field exists.
            add { MetricItem.Click += value; }
            remove { MetricItem.Click -= value; }
        }

        public event RoutedEventHandler ImpUkClicked
        {
            add { ImpUkItem.Click += value; }
            remove { ImpUkItem.Click -= value; }
        }

        public event RoutedEventHandler ImpUsClicked
        {
            add { ImpUsItem.Click += value; }
            remove { ImpUsItem.Click -= value; }
        }

        public UnitsSettingsPage()
        {
            InitializeComponent();
        }

        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            base.OnOrientationChanged(e);
            ScrollableContainer.Orientation = e.Orientation;
        }

        public void SetCurrentValue(UnitSystem unit)
        {
            // Checks the item that matches unit and unchecks the other two; a value outside these
            // three leaves all three unchecked.
            MetricItem.IsChecked = unit == UnitSystem.Metric;
            ImpUkItem.IsChecked = unit == UnitSystem.ImperialUK;
            ImpUsItem.IsChecked = unit == UnitSystem.ImperialUS;
        }

        public void UpdateImpUsItem(bool isEnabled, string subtitle)
        {
            ImpUsItem.IsEnabled = isEnabled;
            ImpUsItem.SubTitle = subtitle;
        }
    }
}
