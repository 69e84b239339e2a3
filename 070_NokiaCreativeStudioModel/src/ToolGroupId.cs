/*
 * Names the top-level tool groups; Undefined, listed first, is the default value.
 */
namespace Nokia.CreativeStudio.Model
{
    public enum ToolGroupId
    {
        Undefined,
        Reframe,
        Filters,
        Adjust,
        Blur,        
        Autofix,
        DepthOfField,
        ColorPop,
        RedEye,
        History        
    }
}
