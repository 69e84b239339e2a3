// Stands in for the phone's System.Windows.Data.CollectionViewSource (Silverlight): hands out a sorted, filtered view
// (View) of its Source.
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace System.Windows.Data
{
    public class CollectionViewSource : DependencyObject
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(object), typeof(CollectionViewSource), new PropertyMetadata(null, OnSourcePropertyChanged));
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register("View", typeof(ICollectionView), typeof(CollectionViewSource), new PropertyMetadata(null));

        private readonly SortDescriptionCollection sortDescriptions = new SortDescriptionCollection();
        private readonly ObservableCollection<GroupDescription> groupDescriptions = new ObservableCollection<GroupDescription>();

        public CollectionViewSource()
        {
            sortDescriptions.CollectionChanged += (s, e) => SyncSorts();
        }

        public object Source { get { return GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public ICollectionView View { get { return (ICollectionView)GetValue(ViewProperty); } }
        public SortDescriptionCollection SortDescriptions { get { return sortDescriptions; } }
        public ObservableCollection<GroupDescription> GroupDescriptions { get { return groupDescriptions; } }

        private void SyncSorts()
        {
            ICollectionView view = View;
            if (view == null) return;
            using (view.DeferRefresh())
            {
                view.SortDescriptions.Clear();
                foreach (SortDescription sort in sortDescriptions) view.SortDescriptions.Add(sort);
            }
        }

        private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CollectionViewSource cvs = (CollectionViewSource)d;
            ICollectionView view = e.NewValue as ICollectionView;
            if (view == null && e.NewValue is IEnumerable) view = new ListCollectionView((IEnumerable)e.NewValue);
            cvs.SetValue(ViewProperty, view);
            cvs.SyncSorts();
        }
    }
}
