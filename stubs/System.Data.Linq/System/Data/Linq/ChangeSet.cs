// Replaces LINQ to SQL's System.Data.Linq.ChangeSet: the entities a SubmitChanges would insert, update and delete.
using System.Collections.Generic;

namespace System.Data.Linq
{
    public sealed class ChangeSet
    {
        internal ChangeSet(IList<object> inserts, IList<object> deletes, IList<object> updates)
        {
            Inserts = inserts;
            Deletes = deletes;
            Updates = updates;
        }

        public IList<object> Inserts { get; private set; }

        public IList<object> Deletes { get; private set; }

        public IList<object> Updates { get; private set; }

        public override string ToString()
        {
            return "{Inserts: " + Inserts.Count + ", Deletes: " + Deletes.Count + ", Updates: " + Updates.Count + "}";
        }
    }
}
