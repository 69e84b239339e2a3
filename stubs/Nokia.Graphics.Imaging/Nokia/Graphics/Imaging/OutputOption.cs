// Replaces the Nokia Imaging SDK's OutputOption (not served): how a rendering fits the target size.
namespace Nokia.Graphics.Imaging
{
    public enum OutputOption
    {
        Stretch
    }
}
