/*
 * The same three blur states as BlurMode, with identical numeric values.
 */
namespace Nokia.CreativeStudio.Model
{
    public enum BlurToggle
    {
        Off = 0,
        Default = 1,
        Manual = 2
    }
}
