/*
 * Holds one feature entry's header, image reference and content text, and maps each string to a
 * Visibility so bound elements collapse when their value is null or empty.
 */
namespace Nokia.Maps.UIProcess.Models
{
    using System.Windows;

    public class WhatsNewFeature
    {
        public string Header { get; set; }

        public string Image { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// Recomputed on every read; only null and empty count as absent, so a header of " " still
        /// gives Visible.
        /// </summary>
        public Visibility HeaderPresent
        {
            get
            {
                return (!string.IsNullOrEmpty(this.Header))
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public Visibility ImagePresent
        {
            get
            {
                return (!string.IsNullOrEmpty(this.Image))
                     ? Visibility.Visible
                     : Visibility.Collapsed;
            }
        }

        public Visibility ContentPresent
        {
            get
            {
                return (!string.IsNullOrEmpty(this.Content))
                     ? Visibility.Visible
                     : Visibility.Collapsed;
            }
        }
    }
}
