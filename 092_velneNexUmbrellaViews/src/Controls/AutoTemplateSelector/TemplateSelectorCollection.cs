/*
 * Observable list of selectors, raising change notifications when modified.
 */
using System.Collections.ObjectModel;

namespace velneNex.Umbrella.Views.Controls.AutoTemplateSelector
{
    public class TemplateSelectorCollection : ObservableCollection<ITemplateSelector> {}
}
