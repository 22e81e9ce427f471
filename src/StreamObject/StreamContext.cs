/*
 * Data access over SQLite. StreamContext wraps one open connection and an optional transaction,
 * builds commands whose values bind as @p0, @p1 and so on, and maps entity classes to tables by
 * reflection. An entity's table is its class name without a trailing Entity, and its columns are
 * its public writable properties not declared on EntityObject. Its key columns are read from the
 * table's SQLite schema on every call. Retrieve turns a CriteriaRetrieve into a SELECT with where,
 * order and limit, and the Verified flag set by reads and writes decides whether SaveChanges
 * inserts or updates.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Mono.Data.Sqlite;

namespace Dot.StreamObject
{
    public class EntityObject
    {
        /// <summary>
        /// True once the object matches a stored row. Reads and saves set it; deletes and unmatched
        /// key lookups clear it.
        /// </summary>
        public bool Verified { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class AttributeMapping : Attribute
    {
        private string _Name;

        public string TableName { get; set; }

        public string ColumnName { get; set; }

        public string Name
        {
            // Falls back to ColumnName until a Name is set; setting null restores the fallback.
            get { return _Name ?? ColumnName; }
            set { _Name = value; }
        }
    }

    /// <summary>One connection to the database named in Web.config; Writeable = true works in a transaction.</summary>
    public class StreamContext
    {
        /// <summary>
        /// Read once for all instances.
        /// </summary>
        private static readonly ConnectionStringSettingsCollection _ConnectionStrings = ConfigurationManager.ConnectionStrings;
        private SqliteConnection _Connection;
        private SqliteTransaction _Transaction;

        public StreamContext(string dbName)
        {
            ConnectionStringSettings _Setting = _ConnectionStrings[dbName];
            // A name not found among the connection strings is used as the data source itself, so
            // 'app.db' gives 'Data Source=app.db'.
            _Connection = new SqliteConnection(_Setting != null ? _Setting.ConnectionString : "Data Source=" + dbName);
            _Connection.Open();
            // Waits up to 5000 ms for a lock held by another connection instead of failing at
            // once.
            Command("PRAGMA busy_timeout = 5000").ExecuteNonQuery();
        }

        public bool Writeable
        {
            get { return _Transaction != null; }
            set
            {
                // Setting true starts a transaction only when none is open. Setting false does
                // nothing, so a transaction ends only through RollBack or Close.
                if (value && _Transaction == null)
                    _Transaction = _Connection.BeginTransaction();
            }
        }

        public void Commit()
        {
            if (_Transaction == null)
                return;
            _Transaction.Commit();
            // A new transaction begins right after each commit, so the context stays writeable
            // until RollBack or Close.
            _Transaction = _Connection.BeginTransaction();
        }

        public void RollBack()
        {
            if (_Transaction == null)
                return;
            _Transaction.Rollback();
            // After a rollback the context is no longer writeable; setting Writeable to true
            // resumes.
            _Transaction = null;
        }

        public void Close()
        {
            // Disposing an uncommitted transaction discards its changes, so Commit comes before
            // Close to keep them.
            if (_Transaction != null)
                _Transaction.Dispose();
            _Transaction = null;
            _Connection.Close();
        }

        /// <summary>A command on this connection and its transaction; the values become @p0, @p1, ...</summary>
        public IDbCommand Command(string sql, params object[] values)
        {
            SqliteCommand _Command = _Connection.CreateCommand();
            _Command.CommandText = sql;
            // Commands join the open transaction, if there is one, so their writes commit or roll
            // back with it.
            _Command.Transaction = _Transaction;
            for (int i = 0; i < values.Length; i++)
                _Command.Parameters.AddWithValue("@p" + i, values[i]);
            return _Command;
        }

        public List<EntityObject> RetrieveEntitys(CriteriaRetrieve criteria)
        {
            return Retrieve(criteria).Cast<EntityObject>().ToList();
        }

        public List<T> RetrieveEntitys<T>(CriteriaRetrieve criteria) where T : EntityObject
        {
            return Retrieve(criteria).Cast<T>().ToList();
        }

        public EntityObject RetrieveEntity(CriteriaRetrieve criteria)
        {
            // Sets Top on the caller's own criteria object, so the limit stays on it for later
            // use.
            criteria.Top = 1;
            return Retrieve(criteria).FirstOrDefault();
        }

        /// <summary>Loads the entity by its key values; Verified tells whether the row was there.</summary>
        public void RetrieveEntity(EntityObject entity)
        {
            CriteriaRetrieve _Criteria = new CriteriaRetrieve(entity.GetType());
            Condition _Condition = _Criteria.NewCondition();
            // Adds one equality term for each key column, using the entity's current values. A
            // table with no key adds no terms, and the first row read is taken.
            foreach (PropertyInfo _Key in Keys(entity.GetType()))
                _Condition.Equals(_Key.Name, _Key.GetValue(entity));
            EntityObject _Found = RetrieveEntity(_Criteria);
            entity.Verified = false;
            if (_Found == null)
                return;
            // Copies every column from the found row into this same object, so references to it
            // elsewhere see the loaded values.
            foreach (PropertyInfo _Column in Columns(entity.GetType()))
                _Column.SetValue(entity, _Column.GetValue(_Found));
            entity.Verified = true;
        }

        /// <summary>Inserts a new entity, or updates a Verified one by its key.</summary>
        public void SaveChanges(EntityObject entity)
        {
            List<PropertyInfo> _Columns = Columns(entity.GetType());
            // DateTime values are stored as invariant 'yyyy-MM-dd HH:mm:ss' text, and
            // DateTime.MinValue is stored as NULL.
            List<object> _Values = _Columns.Select(c => ToDb(c.GetValue(entity))).ToList();
            string _Sql;
            if (entity.Verified)
            {
                List<PropertyInfo> _Keys = Keys(entity.GetType());
                // Key values bind after the columns: with three columns and one key, SET uses @p0
                // to @p2 and WHERE uses @p3. Key properties also appear in SET and are written
                // with their current values.
                _Sql = "UPDATE " + Table(entity.GetType()) + " SET "
                    + string.Join(", ", _Columns.Select((c, i) => c.Name + " = @p" + i))
                    + " WHERE " + string.Join(" AND ", _Keys.Select((k, i) => k.Name + " = @p" + (_Columns.Count + i)));
                _Values.AddRange(_Keys.Select(k => k.GetValue(entity)));
            }
            else
            {
                _Sql = "INSERT INTO " + Table(entity.GetType()) + " (" + string.Join(", ", _Columns.Select(c => c.Name))
                    + ") VALUES (" + string.Join(", ", _Columns.Select((c, i) => "@p" + i)) + ")";
            }
            Command(_Sql, _Values.ToArray()).ExecuteNonQuery();
            // Marked Verified after an insert, so the next save updates.
            entity.Verified = true;
        }

        public void DeleteEntity(EntityObject entity)
        {
            List<PropertyInfo> _Keys = Keys(entity.GetType());
            // Deletes by the key values alone; the other properties are ignored.
            Command("DELETE FROM " + Table(entity.GetType()) + " WHERE " + string.Join(" AND ", _Keys.Select((k, i) => k.Name + " = @p" + i)),
                _Keys.Select(k => k.GetValue(entity)).ToArray()).ExecuteNonQuery();
            entity.Verified = false;
        }

        private List<EntityObject> Retrieve(CriteriaRetrieve criteria)
        {
            List<object> _Values = new List<object>();
            List<PropertyInfo> _Columns = Columns(criteria.EntityType);
            // The condition tree adds its values while building the where text, so the @p numbers
            // follow term order.
            string _Where = criteria.Root.Sql(_Values);
            string _Sql = "SELECT " + string.Join(", ", _Columns.Select(c => c.Name)) + " FROM " + Table(criteria.EntityType)
                + (_Where == "" ? "" : " WHERE " + _Where)
                + (criteria.Orders.Count == 0 ? "" : " ORDER BY " + string.Join(", ", criteria.Orders))
                + (criteria.Top > 0 ? " LIMIT " + criteria.Top : "");
            List<EntityObject> _Entitys = new List<EntityObject>();
            using (IDataReader _Reader = Command(_Sql, _Values.ToArray()).ExecuteReader())
            {
                while (_Reader.Read())
                {
                    // Each row becomes a new EntityType instance through its public parameterless
                    // constructor. Values are read by position, which matches the SELECT list
                    // because both come from the same _Columns list.
                    EntityObject _Entity = (EntityObject)Activator.CreateInstance(criteria.EntityType);
                    for (int i = 0; i < _Columns.Count; i++)
                        _Columns[i].SetValue(_Entity, FromDb(_Reader.GetValue(i), _Columns[i].PropertyType));
                    _Entity.Verified = true;
                    _Entitys.Add(_Entity);
                }
            }
            return _Entitys;
        }

        private static string Table(Type type)
        {
            // OrderEntity maps to table Order; a class without that suffix maps to its own name.
            return type.Name.EndsWith("Entity") ? type.Name.Substring(0, type.Name.Length - 6) : type.Name;
        }

        private static List<PropertyInfo> Columns(Type type)
        {
            // Properties declared on EntityObject, such as Verified, are excluded, as are
            // read-only ones.
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.DeclaringType != typeof(EntityObject) && p.CanWrite).ToList();
        }

        private List<PropertyInfo> Keys(Type type)
        {
            HashSet<string> _Keys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (IDataReader _Reader = Command("SELECT name FROM pragma_table_info(@p0) WHERE pk > 0", Table(type)).ExecuteReader())
                while (_Reader.Read())
                    _Keys.Add(_Reader.GetString(0));
            return Columns(type).Where(c => _Keys.Contains(c.Name)).ToList();
        }

        private static object ToDb(object value)
        {
            if (value is DateTime)
                return (DateTime)value == DateTime.MinValue ? null : ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            return value;
        }

        private static object FromDb(object value, Type type)
        {
            if (type == typeof(DateTime))
                return value is DBNull ? DateTime.MinValue : value is DateTime ? value : DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);
            if (type == typeof(string))
                return value is DBNull ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
            // Other NULLs become the type's default value, such as 0 for int.
            return value is DBNull ? Activator.CreateInstance(type) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
