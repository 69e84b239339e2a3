// Replaces LINQ to SQL's System.Data.Linq.EntityRef<TEntity>: the "one" side of an association, held as a
// plain reference.
namespace System.Data.Linq
{
    public struct EntityRef<TEntity> where TEntity : class
    {
        private TEntity _entity;
        private bool _assigned;

        public EntityRef(TEntity entity)
        {
            _entity = entity;
            _assigned = true;
        }

        public TEntity Entity
        {
            get { return _entity; }
            set
            {
                _entity = value;
                _assigned = true;
            }
        }

        public bool HasLoadedOrAssignedValue
        {
            get { return _assigned; }
        }
    }
}
