// Replaces LINQ to SQL's System.Data.Linq.Mapping.AssociationAttribute: a relation between two tables by key members.
using System;

namespace System.Data.Linq.Mapping
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class AssociationAttribute : Attribute
    {
        public string Name { get; set; }
        public string Storage { get; set; }
        public string ThisKey { get; set; }
        public string OtherKey { get; set; }
        public bool IsForeignKey { get; set; }
        public bool IsUnique { get; set; }
        public string DeleteRule { get; set; }
    }
}
