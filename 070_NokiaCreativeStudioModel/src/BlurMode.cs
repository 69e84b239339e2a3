/*
 * Blur setting choices: off, default or manual, with fixed numeric values.
 */
namespace Nokia.CreativeStudio.Model
{
    public enum BlurMode
    {
        Off = 0,
        Default = 1,
        Manual = 2
    }
}
