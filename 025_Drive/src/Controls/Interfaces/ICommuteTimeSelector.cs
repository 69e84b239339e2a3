using Drive.Controls.Toolkit.Primitives;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Drive.Controls.Interfaces
{
    /// <summary>
    /// The control CommuteTimeSelector as its callers see it.
    /// </summary>
    public interface ICommuteTimeSelector
    {
        CommuteTimeSelector.ListSelection ItemListSelection { get; set; }
        string SelectedValue { get; set; }
    }
}
