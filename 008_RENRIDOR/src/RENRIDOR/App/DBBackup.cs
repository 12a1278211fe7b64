using System;
using System.Data.SQLite;
using System.IO;
using Telveren;
using Telveren.Core.Data;
using RENRIDOR.Core.Data;

namespace RENRIDOR.App
{
    /// <summary>
    /// Backup copies of the admin, user and application databases: each is copied into the
    /// folder "Backup" beside it, through a connection of its own (the program's connection stays
    /// untouched).
    /// </summary>
    public static class DBBackup
    {
        public static string BackupFolder = "Backup";

        public static void BackupAdmin()
        {
            Backup(Globals.DataManager.Db, null);
        }

        public static void BackupUser(IDatabase db)
        {
            Backup(db, null);
        }

        /// <summary>
        /// Runs on its own thread at start-up; folder is the database's folder.
        /// </summary>
        public static void BackupAppDb(IDatabase appDb, string folder)
        {
            Backup(appDb, folder);
        }

        static void Backup(IDatabase db, string folder)
        {
            try
            {
                IFileDB file = db as IFileDB;
                if (file == null)
                    return;
                if (string.IsNullOrEmpty(folder))
                    folder = Path.GetDirectoryName(file.FullName);
                string backupDir = Path.Combine(folder, BackupFolder);
                Directory.CreateDirectory(backupDir);
                string target = Path.Combine(backupDir, file.FileName);
                string temp = target + ".tmp";
                if (File.Exists(temp))
                    File.Delete(temp);

                using (SQLiteConnection source = new SQLiteConnection("Data Source=\"" + file.FullName + "\";Version=3;"))
                using (SQLiteConnection dest = new SQLiteConnection("Data Source=\"" + temp + "\";Version=3;"))
                {
                    source.Open();
                    dest.Open();
                    source.BackupDatabase(dest, "main", "main", -1, null, 0);
                }
                // The old copy is replaced only by a complete new one.
                if (File.Exists(target))
                    File.Delete(target);
                File.Move(temp, target);
                Globals.Logger.Info("Backup: " + file.FullName + " -> " + target);
            }
            catch (Exception ex)
            {
                Globals.Logger.Error("Backup failed: " + ex.Message);
                Globals.Logger.LogException(ex);
            }
        }
    }
}
