/*
 * Loads every row of the Constants table once into a static cache keyed by name, and exposes typed
 * accessors for specific named entries, two of them parsed as integers. The cache is filled on the
 * first read of All and is never reloaded afterwards.
 */
using System;
using System.Collections.Generic;
using Telveren.Core.Data;
/*using Telveren.Globals;*/

namespace RENRIDOR.Core.Model.Admin
{
    [DbTable(Name = "Constants")]
    public class Constant : PersistentObject
    {
        /// <summary>
        /// Alle Constant werden beim ersten Zugriff eingeladen
        /// </summary>
        public static Dictionary<string, Constant> All
        {
            get
            {
                // all Constants werden einmal geladen
                if (sm_All == null)
                {
                    sm_All = new Dictionary<string, Constant>();
                    // If two rows share a Name, the later one overwrites the earlier through the
                    // indexer instead of throwing as Add would.
                    foreach (Constant constant in Telveren.Globals.DataManager.GetAll<Constant>())
                        sm_All[constant.Name] = constant;
                }
                return sm_All;
            }
        }
        static Dictionary<string, Constant> sm_All = null;

        public static Constant		FirmwareVersion	{ get { return All["Firmware-Version"]; } }

        /// <summary>
        /// int.Parse throws if the stored Value is not an integer, and a missing key throws
        /// KeyNotFoundException.
        /// </summary>
        public static int			DbVersion { get { return int.Parse(All["DB-Version"].Value); } }

        public static int			UserDbVersion { get { return int.Parse(All["UserDB-Version"].Value); } }

        public static string        MAEV1Version { get { return All["MAEV1-Version"].Value;  } }

        public Constant()
        { }

        [DbColumn(IsPrimaryKey = true)]
        public string Name { get; set; }

        [DbColumn]
        public string Value { get; set; }

    }
}
