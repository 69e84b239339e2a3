/*
 * Whether a save writes a copy or replaces the original.
 */
namespace Nokia.CreativeStudio.Model.Contracts
{
    public enum SavingMode
    {
        SaveAsCopy,
        Replace        
    }
}
