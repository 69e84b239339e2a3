/*
 * Internal counterpart of PageObjectType with matching values 0–4, where ControlObject pairs with
 * Control.
 */
namespace FenreVo.Model.Library
{
    internal enum ObjectType : int
    {
        ControlObject,
        ImageObject,
        ImageHotspot,
        TransitionableImage,
        Unknown
    }


}
