// Replaces LINQ to SQL's System.Data.Linq.Mapping.TableAttribute: marks a class whose rows a DataContext keeps.
using System;

namespace System.Data.Linq.Mapping
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class TableAttribute : Attribute
    {
        public string Name { get; set; }
    }
}
