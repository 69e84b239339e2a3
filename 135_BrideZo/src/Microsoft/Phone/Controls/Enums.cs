namespace Microsoft.Phone.Controls
{
    // Summary:
    //     Specifies constants that define the system and application bar color theme.
    public enum Theme
    {
        // Summary:
        //     The system is using light theme.
        Light = 0,
        //
        // Summary:
        //     The system is using dark theme.
        Dark = 1,
    }

    //
    // Summary:
    //     Specifies the accent color to use for application bar icons.
    public enum AccentColor
    {
        // Summary:
        //     Blue
        Blue = 0,
        //
        // Summary:
        //     Brown
        Brown = 1,
        //
        // Summary:
        //     Green
        Green = 2,
        //
        // Summary:
        //     Pink
        Pink = 3,
        //
        // Summary:
        //     Purple
        Purple = 4,
        //
        // Summary:
        //     Red
        Red = 5,
        //
        // Summary:
        //     Teal
        Teal = 6,
        //
        // Summary:
        //     Lime
        Lime = 7,
        //
        // Summary:
        //     Magenta
        Magenta = 8,
        //
        // Summary:
        //     Mango
        Mango = 9,
        //
        // Summary:
        //     NokiaBlue
        NokiaBlue = 10,
        //
        // Summary:
        //     Gray
        Gray = 11,
        //
        // Summary:
        //     OrangeUK
        OrangeUK = 12,
        //
        // Summary:
        //     O2Blue
        O2Blue = 13,
    }

    // Summary:
    //     Specifies how the theme manager overrides the theme in an application.
    public enum ThemeManagerOverrideOptions
    {
        // Summary:
        //     The theme manager does not affect the theme.
        None = 0,
        //
        // Summary:
        //     The theme manager overrides the theme on the system tray only.
        SystemTrayColors = 1,
        //
        // Summary:
        //     Not supported.
        SystemTrayAndApplicationBars = 2,
    }
}
