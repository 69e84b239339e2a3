/*
 * An entry in an autocomplete list, with display and filter text, an id, a sort rank, and a way to
 * clone itself.
 */
namespace Raldavan.Common.Text
{
    public interface IAutoCompleteItem
    {
        string DisplayText { get; }
        string FilterText { get; set; }
        string Id { get; }
        int OrderRank { get; }

        IAutoCompleteItem Clone();
    }
}
