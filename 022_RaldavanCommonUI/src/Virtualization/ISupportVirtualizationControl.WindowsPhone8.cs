using System.Windows;

namespace Raldavan.Common.UI.Virtualization
{
    public interface ISupportVirtualizationControl
    {
        FrameworkElement VirtualizedControl { get; }

        /// <summary>
        /// Bind the data model to te virtualization control.
        /// </summary>
        /// <param name="data">Data model as an object which will assigned as DataContext to virtualization control</param>
        void SetData(object data);

    }
}
