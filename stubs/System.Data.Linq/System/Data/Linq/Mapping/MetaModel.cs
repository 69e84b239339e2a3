// Replaces LINQ to SQL's System.Data.Linq.Mapping.MetaModel: the tables a DataContext maps.
using System.Collections.Generic;
using System.Linq;

namespace System.Data.Linq.Mapping
{
    public sealed class MetaModel
    {
        private readonly DataContext _context;

        internal MetaModel(DataContext context)
        {
            _context = context;
        }

        public IEnumerable<MetaTable> GetTables()
        {
            return _context.TableTypes.Select(t => new MetaTable(new MetaType(t))).ToList();
        }
    }
}
