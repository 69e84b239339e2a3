// Part of the LINQ to SQL replacement: what a DataContext asks of each of its tables when it submits.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace System.Data.Linq
{
    internal interface ITrackedTable
    {
        void CollectChanges(List<object> inserts, List<object> deletes, List<object> updates);

        /// <summary>Writes this table's pending inserts, updates and deletes into the stored document.</summary>
        void Apply(JsonObject document);

        /// <summary>After the document was saved: the pending changes become the tracked state.</summary>
        void AcceptChanges();

        void Forget();
    }
}
