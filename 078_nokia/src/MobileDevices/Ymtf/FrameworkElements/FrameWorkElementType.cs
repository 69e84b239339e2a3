namespace Nokia.MobileDevices.Ymtf.FrameworkElements
{
    /// <summary>
    /// The FrameworkElementType enumeration. It contains GUI objects that are handled by the framework.
    /// </summary>
    public enum FrameworkElementType
    {
        /// <summary>
        /// The Silverlight Button.
        /// </summary>
        Button,

        /// <summary>
        /// The Silverlight TextBlock.
        /// </summary>
        TextBlock,

        /// <summary>
        /// The Silverlight TextBox.
        /// </summary>
        TextBox,

        /// <summary>
        /// The Silverlight StackPanel.
        /// </summary>
        StackPanel,

        /// <summary>
        /// The Silverlight Grid.
        /// </summary>
        Grid,

        /// <summary>
        /// The Silverlight UserControl.
        /// </summary>
        UserControl,

        /// <summary>
        /// The Silverlight ContentControl.
        /// </summary>
        ContentControl,

        /// <summary>
        /// The Silverlight Border.
        /// </summary>
        Border,

        /// <summary>
        /// The Silverlight Canvas.
        /// </summary>
        Canvas,

        /// <summary>
        /// The Silverlight CheckBox.
        /// </summary>
        CheckBox,

        /// <summary>
        /// The Silverlight Ellipse.
        /// </summary>
        Ellipse,

        /// <summary>
        /// The Silverlight HyperlinkButton.
        /// </summary>
        HyperlinkButton,

        /// <summary>
        /// The Silverlight ListBox.
        /// </summary>
        ListBox,

        /// <summary>
        /// The Silverlight ListItem.
        /// </summary>
        ListItem,

        /// <summary>
        /// The Silverlight MediaElement.
        /// </summary>
        MediaElement,

        /// <summary>
        /// The Silverlight PasswordBox.
        /// </summary>
        PasswordBox,

        /// <summary>
        /// The Silverlight RadioButton.
        /// </summary>
        RadioButton,

        /// <summary>
        /// The Silverlight Rectangle.
        /// </summary>
        Rectangle,

        /// <summary>
        /// The Silverlight ScrollViewer.
        /// </summary>
        ScrollViewer,

        /// <summary>
        /// The Silverlight Slider.
        /// </summary>
        Slider,

        /// <summary>
        /// The Silverlight ToggleButton.
        /// </summary>
        ToggleButton,

        /// <summary>
        /// Use this to identify custom framework elements.
        /// </summary>
        Custom
    }
}
