// Replaces LINQ to SQL's System.Data.Linq.Mapping.UpdateCheck.
namespace System.Data.Linq.Mapping
{
    public enum UpdateCheck
    {
        Always,
        Never,
        WhenChanged
    }
}
