// Replaces the Nokia Imaging SDK's FocusAreaEdgeHandling (not served): how a lens blur treats the edge of the focus area.
namespace Nokia.Graphics.Imaging
{
    public enum FocusAreaEdgeHandling
    {
        Inclusive
    }
}
