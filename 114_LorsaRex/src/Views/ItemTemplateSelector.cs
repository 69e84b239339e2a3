/*
 * Picks a data template for each row by its id: a ContentControl subclass reruns template
 * selection whenever its content changes, and the item selector maps ids 122, 125, 126 and 118 to
 * their own templates and every other row to Standard.
 */
using LorsaRex.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LorsaRex.Views
{
    public abstract class DataTemplateSelector : ContentControl
    {
        public virtual DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return null;
        }

        /// <summary>
        /// Calls the base first, then replaces ContentTemplate with the selector's choice for the
        /// new content; the base selector returns null.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            this.ContentTemplate = SelectTemplate(newContent, this);
        }
    }

    public class ItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Standard { get; set; }
        public DataTemplate Data_ApnSettings { get; set; }
        public DataTemplate Data_Others_LTEAvailableFile { get; set; }
        public DataTemplate Data_LTE_BandPriority { get; set; }

        /// <summary>
        /// Any content that is not an ItemViewItem falls through to the base and gets a null
        /// template.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ItemViewItem i = item as ItemViewItem;

            if (i != null)
            {
                if (i.Id == 122)
                {
                    return Data_ApnSettings;
                }
                else if (i.Id == 125 || i.Id == 126)
                {
                    return Data_Others_LTEAvailableFile;
                }
                else if (i.Id == 118)
                {
                    return Data_LTE_BandPriority;
                }
                return Standard;
            }

            return base.SelectTemplate(item, container);
        }
    }
}
