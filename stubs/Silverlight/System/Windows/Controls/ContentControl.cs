// Stands in for the phone's System.Windows.Controls.ContentControl (Silverlight): Content (an element becomes the
// child, so the tree can be walked) and ContentTemplate.
using System.Collections.Generic;

namespace System.Windows.Controls
{
    public class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), new PropertyMetadata(null, OnContentPropertyChanged));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentControl), new PropertyMetadata(null, OnContentTemplatePropertyChanged));

        private readonly ContentHost host;

        public ContentControl() { host = new ContentHost(this); }

        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get { return (DataTemplate)GetValue(ContentTemplateProperty); } set { SetValue(ContentTemplateProperty, value); } }

        protected virtual void OnContentChanged(object oldContent, object newContent) { }

        protected virtual void OnContentTemplateChanged(DataTemplate oldContentTemplate, DataTemplate newContentTemplate) { }

        internal override IEnumerable<UIElement> LogicalChildren { get { return host.Children; } }

        private static void OnContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentControl control = (ContentControl)d;
            control.host.Update(e.NewValue, control.ContentTemplate);
            control.OnContentChanged(e.OldValue, e.NewValue);
        }

        private static void OnContentTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentControl control = (ContentControl)d;
            control.host.Update(control.Content, (DataTemplate)e.NewValue);
            control.OnContentTemplateChanged((DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
        }
    }
}
