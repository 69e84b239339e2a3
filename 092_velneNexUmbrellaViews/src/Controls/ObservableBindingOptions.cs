/*
 * Flags for ObservableBinding; Default combines UseDefaultValue and UseErrorValue, value 6.
 */
using System;
using System.Windows;

namespace velneNex.Umbrella.Views.Controls
{
    [Flags]
    public enum ObservableBindingOptions
    {
        None = 0,
        Default = UseDefaultValue | UseErrorValue,
        ResubscribeOnLoadEvenIfCompleted = 1 << 0,
        UseDefaultValue = 1 << 1,
        UseErrorValue = 1 << 2,
    }
}
