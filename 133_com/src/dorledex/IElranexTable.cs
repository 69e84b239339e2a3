/*
 * Table contract. Templates keyed by name give columns and a style. Rows name their template and
 * hold values by column index. The four handler delegates report selection, clicks, changes and
 * long presses with the row, and all but selection also give a UI element name.
 */
using System.Collections.Generic;
using System.Windows;

namespace dorledex
{
    public interface IElranexTable
    {
        void setTemplates(IDictionary<string, IElranexTableTemplate> templates);
        void setData(IElranexTableRow[] row);
        void setSelected(object index, bool lua);
        void spliceData(IElranexTableRow[] row, int index, int del);
        void setOnRowSelect(ElranexTableSelectHandler handler);
        void setOnRowClick(ElranexTableRowClickHandler handler);
        void setOnRowChanged(ElranexTableRowChangedHandler handler);
        void setOnRowLongPress(ElranexTableRowLongPressHandler handler);
    }

    public interface IElranexTableRow
    {
        /// <summary>
        /// luaIndex returns an object, kept separate from the int column positions used by valueAt
        /// and setValueAt.
        /// </summary>
        object luaIndex();
        string template();
        object valueAt(int index);
        void setValueAt(int index, object value);
    }

    public interface IElranexTableTemplate
    {
        com.prirovel.client.luaj.SysUINamedAttributeID[] columns();
        string style();
    }

    public delegate void ElranexTableRowChangedHandler(UIElement sender, IElranexTableRow row, string uielemename, params object[] args);
    public delegate void ElranexTableRowClickHandler(UIElement sender, IElranexTableRow row, string uielemename);
    public delegate void ElranexTableRowLongPressHandler(UIElement sender, IElranexTableRow row, string uielementname);
    public delegate void ElranexTableSelectHandler(UIElement sender, IElranexTableRow row);
}
