/*
 * Color pop coloring choice, gray or color, numbered 0 and 1.
 */
namespace Nokia.CreativeStudio.Model
{
    public enum ColorPopColoringMode
    {
        Gray = 0,
        Color = 1
    }
}
