/*
 * Content control that sets its ContentTemplate whenever Content changes, by calling the virtual
 * SelectTemplate; subclasses override it, and this base returns null, which leaves no template.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valraria.View.Common
{
    public class DataTemplateSelector
        : ContentControl
    {
        public virtual DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return null;
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            this.ContentTemplate = this.SelectTemplate(newContent, this);
        }
    }
}
