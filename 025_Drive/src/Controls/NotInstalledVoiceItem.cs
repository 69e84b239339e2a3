using System.Windows;

namespace Drive.Controls
{
    /// <summary>
    /// A voice that can be downloaded: its id, its size or progress under the title, and whether it
    /// is an update of an installed one.
    /// </summary>
    public class NotInstalledVoiceItem : ListItem
    {
        public int Id { get; set; }
        public bool HasUpdate { get; set; }

        /// <summary>The line shown before a download starts (the voice's size).</summary>
        public string InitialSubtitle { get; set; }

        public double Progress { get; set; }
    }
}
