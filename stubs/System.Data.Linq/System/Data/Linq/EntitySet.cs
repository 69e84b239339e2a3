// Replaces LINQ to SQL's System.Data.Linq.EntitySet<TEntity>: the "many" side of an association, held as a
// plain list that calls the owner's attach/detach callbacks as entities are added and removed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Data.Linq
{
    public sealed class EntitySet<TEntity> : IList<TEntity>, IList where TEntity : class
    {
        private readonly List<TEntity> _items = new List<TEntity>();
        private readonly Action<TEntity> _onAdd;
        private readonly Action<TEntity> _onRemove;

        public EntitySet()
        {
        }

        public EntitySet(Action<TEntity> onAdd, Action<TEntity> onRemove)
        {
            _onAdd = onAdd;
            _onRemove = onRemove;
        }

        public bool HasLoadedOrAssignedValues
        {
            get { return _items.Count > 0; }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        public TEntity this[int index]
        {
            get { return _items[index]; }
            set
            {
                var old = _items[index];
                if (_onRemove != null)
                {
                    _onRemove(old);
                }
                _items[index] = value;
                if (_onAdd != null)
                {
                    _onAdd(value);
                }
            }
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { this[index] = (TEntity)value; }
        }

        /// <summary>Replaces the contents with the given entities.</summary>
        public void Assign(IEnumerable<TEntity> entitySource)
        {
            var source = entitySource == null ? new List<TEntity>() : entitySource.ToList();
            Clear();
            foreach (var entity in source)
            {
                Add(entity);
            }
        }

        public void Add(TEntity entity)
        {
            if (entity == null || _items.Contains(entity))
            {
                return;
            }
            _items.Add(entity);
            if (_onAdd != null)
            {
                _onAdd(entity);
            }
        }

        public void Insert(int index, TEntity entity)
        {
            if (entity == null || _items.Contains(entity))
            {
                return;
            }
            _items.Insert(index, entity);
            if (_onAdd != null)
            {
                _onAdd(entity);
            }
        }

        public bool Remove(TEntity entity)
        {
            if (!_items.Remove(entity))
            {
                return false;
            }
            if (_onRemove != null)
            {
                _onRemove(entity);
            }
            return true;
        }

        public void RemoveAt(int index)
        {
            Remove(_items[index]);
        }

        public void Clear()
        {
            foreach (var entity in _items.ToList())
            {
                Remove(entity);
            }
        }

        public bool Contains(TEntity entity)
        {
            return _items.Contains(entity);
        }

        public int IndexOf(TEntity entity)
        {
            return _items.IndexOf(entity);
        }

        public void CopyTo(TEntity[] array, int arrayIndex)
        {
            _items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<TEntity> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        int IList.Add(object value)
        {
            Add((TEntity)value);
            return IndexOf((TEntity)value);
        }

        bool IList.Contains(object value)
        {
            return Contains(value as TEntity);
        }

        int IList.IndexOf(object value)
        {
            return IndexOf(value as TEntity);
        }

        void IList.Insert(int index, object value)
        {
            Insert(index, (TEntity)value);
        }

        void IList.Remove(object value)
        {
            Remove(value as TEntity);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)_items).CopyTo(array, index);
        }
    }
}
