// Replaces LINQ to SQL's System.Data.Linq.Table<TEntity>: the rows of one mapped class in a DataContext's
// database. Queries run with LINQ over the stored rows; each stored row is one object per context (identity
// map), so changes made to it are found by comparing it with the values it was read with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json.Nodes;

namespace System.Data.Linq
{
    public sealed class Table<TEntity> : IQueryable<TEntity>, IOrderedQueryable<TEntity>, ITable, ITrackedTable where TEntity : class
    {
        private readonly DataContext _context;
        private readonly EntityMapping _mapping = EntityMapping.For(typeof(TEntity));
        private readonly Dictionary<string, TEntity> _byKey = new Dictionary<string, TEntity>();
        private readonly Dictionary<TEntity, JsonObject> _original = new Dictionary<TEntity, JsonObject>(ReferenceEqualityComparer.Instance);
        private readonly List<TEntity> _inserts = new List<TEntity>();
        private readonly List<TEntity> _deletes = new List<TEntity>();

        internal Table(DataContext context)
        {
            _context = context;
        }

        public DataContext Context
        {
            get { return _context; }
        }

        public Type ElementType
        {
            get { return typeof(TEntity); }
        }

        /// <summary>Queries run with LINQ to Objects over the rows stored when they are enumerated.</summary>
        public Expression Expression
        {
            get { return Expression.Constant(new EnumerableQuery<TEntity>(Rows())); }
        }

        public IQueryProvider Provider
        {
            get { return new EnumerableQuery<TEntity>(Rows()); }
        }

        public IEnumerator<TEntity> GetEnumerator()
        {
            return Load().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void InsertOnSubmit(TEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }
            if (_deletes.Remove(entity))
            {
                return;
            }
            if (!_inserts.Contains(entity) && !_original.ContainsKey(entity))
            {
                _inserts.Add(entity);
            }
        }

        public void InsertAllOnSubmit<TSubEntity>(IEnumerable<TSubEntity> entities) where TSubEntity : TEntity
        {
            foreach (var entity in entities.ToList())
            {
                InsertOnSubmit(entity);
            }
        }

        public void DeleteOnSubmit(TEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }
            if (_inserts.Remove(entity))
            {
                return;
            }
            if (!_original.ContainsKey(entity))
            {
                throw new InvalidOperationException("Cannot remove an entity that has not been attached.");
            }
            if (!_deletes.Contains(entity))
            {
                _deletes.Add(entity);
            }
        }

        public void DeleteAllOnSubmit<TSubEntity>(IEnumerable<TSubEntity> entities) where TSubEntity : TEntity
        {
            foreach (var entity in entities.ToList())
            {
                DeleteOnSubmit(entity);
            }
        }

        /// <summary>Tracks an entity read elsewhere as an unchanged stored row of this context.</summary>
        public void Attach(TEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }
            if (_original.ContainsKey(entity))
            {
                return;
            }
            var row = _mapping.ToRow(entity);
            string key = _mapping.KeyOf(row);
            if (_byKey.ContainsKey(key))
            {
                throw new InvalidOperationException("Cannot attach an entity with a key that is already in use.");
            }
            _byKey[key] = entity;
            _original[entity] = row;
        }

        void ITable.InsertOnSubmit(object entity)
        {
            InsertOnSubmit((TEntity)entity);
        }

        void ITable.DeleteOnSubmit(object entity)
        {
            DeleteOnSubmit((TEntity)entity);
        }

        void ITable.Attach(object entity)
        {
            Attach((TEntity)entity);
        }

        private IEnumerable<TEntity> Rows()
        {
            foreach (var entity in Load())
            {
                yield return entity;
            }
        }

        /// <summary>The stored rows, each as the object this context already holds for its key, else a new one.</summary>
        private List<TEntity> Load()
        {
            JsonArray rows;
            lock (DatabaseFile.Sync)
            {
                rows = DatabaseFile.Rows(_context.File.Read(), _mapping.TableName);
            }
            var result = new List<TEntity>();
            foreach (JsonObject row in rows)
            {
                string key = _mapping.KeyOf(row);
                TEntity entity;
                if (!_byKey.TryGetValue(key, out entity))
                {
                    entity = (TEntity)_mapping.Create(row);
                    _byKey[key] = entity;
                    _original[entity] = _mapping.ToRow(entity);
                }
                result.Add(entity);
            }
            _context.WriteLog("SELECT " + _mapping.TableName + ": " + result.Count + " rows");
            return result;
        }

        private bool IsModified(TEntity entity, JsonObject original)
        {
            return !JsonNode.DeepEquals(_mapping.ToRow(entity), original);
        }

        void ITrackedTable.CollectChanges(List<object> inserts, List<object> deletes, List<object> updates)
        {
            inserts.AddRange(_inserts);
            deletes.AddRange(_deletes);
            updates.AddRange(_original.Where(p => !_deletes.Contains(p.Key) && IsModified(p.Key, p.Value)).Select(p => (object)p.Key));
        }

        void ITrackedTable.Apply(JsonObject document)
        {
            var rows = DatabaseFile.Rows(document, _mapping.TableName);
            foreach (var entity in _deletes)
            {
                rows.Remove(Stored(rows, _original[entity]));
            }
            foreach (var pair in _original.Where(p => !_deletes.Contains(p.Key) && IsModified(p.Key, p.Value)).ToList())
            {
                var stored = Stored(rows, pair.Value);
                var row = _mapping.ToRow(pair.Key);
                if (_mapping.Version != null)
                {
                    row[_mapping.Version.Name] = EntityMapping.NewVersion();
                    _mapping.Version.Write(pair.Key, row[_mapping.Version.Name]);
                }
                rows[rows.IndexOf(stored)] = row;
            }
            foreach (var entity in _inserts)
            {
                foreach (var key in _mapping.Keys.Where(k => k.IsIdentity))
                {
                    long next = rows.Select(r => r[key.Name] == null ? 0L : long.Parse(r[key.Name].ToJsonString())).DefaultIfEmpty(0L).Max() + 1;
                    key.Write(entity, JsonValue.Create(next));
                }
                if (_mapping.Version != null)
                {
                    _mapping.Version.Write(entity, EntityMapping.NewVersion());
                }
                var row = _mapping.ToRow(entity);
                string rowKey = _mapping.KeyOf(row);
                if (rows.Any(r => _mapping.KeyOf((JsonObject)r) == rowKey))
                {
                    throw new InvalidOperationException("Cannot add an entity with a key that is already in use: " + rowKey);
                }
                rows.Add(row);
            }
        }

        /// <summary>The stored row an entity was read as; it must still hold the values (or the version) read.</summary>
        private JsonNode Stored(JsonArray rows, JsonObject original)
        {
            string key = _mapping.KeyOf(original);
            var stored = rows.FirstOrDefault(r => _mapping.KeyOf((JsonObject)r) == key);
            bool unchanged = stored != null && (_mapping.Version != null
                ? JsonNode.DeepEquals(stored[_mapping.Version.Name], original[_mapping.Version.Name])
                : JsonNode.DeepEquals(_mapping.ToRow(_mapping.Create((JsonObject)stored)), original));
            if (!unchanged)
            {
                throw new ChangeConflictException("Row not found or changed: " + _mapping.TableName + " " + key);
            }
            return stored;
        }

        void ITrackedTable.AcceptChanges()
        {
            foreach (var entity in _deletes)
            {
                _byKey.Remove(_mapping.KeyOf(_original[entity]));
                _original.Remove(entity);
            }
            foreach (var entity in _original.Keys.Concat(_inserts).ToList())
            {
                if (_original.ContainsKey(entity))
                {
                    _byKey.Remove(_mapping.KeyOf(_original[entity]));
                }
                var row = _mapping.ToRow(entity);
                _original[entity] = row;
                _byKey[_mapping.KeyOf(row)] = entity;
            }
            _inserts.Clear();
            _deletes.Clear();
        }

        void ITrackedTable.Forget()
        {
            _byKey.Clear();
            _original.Clear();
            _inserts.Clear();
            _deletes.Clear();
        }
    }
}
