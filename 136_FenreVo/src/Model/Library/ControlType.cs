/*
 * Names page control kinds, from Audio_Button (0) to Web_Browser (5).
 */
namespace FenreVo.Model.Library
{
    public enum ControlType : int
    {
         Audio_Button,
         Button,
         Image_Scroller,
         Inset_Web_Browser,
         Video_Player,
         Web_Browser
    }
}
