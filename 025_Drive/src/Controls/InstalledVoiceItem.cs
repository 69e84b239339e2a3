using System.Windows.Controls;

namespace Drive.Controls
{
    /// <summary>
    /// An installed voice in the voice list; the checked one is the voice that speaks.
    /// </summary>
    public class InstalledVoiceItem : RadioButton
    {
        public int Id { get; set; }
    }
}
