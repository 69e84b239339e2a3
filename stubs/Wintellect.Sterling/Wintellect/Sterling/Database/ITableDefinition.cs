// Replaces Sterling's ITableDefinition: a table of one type and the key that each of its objects is saved under.
using System;

namespace Wintellect.Sterling.Database
{
    public interface ITableDefinition
    {
        Type TableType { get; }

        object FetchKey(object instance);
    }
}
