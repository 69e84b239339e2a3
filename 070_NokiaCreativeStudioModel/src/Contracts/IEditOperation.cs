/*
 * An editing step that can be undone and redone against an editing context and can serialize
 * itself to a string.
 */
namespace Nokia.CreativeStudio.Model.Contracts
{
    public interface IEditOperation
    {
        bool CanUndo();

        bool Undo(IEditingContext context);

        bool CanRedo();

        bool Redo(IEditingContext context);

        string Serialize();
    }
}
