// Stands in for the phone's theme resources (the dark theme with the blue accent): the colours, brushes, theme
// visibilities and opacities, font sizes and font families that the phone puts behind every resource lookup.
using System.Windows.Media;

namespace System.Windows
{
    internal static class ThemeResources
    {
        internal static readonly ResourceDictionary Dark = Build();

        private static ResourceDictionary Build()
        {
            ResourceDictionary theme = new ResourceDictionary();
            string[] colors =
            {
                "Foreground FFFFFFFF", "Background FF000000", "ContrastForeground FF000000", "ContrastBackground FFFFFFFF",
                "Disabled 66FFFFFF", "Subtle 99FFFFFF", "Chrome FF1F1F1F", "Semitransparent AA000000", "Accent FF1BA1E2",
                "Border BFFFFFFF", "Inactive 33FFFFFF", "TextBox BFFFFFFF", "TextBoxEditBackground FFFFFFFF",
                "TextBoxEditBorder BFFFFFFF", "TextBoxReadOnly 77000000", "TextBoxForeground FF000000",
                "TextBoxSelectionForeground FFFFFFFF", "TextCaret FF000000", "RadioCheckBox BFFFFFFF",
                "RadioCheckBoxCheck FF000000", "RadioCheckBoxPressed FFFFFFFF", "RadioCheckBoxDisabled 66FFFFFF", "Transparent 00FFFFFF",
            };
            foreach (string entry in colors)
            {
                string[] parts = entry.Split(' ');
                uint argb = Convert.ToUInt32(parts[1], 16);
                Color color = Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
                theme["Phone" + parts[0] + "Color"] = color;
                theme["Phone" + parts[0] + "Brush"] = new SolidColorBrush(color);
            }
            theme["PhoneDarkThemeVisibility"] = Visibility.Visible;
            theme["PhoneLightThemeVisibility"] = Visibility.Collapsed;
            theme["PhoneDarkThemeOpacity"] = 1.0;
            theme["PhoneLightThemeOpacity"] = 0.0;
            string[] sizes = { "Small 18.667", "Normal 20", "Medium 22.667", "MediumLarge 25.333", "Large 32", "ExtraLarge 42.667", "ExtraExtraLarge 72", "Huge 186.667" };
            foreach (string entry in sizes)
                theme["PhoneFontSize" + entry.Split(' ')[0]] = double.Parse(entry.Split(' ')[1], Globalization.CultureInfo.InvariantCulture);
            string[] fonts = { "Normal Segoe WP", "Light Segoe WP Light", "SemiLight Segoe WP SemiLight", "SemiBold Segoe WP Semibold" };
            foreach (string entry in fonts)
                theme["PhoneFontFamily" + entry.Substring(0, entry.IndexOf(' '))] = new FontFamily(entry.Substring(entry.IndexOf(' ') + 1));
            return theme;
        }
    }
}
