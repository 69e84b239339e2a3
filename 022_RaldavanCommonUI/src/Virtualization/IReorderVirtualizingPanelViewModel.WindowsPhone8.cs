/*
 * Adds target row and column indexes and three position values to a view model placed in a grid,
 * for items whose placement can change.
 */
namespace Raldavan.Common.UI.Virtualization
{
    public interface IReorderVirtualizingPanelViewModel : ISupportAdaptiveVirtualizingPanelViewModel, ISupportVirtualizingPanelViewModel
    {

        int NewRowIndex { get; set; }
        int NewColumnIndex { get; set; }
        VirtualizingPanelItemPosition CurrentPosition { get; set; }
        VirtualizingPanelItemPosition NewPosition { get; set; }
        VirtualizingPanelItemPosition ActualPosition { get; set; }
    }
}
