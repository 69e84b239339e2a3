using System;

namespace Nokia.MobileDevices.Ymtf.FrameworkElements
{
    /// <summary>
    ///   Flags indicating which type of differences should be ignored
    /// </summary>
    [Flags]
    public enum PageInfoComparisonStrategy
    {
        /// <summary>
        ///   PageInfo comparison using generated uiHierarchy
        /// </summary>
        UIComparison = 1,
        /// <summary>
        ///   PageInfo comparison using localized elements
        /// </summary>
        LocalizationComparison = 2,
        /// <summary>
        /// TestedApplication logic comparison
        /// </summary>
        FunctionalComparison = 4
    }
}
