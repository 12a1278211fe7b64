using System;

namespace Telveren.Core.Data
{
    /// <summary>
    /// Names the table a PersistentObject class is stored in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class DbTable : Attribute
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// Maps a property to a column; the column name is Name or, when empty, the property name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DbColumn : Attribute
    {
        public string Name { get; set; }
        public bool IsPrimaryKey { get; set; }
        /// <summary>The database assigns the key on INSERT (last_insert_rowid).</summary>
        public bool IsGeneratedKey { get; set; }
        /// <summary>Never written by UPDATE.</summary>
        public bool ReadOnly { get; set; }
    }

    /// <summary>
    /// Maps a property to the object whose ToField equals this row's MyField column, looked up in
    /// the manager named by DataManager or, when empty, in the owner's own manager.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DbReference : Attribute
    {
        public DbReference()
        {
            AutoResolve = true;
        }

        public string MyField { get; set; }
        public string ToField { get; set; }
        public string DataManager { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool AutoResolve { get; set; }
        /// <summary>The referenced object is saved before its owner.</summary>
        public bool AutoSave { get; set; }
    }

    /// <summary>
    /// Maps a List property to the rows of the element type whose ToField equals this row's
    /// MyField, in the owner's manager, ordered by key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DbList : Attribute
    {
        public DbList()
        {
            AutoResolve = true;
        }

        public string MyField { get; set; }
        public string ToField { get; set; }
        public bool AutoResolve { get; set; }
        /// <summary>The elements are saved after their owner.</summary>
        public bool AutoSave { get; set; }
        /// <summary>The stored elements are deleted with their owner and replaced on save.</summary>
        public bool AutoDelete { get; set; }
    }
}
