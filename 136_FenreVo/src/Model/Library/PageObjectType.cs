/*
 * Public page object kinds numbered 0–4, ending with Unknown.
 */
namespace FenreVo.Model.Library
{
    public enum PageObjectType : int
    {
        Control,
        ImageObject,
        ImageHotspot,
        TransitionableImage,
        Unknown
    }

}
