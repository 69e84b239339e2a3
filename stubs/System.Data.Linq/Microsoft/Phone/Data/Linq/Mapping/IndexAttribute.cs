// Replaces the phone's Microsoft.Phone.Data.Linq.Mapping.IndexAttribute: declares an index on a table's columns
// (kept as a declaration; rows are searched in memory).
using System;

namespace Microsoft.Phone.Data.Linq.Mapping
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IndexAttribute : Attribute
    {
        public string Name { get; set; }
        public string Columns { get; set; }
        public bool IsUnique { get; set; }
    }
}
