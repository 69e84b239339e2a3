// Stands in for the phone's System.Windows.Documents.Run (Silverlight): a piece of text.
namespace System.Windows.Documents
{
    public sealed class Run : Inline
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(Run), new PropertyMetadata(string.Empty, (d, e) => { if (((Run)d).Owner != null) ((Run)d).Owner.OnChanged(); }));

        public Run() { }

        public FlowDirection FlowDirection { get; set; }

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }

        internal override string PlainText { get { return Text ?? string.Empty; } }
    }
}
