// Replaces the partner controls' Microsoft.MobilePartner.Controls.SectionControl.PanoramaSection: one section of a
// panorama, holding its content (nothing is drawn).
using System.Windows.Controls;

namespace Microsoft.MobilePartner.Controls.SectionControl
{
    public class PanoramaSection : ContentControl
    {
    }
}
