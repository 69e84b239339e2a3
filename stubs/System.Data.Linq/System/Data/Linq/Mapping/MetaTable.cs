// Replaces LINQ to SQL's System.Data.Linq.Mapping.MetaTable: one mapped table.
namespace System.Data.Linq.Mapping
{
    public sealed class MetaTable
    {
        internal MetaTable(MetaType rowType)
        {
            RowType = rowType;
        }

        public MetaType RowType { get; private set; }

        public string TableName
        {
            get { return EntityMapping.For(RowType.Type).TableName; }
        }
    }
}
