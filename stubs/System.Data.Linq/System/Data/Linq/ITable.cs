// Replaces LINQ to SQL's System.Data.Linq.ITable: a table whose row type is known only at run time.
using System.Collections;
using System.Linq;

namespace System.Data.Linq
{
    public interface ITable : IQueryable
    {
        DataContext Context { get; }

        void InsertOnSubmit(object entity);

        void DeleteOnSubmit(object entity);

        void Attach(object entity);
    }
}
