using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Telveren.Core.Logging;

namespace Telveren.Core.Data
{
    /// <summary>
    /// Loads and stores PersistentObjects in one database, registered under a name ("admin",
    /// "user", "app"). Each manager keeps one instance per stored row (identity map), so every
    /// Get of a row returns the same object until ClearCache.
    /// </summary>
    public class DataManager
    {
        /// <summary>One lock for every manager: references cross managers, and several threads load.</summary>
        private static readonly object sm_Lock = new object();

        private static Dictionary<string, DataManager> sm_Instances = new Dictionary<string, DataManager>();
        public static Dictionary<string, DataManager> Instances
        {
            get { return sm_Instances; }
            set { sm_Instances = value; }
        }

        /// <summary>The manager registered with isDefault; objects no manager created look up through it.</summary>
        internal static DataManager Default { get; private set; }

        /// <summary>
        /// The manager registered under the name, or null.
        /// </summary>
        public static DataManager GetInstance(string name)
        {
            DataManager dm = null;
            if (name != null && sm_Instances != null)
            {
                sm_Instances.TryGetValue(name, out dm);
            }
            return dm;
        }

        private ILogger m_Logger;
        private readonly Dictionary<Type, Dictionary<string, PersistentObject>> m_Cache = new Dictionary<Type, Dictionary<string, PersistentObject>>();

        public DataManager(string name, IDatabase db, ILogger logger, bool isDefault)
        {
            Name = name;
            Db = db;
            m_Logger = logger;
            Instances[name] = this;
            if (isDefault)
            {
                Default = this;
            }
        }

        public string Name { get; set; }

        /// <summary>The database; replacing it keeps the cached objects.</summary>
        public IDatabase Db { get; set; }

        public bool NeedsSDCard { get; set; }
        public bool NeedsUsbStick { get; set; }

        public override string ToString()
        {
            return Name;
        }

        #region Queries

        /// <summary>
        /// The object with the key, or null. The key is converted to the key property's type, so
        /// "1", 1 and 1L find the same object.
        /// </summary>
        public T Get<T>(object id)
        {
            return (T)(object)GetById(PersistentObject.GetPersistentType(typeof(T)), id);
        }

        public List<T> GetAll<T>()
        {
            return Select<T>(null, false);
        }

        /// <summary>
        /// The objects whose row matches the where-string (SQL over column names).
        /// </summary>
        public List<T> GetWhere<T>(string where)
        {
            return Select<T>(where, false);
        }

        /// <summary>
        /// As GetWhere; cached objects without unsaved changes take the values read.
        /// </summary>
        public List<T> GetWhereFast<T>(string where)
        {
            return Select<T>(where, true);
        }

        /// <summary>
        /// The first object whose row matches the where-string, or null.
        /// </summary>
        public T GetEntityWhere<T>(string where)
        {
            return Select<T>(where, false, " LIMIT 1").FirstOrDefault();
        }

        /// <summary>
        /// The first object the SELECT returns, or null.
        /// </summary>
        public T GetEntityByQuery<T>(string sql)
        {
            lock (sm_Lock)
            {
                var pt = PersistentObject.GetPersistentType(typeof(T));
                var table = Read(sql);
                return table.Rows.Count == 0 ? default(T) : (T)(object)Load(pt, table.Rows[0], false);
            }
        }

        /// <summary>
        /// The rows of T's table that match the where-string; ToList turns them into objects of
        /// this manager.
        /// </summary>
        public DataTable GetDataTable<T>(string where)
        {
            lock (sm_Lock)
            {
                var pt = PersistentObject.GetPersistentType(typeof(T));
                var table = Read(SelectSql(pt, where));
                table.ExtendedProperties["DataManager"] = this;
                return table;
            }
        }

        internal static List<T> Materialize<T>(DataTable table)
        {
            var dm = table.ExtendedProperties["DataManager"] as DataManager ?? Default;
            lock (sm_Lock)
            {
                var pt = PersistentObject.GetPersistentType(typeof(T));
                var result = new List<T>();
                foreach (DataRow row in table.Rows)
                {
                    result.Add((T)(object)dm.Load(pt, row, true));
                }
                return result;
            }
        }

        private List<T> Select<T>(string where, bool takeValues, string limit = "")
        {
            lock (sm_Lock)
            {
                var pt = PersistentObject.GetPersistentType(typeof(T));
                var result = new List<T>();
                foreach (DataRow row in Read(SelectSql(pt, where) + limit).Rows)
                {
                    result.Add((T)(object)Load(pt, row, takeValues));
                }
                return result;
            }
        }

        private string SelectSql(PersistentType pt, string where)
        {
            string sql = "SELECT * FROM " + Db.QuoteField(pt.TableName);
            if (!string.IsNullOrEmpty(where))
            {
                sql += " WHERE " + where;
            }
            if (pt.KeyProperties.Count > 0)
            {
                sql += " ORDER BY " + pt.OrderBy(Db);
            }
            return sql;
        }

        internal PersistentObject GetById(PersistentType pt, object id)
        {
            if (id == null || id is DBNull || pt.KeyProperties.Count != 1)
            {
                return null;
            }
            var keyProp = pt.KeyProperties[0];
            object key;
            try
            {
                key = ChangeType(id, pt.KeyType(keyProp));
            }
            catch (Exception)
            {
                return null;
            }
            if (key == null)
            {
                return null;
            }
            lock (sm_Lock)
            {
                var cached = FromCache(pt.Type, PersistentObject.Literal(key));
                if (cached != null)
                {
                    return cached;
                }
                var table = Read(SelectSql(pt, Db.QuoteField(pt.ColumnName(keyProp)) + " = @p0"), key);
                return table.Rows.Count == 0 ? null : Load(pt, table.Rows[0], false);
            }
        }

        #endregion

        #region Create, copy

        /// <summary>
        /// A new object of this manager, not yet stored; its lists are empty.
        /// </summary>
        public T Create<T>()
        {
            var obj = (PersistentObject)Activator.CreateInstance(typeof(T), true);
            obj.m_DataManager = this;
            obj.IsPersistent = false;
            foreach (var p in obj.PersistentType.DbLists.Keys)
            {
                if (p.CanWrite && p.GetValue(obj, null) == null)
                {
                    p.SetValue(obj, Activator.CreateInstance(p.PropertyType), null);
                }
            }
            return (T)(object)obj;
        }

        /// <summary>
        /// A new unsaved object of this manager with the columns (except keys and read-only ones)
        /// and the references of source.
        /// </summary>
        public T Copy<T>(T source)
        {
            var target = Create<T>();
            CopyValues(source, target);
            return target;
        }

        /// <summary>
        /// Copies the columns (except keys and read-only ones) and the references of template into
        /// target and returns target.
        /// </summary>
        public T CopyValues<T>(T template, T target)
        {
            var src = (PersistentObject)(object)template;
            var dst = (PersistentObject)(object)target;
            var pt = src.PersistentType;
            foreach (var kv in pt.DbColumns)
            {
                if (!kv.Value.IsPrimaryKey && !kv.Value.IsGeneratedKey && !kv.Value.ReadOnly && kv.Key.CanWrite)
                {
                    kv.Key.SetValue(dst, kv.Key.GetValue(src, null), null);
                }
            }
            foreach (var kv in pt.DbReferences)
            {
                if (!kv.Value.IsPrimaryKey && kv.Key.CanWrite)
                {
                    var value = kv.Key.GetValue(src, null);
                    kv.Key.SetValue(dst, value, null);
                    if (value == null)
                    {
                        dst.m_SetReferences.Remove(kv.Key);
                        dst.m_ForeignKeys[kv.Key] = src.ForeignKey(kv.Key);
                    }
                }
            }
            return target;
        }

        #endregion

        #region Save, update, delete

        /// <summary>
        /// Writes the row of the object, without references or lists.
        /// </summary>
        public void Update(IPersistent obj)
        {
            var po = (PersistentObject)obj;
            po.m_DataManager = po.m_DataManager ?? this;
            po.DataManager.SaveObject(po, 0);
        }

        public void Delete(PersistentObject obj)
        {
            obj.Delete();
        }

        internal void SaveObject(PersistentObject obj, int depth)
        {
            lock (sm_Lock)
            {
                var pt = obj.PersistentType;
                if (depth > 0)
                {
                    foreach (var kv in pt.DbReferences)
                    {
                        var target = kv.Value.AutoSave ? kv.Key.GetValue(obj, null) as PersistentObject : null;
                        if (target != null)
                        {
                            if (target.m_DataManager == null)
                            {
                                target.m_DataManager = string.IsNullOrEmpty(kv.Value.DataManager) ? this : GetInstance(kv.Value.DataManager);
                            }
                            if (target.IsDirty)
                            {
                                target.Save(depth - 1);
                            }
                        }
                    }
                }

                WriteRow(obj, pt);

                if (depth > 0)
                {
                    foreach (var kv in pt.DbLists)
                    {
                        var list = kv.Value.AutoSave ? kv.Key.GetValue(obj, null) as IList : null;
                        if (list == null)
                        {
                            continue;
                        }
                        var childType = PersistentObject.GetPersistentType(ElementType(kv.Key));
                        object ownerValue = obj.ColumnValue(kv.Value.MyField);
                        if (kv.Value.AutoDelete)
                        {
                            // the list replaces the stored children
                            Execute("DELETE FROM " + Db.QuoteField(childType.TableName) + " WHERE " + Db.QuoteField(kv.Value.ToField) + " = @p0", ownerValue);
                            RemoveFromCache(childType.Type, o => Equals(Literal(o.ColumnValue(kv.Value.ToField)), Literal(ownerValue)));
                        }
                        foreach (PersistentObject child in list.Cast<PersistentObject>().ToList())
                        {
                            if (child == null) continue;
                            if (kv.Value.AutoDelete)
                            {
                                child.IsPersistent = false;
                            }
                            SetOwner(child, childType, kv.Value.ToField, obj, ownerValue);
                            if (child.m_DataManager == null)
                            {
                                child.m_DataManager = this;
                            }
                            child.Save(depth - 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Points the child's ToField column at the owner: through its reference when that is
        /// empty, else through the column.
        /// </summary>
        private static void SetOwner(PersistentObject child, PersistentType childType, string toField, PersistentObject owner, object ownerValue)
        {
            var refProp = childType.ReferenceProperty(toField);
            if (refProp != null)
            {
                if (refProp.GetValue(child, null) == null && refProp.PropertyType.IsInstanceOfType(owner) && refProp.CanWrite)
                {
                    refProp.SetValue(child, owner, null);
                }
                return;
            }
            var colProp = childType.ColumnProperty(toField);
            if (colProp != null && colProp.CanWrite)
            {
                colProp.SetValue(child, ChangeType(ownerValue, colProp.PropertyType), null);
            }
        }

        private void WriteRow(PersistentObject obj, PersistentType pt)
        {
            var names = new List<string>();
            var values = new List<object>();
            var keyNames = new List<string>();
            var keyValues = new List<object>();
            var refValues = new Dictionary<PropertyInfo, object>();
            bool insert = !obj.IsPersistent;
            bool generate = false;

            foreach (var kv in pt.DbColumns)
            {
                var value = kv.Key.GetValue(obj, null);
                var name = pt.ColumnName(kv.Key);
                if (kv.Value.IsPrimaryKey)
                {
                    keyNames.Add(name);
                    keyValues.Add(value);
                }
                if (insert)
                {
                    if (kv.Key == pt.GeneratedKey && (value == null || Convert.ToInt64(value, CultureInfo.InvariantCulture) == 0))
                    {
                        generate = true;
                        continue;
                    }
                    names.Add(name);
                    values.Add(value);
                }
                else if (!kv.Value.IsPrimaryKey && !kv.Value.ReadOnly)
                {
                    names.Add(name);
                    values.Add(value);
                }
            }
            foreach (var kv in pt.DbReferences)
            {
                var value = obj.ForeignKey(kv.Key);
                refValues[kv.Key] = value;
                if (kv.Value.IsPrimaryKey)
                {
                    keyNames.Add(kv.Value.MyField);
                    keyValues.Add(value);
                }
                if (insert || !kv.Value.IsPrimaryKey)
                {
                    names.Add(kv.Value.MyField);
                    values.Add(value);
                }
            }

            if (insert)
            {
                var sql = "INSERT INTO " + Db.QuoteField(pt.TableName) + " (" + string.Join(", ", names.Select(n => Db.QuoteField(n)).ToArray()) + ") VALUES (" + string.Join(", ", names.Select((n, i) => "@p" + i).ToArray()) + ")";
                if (names.Count == 0)
                {
                    sql = "INSERT INTO " + Db.QuoteField(pt.TableName) + " DEFAULT VALUES";
                }
                Execute(sql, values.ToArray());
                if (generate)
                {
                    var id = Scalar("SELECT last_insert_rowid()");
                    pt.GeneratedKey.SetValue(obj, ChangeType(id, pt.GeneratedKey.PropertyType), null);
                }
            }
            else if (names.Count > 0)
            {
                if (keyNames.Count == 0)
                {
                    throw new TelverenDatabaseException("No primary key for " + pt.TableName);
                }
                var all = values.Concat(keyValues).ToArray();
                var sql = "UPDATE " + Db.QuoteField(pt.TableName) + " SET " + string.Join(", ", names.Select((n, i) => Db.QuoteField(n) + " = @p" + i).ToArray()) + " WHERE " + string.Join(" AND ", keyNames.Select((n, i) => Db.QuoteField(n) + " = @p" + (names.Count + i)).ToArray());
                Execute(sql, all);
            }

            foreach (var kv in refValues)
            {
                obj.m_ForeignKeys[kv.Key] = kv.Value;
                if (kv.Key.GetValue(obj, null) != null) obj.m_SetReferences.Add(kv.Key);
                else obj.m_SetReferences.Remove(kv.Key);
            }
            obj.IsPersistent = true;
            obj.MarkClean();
            if (obj.IsInitialized)
            {
                ToCache(obj);
            }
        }

        internal void DeleteObject(PersistentObject obj)
        {
            lock (sm_Lock)
            {
                var pt = obj.PersistentType;
                foreach (var kv in pt.DbLists)
                {
                    if (kv.Value.AutoDelete)
                    {
                        var childType = PersistentObject.GetPersistentType(ElementType(kv.Key));
                        var ownerValue = obj.ColumnValue(kv.Value.MyField);
                        Execute("DELETE FROM " + Db.QuoteField(childType.TableName) + " WHERE " + Db.QuoteField(kv.Value.ToField) + " = @p0", ownerValue);
                        RemoveFromCache(childType.Type, o => Equals(Literal(o.ColumnValue(kv.Value.ToField)), Literal(ownerValue)));
                    }
                }
                if (obj.IsPersistent)
                {
                    var keys = pt.KeyProperties;
                    Execute("DELETE FROM " + Db.QuoteField(pt.TableName) + " WHERE " + string.Join(" AND ", keys.Select((p, i) => Db.QuoteField(pt.ColumnName(p)) + " = @p" + i).ToArray()), keys.Select(p => obj.KeyValue(p)).ToArray());
                }
                RemoveFromCache(pt.Type, o => ReferenceEquals(o, obj));
                obj.IsPersistent = false;
            }
        }

        #endregion

        #region Loading and relations

        /// <summary>
        /// The cached object of the row, or a new one read from it with its AutoResolve references
        /// and lists loaded. takeValues copies the row into a cached object without unsaved changes.
        /// </summary>
        private PersistentObject Load(PersistentType pt, DataRow row, bool takeValues)
        {
            string key = pt.KeyProperties.Count > 0 ? KeyOf(pt, row) : null;
            var obj = key != null ? FromCache(pt.Type, key) : null;
            if (obj != null)
            {
                if (takeValues && !obj.IsDirty)
                {
                    ReadValues(obj, pt, row);
                    obj.MarkClean();
                }
                return obj;
            }

            obj = (PersistentObject)Activator.CreateInstance(pt.Type, true);
            obj.m_DataManager = this;
            ReadValues(obj, pt, row);
            obj.IsPersistent = true;
            if (key != null)
            {
                CacheFor(pt.Type)[key] = obj;
            }
            Resolve(obj, false);
            obj.MarkClean();
            return obj;
        }

        private static void ReadValues(PersistentObject obj, PersistentType pt, DataRow row)
        {
            var columns = row.Table.Columns;
            foreach (var p in pt.DbColumns.Keys)
            {
                var name = pt.ColumnName(p);
                if (columns.Contains(name) && p.CanWrite)
                {
                    p.SetValue(obj, ChangeType(row[name], p.PropertyType), null);
                }
            }
            foreach (var kv in pt.DbReferences)
            {
                if (columns.Contains(kv.Value.MyField))
                {
                    var value = row[kv.Value.MyField];
                    obj.m_ForeignKeys[kv.Key] = value is DBNull ? null : value;
                    if (kv.Key.GetValue(obj, null) == null)
                    {
                        obj.m_SetReferences.Remove(kv.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the empty references and lists, the AutoResolve ones or (all) every one, then runs
        /// AfterResolve.
        /// </summary>
        internal void Resolve(PersistentObject obj, bool all)
        {
            lock (sm_Lock)
            {
                var pt = obj.PersistentType;
                if (all)
                {
                    obj.Resolved = true;
                }
                foreach (var kv in pt.DbReferences)
                {
                    if ((all || kv.Value.AutoResolve) && kv.Key.CanWrite && kv.Key.GetValue(obj, null) == null)
                    {
                        object fk;
                        if (obj.m_SetReferences.Contains(kv.Key) || !obj.m_ForeignKeys.TryGetValue(kv.Key, out fk) || fk == null)
                        {
                            continue;
                        }
                        var dm = string.IsNullOrEmpty(kv.Value.DataManager) ? this : GetInstance(kv.Value.DataManager);
                        if (dm == null)
                        {
                            continue;
                        }
                        var target = dm.Find(PersistentObject.GetPersistentType(kv.Key.PropertyType), kv.Value.ToField, fk);
                        if (target != null)
                        {
                            kv.Key.SetValue(obj, target, null);
                            obj.m_SetReferences.Add(kv.Key);
                        }
                    }
                }
                foreach (var kv in pt.DbLists)
                {
                    if ((all || kv.Value.AutoResolve) && kv.Key.CanWrite && kv.Key.GetValue(obj, null) == null)
                    {
                        kv.Key.SetValue(obj, LoadList(obj, kv.Key, kv.Value), null);
                    }
                }
                obj.CallAfterResolve();
            }
        }

        /// <summary>The object whose toField column holds value.</summary>
        private PersistentObject Find(PersistentType pt, string toField, object value)
        {
            if (pt.KeyProperties.Count == 1 && string.Equals(pt.ColumnName(pt.KeyProperties[0]), toField, StringComparison.OrdinalIgnoreCase))
            {
                return GetById(pt, value);
            }
            var table = Read(SelectSql(pt, Db.QuoteField(toField) + " = @p0"), value);
            return table.Rows.Count == 0 ? null : Load(pt, table.Rows[0], false);
        }

        private IList LoadList(PersistentObject owner, PropertyInfo prop, DbList list)
        {
            var result = (IList)Activator.CreateInstance(prop.PropertyType);
            var childType = PersistentObject.GetPersistentType(ElementType(prop));
            var ownerValue = owner.ColumnValue(list.MyField);
            if (ownerValue != null)
            {
                foreach (DataRow row in Read(SelectSql(childType, Db.QuoteField(list.ToField) + " = @p0"), ownerValue).Rows)
                {
                    result.Add(Load(childType, row, false));
                }
            }
            return result;
        }

        internal void RefreshObject(PersistentObject obj)
        {
            lock (sm_Lock)
            {
                var pt = obj.PersistentType;
                var keys = pt.KeyProperties;
                if (keys.Count == 0)
                {
                    return;
                }
                var table = Read(SelectSql(pt, string.Join(" AND ", keys.Select((p, i) => Db.QuoteField(pt.ColumnName(p)) + " = @p" + i).ToArray())), keys.Select(p => obj.KeyValue(p)).ToArray());
                if (table.Rows.Count == 0)
                {
                    return;
                }
                foreach (var p in pt.DbReferences.Keys.Concat(pt.DbLists.Keys))
                {
                    if (p.CanWrite && !(pt.DbReferences.ContainsKey(p) && pt.DbReferences[p].IsPrimaryKey))
                    {
                        p.SetValue(obj, null, null);
                    }
                }
                ReadValues(obj, pt, table.Rows[0]);
                obj.Resolved = false;
                Resolve(obj, true);
                obj.MarkClean();
            }
        }

        private static Type ElementType(PropertyInfo listProperty)
        {
            var t = listProperty.PropertyType;
            return t.IsGenericType ? t.GetGenericArguments()[0] : typeof(object);
        }

        private static string KeyOf(PersistentType pt, DataRow row)
        {
            var parts = new List<string>();
            foreach (var p in pt.KeyProperties)
            {
                var name = pt.ColumnName(p);
                var value = row.Table.Columns.Contains(name) ? row[name] : null;
                parts.Add(PersistentObject.Literal(ChangeType(value, pt.KeyType(p))));
            }
            return string.Join(",", parts.ToArray());
        }

        #endregion

        #region Identity map

        private Dictionary<string, PersistentObject> CacheFor(Type t)
        {
            Dictionary<string, PersistentObject> map;
            if (!m_Cache.TryGetValue(t, out map))
            {
                map = new Dictionary<string, PersistentObject>();
                m_Cache[t] = map;
            }
            return map;
        }

        private PersistentObject FromCache(Type t, string key)
        {
            PersistentObject obj;
            return CacheFor(t).TryGetValue(key, out obj) ? obj : null;
        }

        private void ToCache(PersistentObject obj)
        {
            var pt = obj.PersistentType;
            if (pt.KeyProperties.Count == 0)
            {
                return;
            }
            var key = string.Join(",", pt.KeyProperties.Select(p => PersistentObject.Literal(ChangeType(obj.KeyValue(p), pt.KeyType(p)))).ToArray());
            CacheFor(pt.Type)[key] = obj;
        }

        private void RemoveFromCache(Type t, Func<PersistentObject, bool> match)
        {
            var map = CacheFor(t);
            foreach (var key in map.Where(kv => match(kv.Value)).Select(kv => kv.Key).ToList())
            {
                map.Remove(key);
            }
        }

        /// <summary>
        /// Forgets every loaded object; later lookups read the database again.
        /// </summary>
        public void ClearCache()
        {
            lock (sm_Lock)
            {
                m_Cache.Clear();
            }
        }

        #endregion

        #region SQL

        private static string Literal(object value)
        {
            return PersistentObject.Literal(value);
        }

        private IDbCommand Command(string sql, object[] values)
        {
            var cmd = Db.Connection.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                var p = cmd.CreateParameter();
                p.ParameterName = "@p" + i;
                p.Value = ToDb(values[i]);
                cmd.Parameters.Add(p);
            }
            return cmd;
        }

        private object ToDb(object value)
        {
            if (value == null) return DBNull.Value;
            if (value is bool) return (bool)value ? 1L : 0L;
            if (value is Enum) return Convert.ToInt64(value);
            if (value is DateTime) return ((DateTime)value).ToString(Db.DateTimeFormat, CultureInfo.InvariantCulture);
            return value;
        }

        /// <summary>Runs a SELECT; the values fill @p0, @p1, ...</summary>
        private DataTable Read(string sql, params object[] values)
        {
            var start = DateTime.Now;
            try
            {
                lock (Db)
                {
                    using (var cmd = Command(sql, values))
                    using (var reader = cmd.ExecuteReader())
                    {
                        var table = new DataTable();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            var name = reader.GetName(i);
                            while (table.Columns.Contains(name)) name += "_";
                            table.Columns.Add(name, typeof(object));
                        }
                        var row = new object[reader.FieldCount];
                        while (reader.Read())
                        {
                            for (int i = 0; i < row.Length; i++)
                            {
                                row[i] = ReadValue(reader, i);
                            }
                            table.Rows.Add(row);
                        }
                        return table;
                    }
                }
            }
            catch (Exception e)
            {
                throw new TelverenDatabaseException("Unable to execute query: " + sql, e);
            }
            finally
            {
                LogStats(sql, start);
            }
        }

        private static object ReadValue(IDataReader reader, int i)
        {
            try
            {
                return reader.GetValue(i);
            }
            catch (FormatException)
            {
                // text in a typed column (e.g. a date in another format): the text itself
                return reader.GetString(i);
            }
        }

        private void Execute(string sql, params object[] values)
        {
            var start = DateTime.Now;
            try
            {
                lock (Db)
                {
                    using (var cmd = Command(sql, values))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                throw new TelverenDatabaseException("Unable to execute statement: " + sql, e);
            }
            finally
            {
                LogStats(sql, start);
            }
        }

        private object Scalar(string sql)
        {
            try
            {
                lock (Db)
                {
                    using (var cmd = Command(sql, new object[0]))
                    {
                        return cmd.ExecuteScalar();
                    }
                }
            }
            catch (Exception e)
            {
                throw new TelverenDatabaseException("Unable to execute query: " + sql, e);
            }
        }

        private void LogStats(string sql, DateTime start)
        {
            if (Db.LogStats)
            {
                LogSqlStats(sql, (int)(DateTime.Now - start).TotalMilliseconds);
            }
        }

        public void LogSqlStats(string query, int ms)
        {
            if (m_Logger != null)
            {
                m_Logger.Debug("SQL " + ms + " ms [" + Name + "]: " + query);
            }
        }

        /// <summary>
        /// Converts a database value to a property type: DBNull to null (or the type's default),
        /// numbers, text and dates by the underlying type of a Nullable.
        /// </summary>
        internal static object ChangeType(object value, Type type)
        {
            var u = Nullable.GetUnderlyingType(type);
            bool nullable = u != null || !type.IsValueType;
            u = u ?? type;
            if (value == null || value is DBNull)
            {
                return nullable ? null : Activator.CreateInstance(type);
            }
            if (u == typeof(object) || u.IsInstanceOfType(value))
            {
                return value;
            }
            if (u.IsEnum)
            {
                return Enum.ToObject(u, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            if (u == typeof(bool))
            {
                var s = value as string;
                if (s != null)
                {
                    bool b;
                    if (bool.TryParse(s, out b)) return b;
                    return Convert.ToDouble(s, CultureInfo.InvariantCulture) != 0;
                }
                return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
            }
            if (u == typeof(DateTime))
            {
                var s = value as string;
                if (s != null)
                {
                    if (s.Trim().Length == 0) return nullable ? (object)null : DateTime.MinValue;
                    DateTime d;
                    if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
                    return DateTime.Parse(s, CultureInfo.CurrentCulture);
                }
            }
            if (u == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (value is string && ((string)value).Trim().Length == 0 && nullable)
            {
                return null;
            }
            return Convert.ChangeType(value, u, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
