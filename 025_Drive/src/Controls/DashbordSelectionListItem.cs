/*
 * Radio-button list item that also carries a dashboard measure type for its entry.
 */
using System.Windows;
using Drive.Presenters.Controls.Interfaces;

namespace Drive.Controls
{
    public class DashbordSelectionListItem : RadioButtonListItem
    {
        public DashboardMeasureTypes MeasureType { get; set; }

        public DashbordSelectionListItem() { }
    }
}
