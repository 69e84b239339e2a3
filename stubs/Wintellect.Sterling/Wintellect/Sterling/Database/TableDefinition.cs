// Replaces Sterling's table definition: the key function of a table.
using System;

namespace Wintellect.Sterling.Database
{
    internal sealed class TableDefinition<T, TKey> : ITableDefinition where T : class, new()
    {
        private readonly Func<T, TKey> _keyFunction;

        public TableDefinition(Func<T, TKey> keyFunction)
        {
            _keyFunction = keyFunction;
        }

        public Type TableType
        {
            get { return typeof(T); }
        }

        public object FetchKey(object instance)
        {
            return _keyFunction((T)instance);
        }
    }
}
