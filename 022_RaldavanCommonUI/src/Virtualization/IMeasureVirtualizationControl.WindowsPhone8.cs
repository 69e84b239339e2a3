/*
 * Measures a view model's variable size; the panel caches it and adds StaticSize.
 */
namespace Raldavan.Common.UI.Virtualization
{
    public interface IMeasureVirtualizationControl
    {
        double Measure(ISupportVirtualizingPanelViewModel dataProvider);
    }
}
