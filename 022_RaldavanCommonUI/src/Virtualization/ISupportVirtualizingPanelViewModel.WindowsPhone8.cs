using System;

namespace Raldavan.Common.UI.Virtualization
{
    public interface ISupportVirtualizingPanelViewModel
    {
        /// <summary>
        /// Position of the data item in the virtualizing panel
        /// </summary>
        double Position { get; set; }

        Type ContainerType { get; set; }

        /// <summary>
        /// When true, an item that is still in the source is never released for being outside the
        /// offset window.
        /// </summary>
        bool SkipVirtualization { get; set; }

        /// <summary>
        /// A null value means not yet measured; the panel caches its measurement here.
        /// </summary>
        double? CalculatedSize { get; set; }

        double StaticSize { get; }

    }
}
