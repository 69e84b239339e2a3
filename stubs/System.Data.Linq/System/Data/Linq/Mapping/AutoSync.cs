// Replaces LINQ to SQL's System.Data.Linq.Mapping.AutoSync.
namespace System.Data.Linq.Mapping
{
    public enum AutoSync
    {
        Default,
        Always,
        Never,
        OnInsert,
        OnUpdate
    }
}
