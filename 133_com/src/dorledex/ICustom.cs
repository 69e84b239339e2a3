/*
 * Property surface that a custom control offers the UI layer, mostly named after SysUIAttribute
 * members. Several members are write-only. CustomEventDelegate reports an attribute event together
 * with its sender and its arguments.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace dorledex
{
    public delegate void CustomEventDelegate(UIElement sender, com.prirovel.client.luaj.SysUIAttribute evnt, object[] args);

    public interface ICustom
    {
        bool Visible { set; }
        bool Checked { get; set; }
        string URL { set; }
        string Text { get; set; }
        string Placeholder { set; }
        DateTime Date { get; set; }
        int Page { get; set; }
        int Pages { get; set; }
        double Position { get; set; }
        double MinValue { get; set; }
        double MaxValue { get; set; }
        double MinWindow { get; set; }
        double MaxWindow { get; set; }
        string[] Labels { set; }
        string[] URLs { set; }
        int Selected { get; set; }
        IDictionary<string, object> Properties { get; set; }
        IDictionary<string, IElranexTableTemplate> Templates { set; }
        IElranexTableRow[] Data { set; }
        /// <summary>
        /// Takes rows with an index and a delete count, the same shape as IElranexTable.spliceData.
        /// </summary>
        void SetData(IElranexTableRow[] rows, int index, int delcount);
    }
}
