/*
 * Builds the per-instance lookup tables that tie each tool group to its ordered tools, each group
 * to a root display item, and each tool to its item configuration. A static constructor fills the
 * shared tool arrays and slider configurations once. Each instance constructor then wraps them in
 * fresh dictionaries, and the read-only properties expose those dictionaries. The filter, reframe,
 * depth-of-field, red-eye and color-pop items are new objects per instance. The adjuster and blur
 * slider configurations are the same static objects in every instance, so a change made through
 * one instance's store shows in all of them.
 */
using System.Collections.Generic;
using Nokia.CreativeStudio.L10n.Resx;
using Nokia.CreativeStudio.Model.Contracts;

namespace Nokia.CreativeStudio.Model
{
    public class ItemsConfiguration : IItemsConfiguration
    {
        /// <summary>
        /// Each array lists the ToolIds of one group in the order given here, which is the order a
        /// caller sees when enumerating a ToolsSet entry. The arrays are static and placed directly
        /// into every instance's _toolsSet, so all instances share the same array objects.
        /// </summary>
        private static readonly ToolId[] FiltersToolSet;
        private static readonly ToolId[] AdjustersToolSet;
        private static readonly ToolId[] DofToolSet;
        private static readonly ToolId[] ColorPopupToolSet;
        private static readonly ToolId[] ReframeToolSet;
        private static readonly ToolId[] BlurToolSet;
        private static readonly ToolId[] RedEyeToolSet;

        /// <summary>
        /// Maps each of the seven ToolGroupId keys to its static tool array. A group missing here
        /// makes the dictionary indexer throw KeyNotFoundException rather than return an empty set.
        /// </summary>
        private readonly Dictionary<ToolGroupId, ToolId[]> _toolsSet;

        /// <summary>
        /// Holds one ItemConfiguration per group with the group's localized name. It uses the same
        /// seven keys as _toolsSet, so a group present in one is present in the other.
        /// </summary>
        private readonly Dictionary<ToolGroupId, ItemConfiguration> _rootItemStore;

        /// <summary>
        /// Holds the per-tool configuration keyed by ToolId. It includes SnapToGridTool and
        /// DepthOfFieldSliderItem, which appear in no tool array, so they can only be reached by
        /// looking up their key directly.
        /// </summary>
        private readonly Dictionary<ToolId, ItemConfiguration> _toolItemStore;

        #region Definition of all dictionaries

        /// <summary>
        /// Runs once per AppDomain before any static member or instance constructor is used, so the
        /// static slider properties are set by the time the instance constructor reads them. The
        /// constants it uses are compile-time values, so their placement further down the class
        /// does not matter.
        /// </summary>
        static ItemsConfiguration()
        {
            #region Filters definiton

            // The array starts with Original, so index 0 of the Filters group is the unfiltered
            // entry.
            FiltersToolSet = new[]
                {
                    ToolId.Original,
                    ToolId.VividFilter,
                    ToolId.RetroToneFilter,
                    ToolId.SunsetFilter,
                    ToolId.IndoorFilter,
                    ToolId.BlackWhiteFilter,
                    ToolId.WarmCaressFilter,
                    ToolId.RetroCoolFilter,
                    ToolId.BlackWhiteStrongFilter,
                    ToolId.BlackWhiteAntiqueFilter,
                    ToolId.NightlifeFilter,
                };

            #endregion Filters definiton

            #region Adjusters definiton

            // Lists all five adjuster tools; each one has a matching static slider configuration
            // defined below.
            AdjustersToolSet = new[]
                {
                    ToolId.BrightnessAdjuster,
                    ToolId.ShadowsAdjuster,
                    ToolId.ColorToneAdjuster,
                    ToolId.ClarityAdjuster,
                    ToolId.VibranceAndDesaturationAdjuster,
                }; 
            #endregion

            #region DoF definiton

            // Lists the five depth-of-field tools but not DepthOfFieldSliderItem, whose
            // configuration is stored separately in _toolItemStore.
            DofToolSet = new[]
                {
                    ToolId.DepthOfFieldFocusTool,
                    ToolId.DepthOfFieldBlurTool,
                    ToolId.DepthOfFieldEditTool,
                    ToolId.DepthOfFieldAddBlurMaskTool,
                    ToolId.DepthOfFieldEraseBlurMaskTool,
                };

            #endregion DoF definiton

            #region Color Pop definition

            ColorPopupToolSet = new[]
                {
                    ToolId.ColorPoppingToolRandomColor1,
                    ToolId.ColorPoppingToolRandomColor2,
                    ToolId.ColorPoppingToolRandomColor3,
                    ToolId.ColorPoppingToolRandomColor4,
                    ToolId.ColorPoppingToolRandomColor5,
                };
            #endregion Color Pop definition

            #region Reframe definiton

            // Lists only ratio and rotate, while _toolItemStore also holds an entry for
            // SnapToGridTool.
            ReframeToolSet = new[]
                {
                    ToolId.RatioTool,
                    ToolId.RotateTool,
                };

            #endregion Reframe definiton

            #region Blur definiton
            BlurToolSet = new[]
                {
                    ToolId.BlurCircularTool,
                    ToolId.BlurTiltTool,                  
                };
            #endregion Blur definiton

            #region RedEye definiton
            RedEyeToolSet = new[]
                {
                    ToolId.RedEyeToolSwitch,
                };
            #endregion RedEye definiton

            #region Adjust items definition

            // All five adjuster sliders use identical ranges and differ only in ItemName. Each
            // works on an internal range of -1 to 0.999 in steps of 0.01 or 0.1, and shows a UI
            // range of -99 to 99 formatted as a whole number.
            VibranceAndDesaturationItemConfiguration = new SliderItemConfiguration
            {
                ItemName = AppResources.NLNokiaCreativeStudioVibranceText,
                SliderValue = DefaultSliderValue,
                MinValue = DefaultMinValue,
                MaxValue = DefaultMaxValue,
                SmallChange = DefaultSmallChange,
                LargeChange = DefaultLargeChange,
                UiMinValue = UiDefaultMin,
                UiMaxValue = UiDefaultMax,
                UiStringFormat = UiDefaultFormat,
            };

            ColourToneItemConfiguration = new SliderItemConfiguration
            {
                ItemName = AppResources.NLNokiaCreativeStudioColourToneText,
                SliderValue = DefaultSliderValue,
                MinValue = DefaultMinValue,
                MaxValue = DefaultMaxValue,
                SmallChange = DefaultSmallChange,
                LargeChange = DefaultLargeChange,
                UiMinValue = UiDefaultMin,
                UiMaxValue = UiDefaultMax,
                UiStringFormat = UiDefaultFormat,
            };

            ShadowsItemConfiguration = new SliderItemConfiguration
            {
                ItemName = AppResources.NLNokiaCreativeStudioShadowsText,
                SliderValue = DefaultSliderValue,
                MinValue = DefaultMinValue,
                MaxValue = DefaultMaxValue,
                SmallChange = DefaultSmallChange,
                LargeChange = DefaultLargeChange,
                UiMinValue = UiDefaultMin,
                UiMaxValue = UiDefaultMax,
                UiStringFormat = UiDefaultFormat,
            };

            BrightnessItemConfiguration = new SliderItemConfiguration
            {
                ItemName = AppResources.NLNokiaCreativeStudioBrightnessText,
                SliderValue = DefaultSliderValue,
                MinValue = DefaultMinValue,
                MaxValue = DefaultMaxValue,
                SmallChange = DefaultSmallChange,
                LargeChange = DefaultLargeChange,
                UiMinValue = UiDefaultMin,
                UiMaxValue = UiDefaultMax,
                UiStringFormat = UiDefaultFormat,
            };

            ClarityItemConfiguration = new SliderItemConfiguration
            {
                ItemName = AppResources.NLNokiaCreativeStudioClarityText,
                SliderValue = DefaultSliderValue,
                MinValue = DefaultMinValue,
                MaxValue = DefaultMaxValue,
                SmallChange = DefaultSmallChange,
                LargeChange = DefaultLargeChange,
                UiMinValue = UiDefaultMin,
                UiMaxValue = UiDefaultMax,
                UiStringFormat = UiDefaultFormat,
            };

            #endregion Adjust items definition

            #region Blur and DoF items definition

            // Has the same numeric values as the two blur sliders but sets no ItemName.
            // SmallChange equals LargeChange, so a small step and a large step move the slider by
            // the same amount.
            DepthOfFieldSliderItemConfiguration = new SliderItemConfiguration
            {
                SliderValue = 57.44444444444444,
                MinValue = BlurSliderMin,
                MaxValue = BlurSliderMax,
                SmallChange = 28.333333333333332,
                LargeChange = 28.333333333333332,
                UiMinValue = BlurUiMinValue,
                UiMaxValue = BlurUiMaxValue,
                UiStringFormat = UiDefaultFormat,
            };

            // Uses the blur constants: an internal range of 1 to 255 and a UI range of 1 to 10.
            BlurTiltToolSliderItemConfiguration = new SliderItemConfiguration
            {
                ItemName = AppResources.NLNokiaCreativeStudioBlurTiltshiftText,
                SliderValue = 57.44444444444444,
                MinValue = BlurSliderMin,
                MaxValue = BlurSliderMax,
                SmallChange = 28.333333333333332,
                LargeChange = 28.333333333333332,
                UiMinValue = BlurUiMinValue,
                UiMaxValue = BlurUiMaxValue,
                UiStringFormat = UiDefaultFormat,
            };

            BlurCircularToolSliderItemConfiguration = new SliderItemConfiguration
            {
                ItemName = AppResources.NLNokiaCreativeStudioBlurCircularText,
                SliderValue = 57.44444444444444,
                MinValue = BlurSliderMin,
                MaxValue = BlurSliderMax,
                SmallChange = 28.333333333333332,
                LargeChange = 28.333333333333332,
                UiMinValue = BlurUiMinValue,
                UiMaxValue = BlurUiMaxValue,
                UiStringFormat = UiDefaultFormat,
            };

            #endregion Blur and DoF items definition
        }

        #endregion Definition of all dictionaries

        /// <summary>
        /// Creates new dictionaries on every call, so separate instances do not share dictionary
        /// objects. They do share the static arrays and slider configurations placed inside those
        /// dictionaries.
        /// </summary>
        public ItemsConfiguration()
        {
            #region _toolsSet definition

            // The collection initializer calls Add for each pair, so listing the same ToolGroupId
            // twice would throw ArgumentException during construction.
            _toolsSet =
                new Dictionary<ToolGroupId, ToolId[]>
                {
                    { ToolGroupId.Adjust, AdjustersToolSet },
                    { ToolGroupId.Reframe, ReframeToolSet },
                    { ToolGroupId.Filters, FiltersToolSet },
                    { ToolGroupId.Blur, BlurToolSet },
                    { ToolGroupId.DepthOfField, DofToolSet },
                    { ToolGroupId.ColorPop, ColorPopupToolSet },
                    { ToolGroupId.RedEye, RedEyeToolSet },
                };

            #endregion _toolsSet definition

            // Each root item holds only a localized name. It is created per instance, so renaming
            // it in one instance leaves the others unchanged.
            _rootItemStore = new Dictionary<ToolGroupId, ItemConfiguration>
                {
                    { ToolGroupId.Adjust, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioAdjustModuleText } },
                    { ToolGroupId.Blur, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioBlurModuleText } },
                    { ToolGroupId.ColorPop, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioColorPopText } },
                    { ToolGroupId.DepthOfField, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioDoFModuleText } },
                    { ToolGroupId.Filters, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioFiltersModuleText } },
                    { ToolGroupId.RedEye, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioRedEyeModuleText } },
                    { ToolGroupId.Reframe, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioReframeModuleText } },
                };

            #region _toolItemStore definition

            // Filter and other plain entries are new per instance, while the adjuster and blur
            // entries reuse the static SliderItemConfiguration objects. Entry order does not
            // matter here, because lookups go by key and display order comes from the tool arrays.
            _toolItemStore =
                new Dictionary<ToolId, ItemConfiguration>
                {
                    // Items that are shown when "Filters" module is clicked
                    { ToolId.Original, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioFilterOriginalText } },
                    { ToolId.IndoorFilter, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioFilterIndoorText } },
                    { ToolId.VividFilter, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioFilterVividText } },
                    { ToolId.SunsetFilter, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioFilterSunsetText } },
                    { ToolId.RetroToneFilter, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioFilterRetrotoneText } },
                    { ToolId.BlackWhiteFilter, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioFilterBWText } },
                    { ToolId.WarmCaressFilter, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioFilterWarmCaressText } },
                    { ToolId.RetroCoolFilter, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioFilterRetroCoolText } },
                    { ToolId.BlackWhiteStrongFilter, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioFilterBWStrongText } },
                    { ToolId.BlackWhiteAntiqueFilter, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioFilterBWAntiqueText } },
                    { ToolId.NightlifeFilter, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioFilterNightlifeText } },

                    // Items that ara shown when "Adjust" module is clicked
                    { ToolId.BrightnessAdjuster, BrightnessItemConfiguration },
                    { ToolId.ShadowsAdjuster, ShadowsItemConfiguration },
                    { ToolId.ColorToneAdjuster, ColourToneItemConfiguration },
                    { ToolId.ClarityAdjuster, ClarityItemConfiguration },
                    { ToolId.VibranceAndDesaturationAdjuster, VibranceAndDesaturationItemConfiguration },

                    // Items that ara shown when "Reframe" module is clicked
                    { ToolId.RatioTool, new ItemConfiguration { ItemName = string.Empty } },
                    { ToolId.RotateTool, new ItemConfiguration { ItemName = string.Empty } },
                    { ToolId.SnapToGridTool, new ItemConfiguration{ItemName = AppResources.NLNokiaCreativeStudioReframeModuleText} },

                    // Items that ara shown when "Blur" module is clicked
                    { ToolId.BlurCircularTool, BlurCircularToolSliderItemConfiguration },
                    { ToolId.BlurTiltTool, BlurTiltToolSliderItemConfiguration },

                    // Items that ara shown when "Depth Of Field" module is clicked
                    { ToolId.DepthOfFieldBlurTool, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioDoFBackgroundText } },
                    { ToolId.DepthOfFieldFocusTool, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioDoFForegroundText } },
                    { ToolId.DepthOfFieldEditTool, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioDoFEditMaskText } },
                    { ToolId.DepthOfFieldAddBlurMaskTool, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioDoFRemoveMaskText } },
                    { ToolId.DepthOfFieldEraseBlurMaskTool, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioDoFAddMaskText } },
                    { ToolId.DepthOfFieldSliderItem, DepthOfFieldSliderItemConfiguration },

                    // Items that ara shown when "RedEye" module is clicked
                    { ToolId.RedEyeToolSwitch, new ItemConfiguration { ItemName = AppResources.NLNokiaCreativeStudioRedEyeModuleText } },

                    // Items that ara shown when "ColorPop" module is clicked
                    { ToolId.ColorPoppingToolRandomColor1, new ItemConfiguration { ItemName =AppResources.NLNokiaCreativeStudioColorPopModuleText } },
                    { ToolId.ColorPoppingToolRandomColor2, new ItemConfiguration { ItemName =AppResources.NLNokiaCreativeStudioColorPopModuleText } },
                    { ToolId.ColorPoppingToolRandomColor3, new ItemConfiguration { ItemName =AppResources.NLNokiaCreativeStudioColorPopModuleText }},
                    { ToolId.ColorPoppingToolRandomColor4, new ItemConfiguration { ItemName =AppResources.NLNokiaCreativeStudioColorPopModuleText }},
                    { ToolId.ColorPoppingToolRandomColor5, new ItemConfiguration { ItemName =AppResources.NLNokiaCreativeStudioColorPopModuleText }},
                };
            #endregion _toolItemStore definition

        }

        #region Definition of all items

        #region Adjust items

        // Items that are shown when "Adjust" module is clicked
        public static SliderItemConfiguration VibranceAndDesaturationItemConfiguration { get; private set; }
        /// <summary>
        /// The setters are private, so only this class assigns these properties, and it does so
        /// once in the static constructor.
        /// </summary>
        public static SliderItemConfiguration ColourToneItemConfiguration { get; private set; }
        public static SliderItemConfiguration ShadowsItemConfiguration { get; private set; }
        public static SliderItemConfiguration BrightnessItemConfiguration { get; private set; }
        public static SliderItemConfiguration ClarityItemConfiguration { get; private set; }
        
        /// <summary>
        /// These constants configure the five adjuster sliders. With UiDefaultFormat "F0", a UI
        /// value such as 12.6 is formatted as "13".
        /// </summary>
        private const double DefaultSliderValue = 0;
        private const double DefaultMinValue = -1;
        private const double DefaultMaxValue = 0.999;
        private const double DefaultSmallChange = 0.01;
        private const double DefaultLargeChange = 0.1;
        private const double UiDefaultMin = -99;
        private const double UiDefaultMax = 99;
        private const string UiDefaultFormat = "F0";

        #endregion Adjust items

        #region Blur items

        // Items that ara shown when "Blur" module is clicked
        public static SliderItemConfiguration BlurTiltToolSliderItemConfiguration { get; private set; }
        public static SliderItemConfiguration BlurCircularToolSliderItemConfiguration { get; private set; }

        /// <summary>
        /// These constants set the ranges used by the blur and depth-of-field sliders in the static
        /// constructor.
        /// </summary>
        private const double BlurSliderMax = 255;
        private const double BlurSliderMin = 1;
        private const double BlurUiMaxValue = 10;
        private const double BlurUiMinValue = 1;
        private const double BlurUiSliderValueDefault = 3;

        #endregion Blur items

        #region Depth of Field items

        // Items that ara shown when "Depth Of Field" module is clicked
        public static SliderItemConfiguration DepthOfFieldSliderItemConfiguration { get; private set; }

        #endregion DoF items

        #endregion Definition of all items

        /// <summary>
        /// Returns the live dictionary rather than a copy, so a caller that adds, removes or
        /// replaces an entry changes what this instance returns from then on.
        /// </summary>
        public Dictionary<ToolGroupId, ToolId[]> ToolsSet
        {
            get { return _toolsSet; }
        }

        /// <summary>
        /// Returns the live root-item dictionary, keyed by the same groups as ToolsSet.
        /// </summary>
        public Dictionary<ToolGroupId, ItemConfiguration> RootItemStore
        {
            get { return _rootItemStore; }
        }

        /// <summary>
        /// Returns the live per-tool dictionary, whose adjuster and blur entries are objects shared
        /// across instances.
        /// </summary>
        public Dictionary<ToolId, ItemConfiguration> ToolItemStore
        {
            get { return _toolItemStore; }
        }
    }
}
