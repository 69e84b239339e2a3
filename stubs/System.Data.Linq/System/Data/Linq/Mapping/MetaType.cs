// Replaces LINQ to SQL's System.Data.Linq.Mapping.MetaType: the row class of a table.
using System;

namespace System.Data.Linq.Mapping
{
    public sealed class MetaType
    {
        internal MetaType(Type type)
        {
            Type = type;
        }

        public Type Type { get; private set; }
    }
}
