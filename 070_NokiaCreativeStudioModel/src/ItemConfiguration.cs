namespace Nokia.CreativeStudio.Model
{
    /// <summary>
    /// object to hold configuration item
    /// </summary>
    public class ItemConfiguration
    {
        /// <summary>
        /// Initializes the sub menu item name to pick from resx file
        /// </summary>
        public string ItemName;
    }

    /// <summary>
    /// Configure a slider tool item in the apps configuration file
    /// </summary>
    public class SliderItemConfiguration : ItemConfiguration
    {
        /// <summary>
        /// true if the slider should be displayed else false
        /// </summary>
        public bool IsEnabled;

        /// <summary>
        /// Initializes the default slider value
        /// </summary>
        public double SliderValue;

        /// <summary>
        /// Initializes the sub menu max slider value
        /// </summary>
        public double MaxValue;
        
        /// <summary>
        /// Initializes the sub menu min slider value
        /// </summary>
        public double MinValue;

        /// <summary>
        /// Initializes the sub menu small step slider change value
        /// </summary>
        public double SmallChange;

        /// <summary>
        /// Initializes the sub menu large step slider change value
        /// </summary>
        public double LargeChange;

        /// <summary>
        /// Initializes the ui display upper range
        /// </summary>
        public double UiMaxValue;

        /// <summary>
        /// Initializes the ui display lower value range
        /// </summary>
        public double UiMinValue;

        /// <summary>
        /// format of the slider limits
        /// </summary>
        public string UiStringFormat;
    }
}
