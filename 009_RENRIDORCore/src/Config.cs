using System.IO;
using Telveren;
using Telveren.Core.Data;
using RENRIDOR.Core.Data;

namespace RENRIDOR.Core
{
    /// <summary>
    /// Program settings, kept in the Settings table of the user database (Globals.UserManager), and
    /// the location of the application database.
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// Folder of new application databases and of cloud downloads.
        /// </summary>
        public static string APP_DB_DIR = "/FFSDISK/DB";

        /// <summary>
        /// Setting key under which the SSID of the last connected WLAN is kept.
        /// </summary>
        public static string LastWLANConnection = "LastWLANConnection";

        /// <summary>
        /// Folder of the application database in use (setting DB_DIR).
        /// </summary>
        public static string DB_DIR
        {
            get { return GetSettingsValue("DB_DIR") ?? APP_DB_DIR; }
            set { SetSetting("DB_DIR", value); }
        }

        /// <summary>
        /// File name of the application database in use (setting DB_NAME); null when none is chosen.
        /// </summary>
        public static string DB_NAME
        {
            get { return GetSettingsValue("DB_NAME"); }
            set { SetSetting("DB_NAME", value); }
        }

        /// <summary>
        /// The device has the welding card (setting WeldingCard), which enables the VDE 0544 tests.
        /// </summary>
        public static bool WeldingCard
        {
            get { return GetSettingsValue("WeldingCard") == "1"; }
            set { SetSetting("WeldingCard", value ? "1" : "0"); }
        }

        /// <summary>
        /// The row of the setting, or null. Without the cache the row is read again from the
        /// database.
        /// </summary>
        public static Setting GetSetting(string key, bool useCache)
        {
            DataManager manager = Globals.UserManager;
            if (manager == null)
                return null;
            lock (manager)
            {
                Setting setting = manager.Get<Setting>(key);
                if (setting != null && !useCache)
                    setting.Refresh();
                return setting;
            }
        }

        public static bool ContainsSetting(string key)
        {
            return GetSetting(key, true) != null;
        }

        /// <summary>
        /// The value of the setting, or null if it is not set.
        /// </summary>
        public static string GetSettingsValue(string key)
        {
            Setting setting = GetSetting(key, true);
            return setting != null ? setting.Value : null;
        }

        public static void SetSetting(string key, string value)
        {
            DataManager manager = Globals.UserManager;
            lock (manager)
            {
                Setting setting = manager.Get<Setting>(key);
                if (setting == null)
                {
                    setting = manager.Create<Setting>();
                    setting.Name = key;
                }
                setting.Value = value;
                setting.Save();
            }
        }

        /// <summary>
        /// The application database DB_DIR/DB_NAME, or null if none is chosen or its file is gone.
        /// </summary>
        public static IDatabase GetDB()
        {
            string name = DB_NAME;
            if (string.IsNullOrEmpty(name))
                return null;
            string file = Path.Combine(DB_DIR, name);
            if (!File.Exists(file))
                return null;
            return new SqlLiteDb(file);
        }
    }
}
