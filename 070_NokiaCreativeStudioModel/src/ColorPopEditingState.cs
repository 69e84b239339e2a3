/*
 * Color pop editing states: idle, flooding, or manual mask editing.
 */
namespace Nokia.CreativeStudio.Model
{
    public enum ColorPopEditingState
    {
        Idle,
        Flooding,
        ManualEdit
    }
}
