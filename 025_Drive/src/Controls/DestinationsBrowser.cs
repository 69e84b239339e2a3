using System.Collections.Generic;
using System.Windows.Controls;
using Drive.Entities;

namespace Drive.Controls
{
    /// <summary>
    /// The route planner's list of destinations to choose from (search results, a picked place).
    /// </summary>
    public class DestinationsBrowser : ListBox
    {
        /// <summary>Empties the list.</summary>
        public void Clean()
        {
            ItemsSource = null;
            Items.Clear();
        }
    }
}
