/*
 * Represents a manufacturer row in the Manufacturers table, with a static name-keyed cache and a
 * static list of all names. GetOrCreate checks the cache, then the "app" database, and creates and
 * saves a row only if neither has the name. The Names list is loaded lazily and is kept in step
 * when GetOrCreate creates a row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telveren.Core.Data;
using System.Data;

namespace RENRIDOR.Core.Model
{
    [DbTable(Name = "Manufacturers")]
    public class Manufacturer : PersistentObject
    {
        public static Dictionary<string, Manufacturer> Cache = new Dictionary<string, Manufacturer>();
        public static Manufacturer GetOrCreate(string name)
        {
            if (!Cache.ContainsKey(name))
            {
                // Doubling single quotes keeps the name inside the SQL literal: A'B becomes
                // 'A''B'.
                Manufacturer manufacturer = DataManager.GetInstance("app").GetEntityWhere<Manufacturer>("name = '" + name.Replace("'", "''") + "'");
                if (manufacturer == null)
                {
                    manufacturer = DataManager.GetInstance("app").Create<Manufacturer>();
                    manufacturer.Name = name;
                    manufacturer.Save();
                    // Reading Names may load it fresh from the database, which already includes
                    // the saved row, so Contains prevents a duplicate entry.
                    if (!Names.Contains(name)) { Names.Add(name); }
                }
                Cache[name] = manufacturer;
            }
            return Cache[name];
        }
        [DbColumn(IsPrimaryKey = true, IsGeneratedKey = true, ReadOnly = true)]
        public long Id { get; set; }
        [DbColumn]
        public string Name { get; set; }
        public static DataManager sm_lastManager = null;
        public static List<string> sm_Names = null;
        public static List<string> Names
        {
            get
            {
                var manager = DataManager.GetInstance("app");
                // Rebuilds the list when the "app" manager instance has changed since the last
                // load.
                if (manager != sm_lastManager || sm_Names == null)
                {
                    sm_lastManager = manager;
                    sm_Names = null;
                    if (sm_lastManager != null)
                    {
                        sm_Names = new List<string>();
                        var recordSet = sm_lastManager.Db.Query("SELECT Name FROM Manufacturers");
                        foreach (DataRow dr in recordSet.Rows)
                        {
                            sm_Names.Add((string)(dr["Name"]));
                        }
                    }
                }
                // With no manager, a new empty list is returned each time, so anything added to it
                // is lost.
                return sm_Names == null ? new List<string>() : sm_Names;
            }
        }
        public override string ToString()
        {
            return Name;
        }
    }

}
