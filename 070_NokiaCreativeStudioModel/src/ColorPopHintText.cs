/*
 * Identifies which hint to show during the color pop workflow.
 */
namespace Nokia.CreativeStudio.Model
{
    public enum ColorPopHintText
    {
        First,
        Panning,
        AddFlooding,
        RemoveFlooding,
        EditMask
    }
}
