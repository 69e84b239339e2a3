// Replaces LINQ to SQL's System.Data.Linq.Mapping.ColumnAttribute: marks a field or property kept in a row.
using System;

namespace System.Data.Linq.Mapping
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ColumnAttribute : Attribute
    {
        public ColumnAttribute()
        {
            CanBeNull = true;
        }

        public string Name { get; set; }
        public string Storage { get; set; }
        public string DbType { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool IsDbGenerated { get; set; }
        public bool IsVersion { get; set; }
        public bool CanBeNull { get; set; }
        public AutoSync AutoSync { get; set; }
        public UpdateCheck UpdateCheck { get; set; }
    }
}
