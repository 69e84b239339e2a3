// Stands in for the phone's System.Windows.Documents.InlineCollection (Silverlight).
namespace System.Windows.Documents
{
    public sealed class InlineCollection : PresentationFrameworkCollection<Inline>
    {
        internal InlineCollection() { }

        internal event System.Action Changed;

        /// <summary>Adds the text as a Run.</summary>
        public void Add(string text) { Add(new Run { Text = text }); }

        protected override void InsertItem(int index, Inline item) { base.InsertItem(index, item); item.Owner = this; OnChanged(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); OnChanged(); }
        protected override void SetItem(int index, Inline item) { base.SetItem(index, item); item.Owner = this; OnChanged(); }
        protected override void ClearItems() { base.ClearItems(); OnChanged(); }

        internal void OnChanged() { if (Changed != null) Changed(); }
    }
}
