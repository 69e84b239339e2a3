/*
 * A selectable tool entry with an id, a name, and enabled and selected flags, raising change
 * notifications for bindings.
 */
using System.ComponentModel;

namespace Nokia.CreativeStudio.Model.Contracts
{
    /// <summary>
    /// Interface of picker item.
    /// </summary>
    public interface IPickerItem : INotifyPropertyChanged
    {
        bool IsEnabled { get; set; }
        bool IsSelected { get; set; }
        ToolId Id { get; set; }
        string ItemName { get; set; }
    }
}
