/*
 * A content control that picks its ContentTemplate on each Content change by calling
 * SelectTemplate, which subclasses override; the base returns null.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrideZo.Common {
    public abstract class DataTemplateSelector : ContentControl {
        public virtual DataTemplate SelectTemplate(object item, DependencyObject container) {
            return null;
        }

        protected override void OnContentChanged(object oldContent, object newContent) {
            base.OnContentChanged(oldContent, newContent);
            ContentTemplate = SelectTemplate(newContent, this);
        }
    }
}
