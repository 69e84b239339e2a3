// Stands in for the phone's System.Windows.Controls.ContentPresenter (Silverlight): shows Content like ContentControl.
using System.Collections.Generic;

namespace System.Windows.Controls
{
    public class ContentPresenter : FrameworkElement
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentPresenter), new PropertyMetadata(null, OnContentPropertyChanged));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentPresenter), new PropertyMetadata(null, OnContentPropertyChanged));

        private readonly ContentHost host;

        public ContentPresenter() { host = new ContentHost(this); }

        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get { return (DataTemplate)GetValue(ContentTemplateProperty); } set { SetValue(ContentTemplateProperty, value); } }

        internal override IEnumerable<UIElement> TreeChildren { get { return host.Children; } }

        private static void OnContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContentPresenter presenter = (ContentPresenter)d;
            presenter.host.Update(presenter.Content, presenter.ContentTemplate);
        }
    }
}
