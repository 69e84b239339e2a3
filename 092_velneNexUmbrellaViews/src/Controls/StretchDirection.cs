/*
 * Direction in which stretching may scale: up, down, or both.
 */
namespace velneNex.Umbrella.Views.Controls
{
    public enum StretchDirection
    {
        UpOnly,
        DownOnly,
        Both
    }
}
