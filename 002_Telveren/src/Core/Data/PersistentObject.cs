using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Telveren.Core.Data
{
    /// <summary>
    /// What PrimaryKey needs of a stored object.
    /// </summary>
    public interface IPersistent
    {
        string PrimaryWhere { get; }
        bool IsInitialized { get; }
        bool HasGeneratedValue { get; }
        bool IsPersistent { get; set; }
        void Save();
        void Delete();
    }

    /// <summary>
    /// The mapping of one PersistentObject class, read from its Db attributes.
    /// </summary>
    public class PersistentType
    {
        public Type Type { get; private set; }
        public string TableName { get; private set; }
        public Dictionary<PropertyInfo, DbColumn> DbColumns { get; set; }
        public Dictionary<PropertyInfo, DbReference> DbReferences { get; set; }
        public Dictionary<PropertyInfo, DbList> DbLists { get; set; }

        /// <summary>The key: DbColumns and DbReferences marked IsPrimaryKey, in declaration order.</summary>
        internal List<PropertyInfo> KeyProperties { get; private set; }
        internal PropertyInfo GeneratedKey { get; private set; }

        internal PersistentType(Type type)
        {
            Type = type;
            DbColumns = new Dictionary<PropertyInfo, DbColumn>();
            DbReferences = new Dictionary<PropertyInfo, DbReference>();
            DbLists = new Dictionary<PropertyInfo, DbList>();
            KeyProperties = new List<PropertyInfo>();

            var table = (DbTable)type.GetCustomAttributes(typeof(DbTable), true).FirstOrDefault();
            TableName = table != null && !string.IsNullOrEmpty(table.Name) ? table.Name : type.Name;

            // private properties of base classes are only found on the class that declares them
            var names = new HashSet<string>();
            var order = new List<PropertyInfo>();
            for (Type t = type; t != null && t != typeof(PersistentObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).OrderBy(p => p.MetadataToken))
                {
                    if (names.Add(p.Name))
                    {
                        order.Add(p);
                    }
                }
            }

            foreach (var p in order)
            {
                var column = (DbColumn)Attribute.GetCustomAttribute(p, typeof(DbColumn), true);
                var reference = (DbReference)Attribute.GetCustomAttribute(p, typeof(DbReference), true);
                var list = (DbList)Attribute.GetCustomAttribute(p, typeof(DbList), true);
                if (column != null)
                {
                    DbColumns[p] = column;
                    if (column.IsPrimaryKey) KeyProperties.Add(p);
                    if (column.IsGeneratedKey && GeneratedKey == null) GeneratedKey = p;
                }
                else if (reference != null)
                {
                    DbReferences[p] = reference;
                    if (reference.IsPrimaryKey) KeyProperties.Add(p);
                }
                else if (list != null)
                {
                    DbLists[p] = list;
                }
            }
        }

        public string ColumnName(PropertyInfo p)
        {
            DbColumn column;
            if (DbColumns.TryGetValue(p, out column))
            {
                return string.IsNullOrEmpty(column.Name) ? p.Name : column.Name;
            }
            return DbReferences[p].MyField;
        }

        /// <summary>The DbColumn property stored in the named column (names compare case-insensitively).</summary>
        internal PropertyInfo ColumnProperty(string columnName)
        {
            foreach (var p in DbColumns.Keys)
            {
                if (string.Equals(ColumnName(p), columnName, StringComparison.OrdinalIgnoreCase)) return p;
            }
            return null;
        }

        /// <summary>The DbReference property whose foreign key is the named column.</summary>
        internal PropertyInfo ReferenceProperty(string columnName)
        {
            foreach (var p in DbReferences.Keys)
            {
                if (string.Equals(DbReferences[p].MyField, columnName, StringComparison.OrdinalIgnoreCase)) return p;
            }
            return null;
        }

        /// <summary>The CLR type of a key part; for a reference the type of the column it points to.</summary>
        internal Type KeyType(PropertyInfo p)
        {
            if (DbColumns.ContainsKey(p)) return p.PropertyType;
            var target = PersistentObject.GetPersistentType(p.PropertyType);
            var toProp = target.ColumnProperty(DbReferences[p].ToField);
            return toProp != null ? toProp.PropertyType : typeof(object);
        }

        internal string OrderBy(IDatabase db)
        {
            return string.Join(", ", KeyProperties.Select(p => db.QuoteField(ColumnName(p))).ToArray());
        }
    }

    /// <summary>
    /// PersistentObject.Types: indexing fills in a type's mapping on first use.
    /// </summary>
    public class PersistentTypes : Dictionary<Type, PersistentType>
    {
        public new PersistentType this[Type type]
        {
            get { return PersistentObject.GetPersistentType(type); }
        }
    }

    /// <summary>
    /// Base of every class stored through a DataManager. The mapping comes from the DbTable,
    /// DbColumn, DbReference and DbList attributes; loading, saving and deleting go through the
    /// object's DataManager.
    /// </summary>
    public abstract class PersistentObject : IPersistent
    {
        private static readonly PersistentTypes sm_Types = new PersistentTypes();
        public static PersistentTypes Types
        {
            get { return sm_Types; }
        }

        public static PersistentType GetPersistentType(Type type)
        {
            lock (sm_Types)
            {
                PersistentType result;
                if (!sm_Types.TryGetValue(type, out result))
                {
                    result = new PersistentType(type);
                    sm_Types.Add(type, result);
                }
                return result;
            }
        }

        /// <summary>
        /// The value of the named property (public or not) of obj.
        /// </summary>
        public static object GetValue(object obj, string propName)
        {
            var p = obj.GetType().GetProperty(propName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            return p == null ? null : p.GetValue(obj, null);
        }

        internal DataManager m_DataManager;
        /// <summary>Foreign key values as read from or written to the row, per DbReference.</summary>
        internal Dictionary<PropertyInfo, object> m_ForeignKeys = new Dictionary<PropertyInfo, object>();
        /// <summary>References the data layer has set to an object; a null there means the caller cleared it.</summary>
        internal HashSet<PropertyInfo> m_SetReferences = new HashSet<PropertyInfo>();
        private Dictionary<string, string> m_Snapshot;
        private bool m_Dirty;

        protected PersistentObject()
        {
        }

        internal PersistentType PersistentType
        {
            get { return GetPersistentType(GetType()); }
        }

        /// <summary>
        /// The manager the object belongs to; an object no manager created uses the default
        /// manager for its lookups.
        /// </summary>
        public DataManager DataManager
        {
            get { return m_DataManager ?? DataManager.Default; }
            set { m_DataManager = value; }
        }

        /// <summary>The object has a row in the database: Save updates it instead of inserting.</summary>
        public bool IsPersistent { get; set; }

        /// <summary>The lazy references and lists have been loaded by ResolveRelations.</summary>
        public bool Resolved { get; set; }

        /// <summary>
        /// True for an object without a row and for one whose stored values changed since it was
        /// loaded or saved.
        /// </summary>
        public bool IsDirty
        {
            get { return m_Dirty || !IsPersistent || m_Snapshot == null || !SameValues(m_Snapshot, TakeSnapshot()); }
            set
            {
                m_Dirty = value;
                if (!value) m_Snapshot = TakeSnapshot();
            }
        }

        internal void MarkClean()
        {
            m_Dirty = false;
            m_Snapshot = TakeSnapshot();
        }

        private Dictionary<string, string> TakeSnapshot()
        {
            var pt = PersistentType;
            var result = new Dictionary<string, string>();
            foreach (var p in pt.DbColumns.Keys)
            {
                result[p.Name] = Literal(p.GetValue(this, null));
            }
            foreach (var p in pt.DbReferences.Keys)
            {
                result[p.Name] = Literal(ForeignKey(p));
            }
            return result;
        }

        private static bool SameValues(Dictionary<string, string> a, Dictionary<string, string> b)
        {
            return a.Count == b.Count && a.All(kv => b.ContainsKey(kv.Key) && b[kv.Key] == kv.Value);
        }

        /// <summary>
        /// The value of the foreign key column of a reference: the key of the referenced object, or
        /// the stored value while the reference is not loaded.
        /// </summary>
        internal object ForeignKey(PropertyInfo p)
        {
            var reference = PersistentType.DbReferences[p];
            var target = p.GetValue(this, null) as PersistentObject;
            if (target != null)
            {
                var toProp = target.PersistentType.ColumnProperty(reference.ToField);
                if (toProp == null)
                {
                    throw new TelverenDatabaseException("Column " + reference.ToField + " not mapped in " + target.GetType().Name);
                }
                return toProp.GetValue(target, null);
            }
            object stored;
            if (!m_SetReferences.Contains(p) && m_ForeignKeys.TryGetValue(p, out stored))
            {
                return stored;
            }
            return null;
        }

        /// <summary>The value of a column of this object, whether a DbColumn or a reference's foreign key.</summary>
        internal object ColumnValue(string columnName)
        {
            var pt = PersistentType;
            var p = pt.ColumnProperty(columnName);
            if (p != null) return p.GetValue(this, null);
            p = pt.ReferenceProperty(columnName);
            if (p != null) return ForeignKey(p);
            throw new TelverenDatabaseException("Column " + columnName + " not mapped in " + GetType().Name);
        }

        internal object KeyValue(PropertyInfo p)
        {
            return PersistentType.DbColumns.ContainsKey(p) ? p.GetValue(this, null) : ForeignKey(p);
        }

        /// <summary>"col = literal AND ..." over the key columns.</summary>
        public string PrimaryWhere
        {
            get
            {
                var pt = PersistentType;
                return string.Join(" AND ", pt.KeyProperties.Select(p => pt.ColumnName(p) + " = " + Literal(KeyValue(p))).ToArray());
            }
        }

        /// <summary>The object's key is known (a generated key only after the INSERT).</summary>
        public bool IsInitialized
        {
            get
            {
                var pt = PersistentType;
                if (pt.KeyProperties.Count == 0) return false;
                foreach (var p in pt.KeyProperties)
                {
                    var v = KeyValue(p);
                    if (v == null) return false;
                    if (p == pt.GeneratedKey && Convert.ToInt64(v, CultureInfo.InvariantCulture) == 0) return false;
                }
                return true;
            }
        }

        public bool HasGeneratedValue
        {
            get { return PersistentType.GeneratedKey != null; }
        }

        /// <summary>
        /// Two objects are equal when they are the same, or of the same class with the same key.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            var other = obj as PersistentObject;
            if (other == null || other.GetType() != GetType()) return false;
            if (!IsInitialized || !other.IsInitialized) return false;
            return PrimaryWhere == other.PrimaryWhere;
        }

        public override int GetHashCode()
        {
            // The key may be set only on save, so the class alone keeps the hash stable.
            return GetType().GetHashCode();
        }

        public void Save()
        {
            Save(1);
        }

        /// <summary>
        /// Inserts or updates the row. With depth above 0 the AutoSave references are saved first
        /// and the AutoSave lists after, each with depth - 1.
        /// </summary>
        public virtual void Save(int depth)
        {
            var dm = DataManager;
            if (dm == null)
            {
                throw new TelverenDatabaseException("No DataManager for " + GetType().Name);
            }
            m_DataManager = dm;
            dm.SaveObject(this, depth);
        }

        /// <summary>
        /// Deletes the row and the rows of the AutoDelete lists.
        /// </summary>
        public virtual void Delete()
        {
            if (DataManager != null)
            {
                DataManager.DeleteObject(this);
            }
        }

        /// <summary>
        /// Reads the row again with its references and lists, the lazy ones included (callers
        /// refresh an object to fill a list that is still null).
        /// </summary>
        public virtual void Refresh()
        {
            if (IsPersistent && DataManager != null)
            {
                DataManager.RefreshObject(this);
            }
        }

        /// <summary>
        /// Loads the references and lists that are still empty, the lazy ones included.
        /// </summary>
        public void ResolveRelations()
        {
            var dm = DataManager;
            if (dm != null)
            {
                dm.Resolve(this, true);
            }
        }

        internal void CallAfterResolve()
        {
            AfterResolve();
        }

        /// <summary>
        /// Runs after the references and lists have been loaded.
        /// </summary>
        protected virtual void AfterResolve()
        {
        }

        /// <summary>
        /// An SQLite literal: NULL, 1/0, invariant numbers, quoted text and dates.
        /// </summary>
        internal static string Literal(object value)
        {
            if (value == null || value is DBNull) return "NULL";
            if (value is bool) return (bool)value ? "1" : "0";
            if (value is string) return "'" + ((string)value).Replace("'", "''") + "'";
            if (value is DateTime) return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            if (value is byte[]) return "X'" + BitConverter.ToString((byte[])value).Replace("-", "") + "'";
            if (value is Enum) return Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture);
            if (value is double) return ((double)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is float) return ((float)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is IFormattable) return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            return "'" + value.ToString().Replace("'", "''") + "'";
        }
    }
}
