// Replaces the phone toolkit's Microsoft.Phone.Controls.Primitives.LoopingSelector: a wheel of items from its data
// source; the selected item is the data source's. Nothing is drawn.
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls.Primitives
{
    public class LoopingSelector : Control
    {
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(ILoopingSelectorDataSource), typeof(LoopingSelector), null);

        public ILoopingSelectorDataSource DataSource
        {
            get { return (ILoopingSelectorDataSource)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public Size ItemSize { get; set; }

        public bool IsExpanded { get; set; }
    }
}
