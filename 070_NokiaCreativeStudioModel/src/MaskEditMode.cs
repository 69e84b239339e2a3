/*
 * Mask editing action in effect: drawing, erasing, or none.
 */
namespace Nokia.CreativeStudio.Model
{
    public enum MaskEditMode
    {
        Drawing,
        Erasing,
        None
    }
}
