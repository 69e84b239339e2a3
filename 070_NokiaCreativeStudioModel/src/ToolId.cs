/*
 * Identifies each tool item the editor can show, from filters and adjusters to reframing, blur,
 * depth-of-field, color pop, red-eye and undo/redo entries.
 */
namespace Nokia.CreativeStudio.Model
{
    public enum ToolId
    {
        /// <summary>
        /// RootPanel is pinned to 0, making it the default value. The rest number upward in
        /// declaration order, so inserting a member shifts every later value.
        /// </summary>
        RootPanel = 0,
        Undefined,
        Original,
        BlurOrigin,
        IndoorFilter,
        VividFilter,
        SunsetFilter,
        RetroToneFilter,
        BlackWhiteFilter,
        WarmCaressFilter,
        RetroCoolFilter,
        BlackWhiteStrongFilter,
        BlackWhiteAntiqueFilter,
        NightlifeFilter,
        BrightnessAdjuster,
        ClarityAdjuster,
        ColorToneAdjuster,
        VibranceAndDesaturationAdjuster,
        ShadowsAdjuster,
        RatioTool,
        RotateTool,
        SnapToGridTool,
        AutofixToolConfirm,
        BlurTiltTool,
        BlurCircularTool,
        DepthOfFieldBlurTool,
        DepthOfFieldFocusTool,
        DepthOfFieldEditTool,
        DepthOfFieldAddBlurMaskTool,
        DepthOfFieldEraseBlurMaskTool,
        DepthOfFieldSliderItem,        
        ColorPoppingToolRandomColor1,
        ColorPoppingToolRandomColor2,
        ColorPoppingToolRandomColor3,
        ColorPoppingToolRandomColor4,
        ColorPoppingToolRandomColor5,
        CollageToolSelect,
        RedEyeToolSwitch,
        Undo,
        Redo
    }
}
