using System;
using System.Windows.Media;

namespace Nokia.Maps.UIProcess.ViewModels
{
    /// <summary>
    /// ViewModel for each indoor floor item
    /// </summary>
    public class FloorViewModel
    {
        /// <summary>
        /// Data-only item with no change notification; edits made after binding will not refresh
        /// the view.
        /// </summary>
        public Int32 FloorIndex { get; set; }
        public String Name { get; set; }
        public Boolean IsEnable { get; set; }
        public Brush Brush { get; set; }
        public Brush Foreground { get; set; }
    }
}
