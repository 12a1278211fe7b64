using System;
using System.Data;
using System.IO;
using System.Linq;
using Telveren;
using Telveren.Core.Data;
using RENRIDOR.App;
using RENRIDOR.Core;
using RENRIDOR.Core.Data;
using RENRIDOR.Core.Model.App;
using Xunit;

namespace RENRIDOR.Tests
{
    /// <summary>
    /// The application databases (Updater, AppDbUtil's migrations) and the backups (DBBackup) on a
    /// stand-in device.
    /// </summary>
    public class AppDbTests
    {
        static object Value(string sql)
        {
            return Program.AppDb.GetValueByQuery(sql);
        }

        [Fact]
        public void A_new_app_database_has_the_current_version_and_the_fixed_test_runs()
        {
            string disk = CoreTests.OpenDevice();
            Config.APP_DB_DIR = Path.Combine(disk, "DB");

            Assert.True(Updater.CreateAppDb("Kunde"));

            Assert.Equal("Kunde.db", Config.DB_NAME);
            Assert.Equal(18, DbInfo.DbVersion);
            Assert.Equal(1L, Convert.ToInt64(Value("SELECT COUNT(*) FROM Pruefung WHERE Pruefung_ID = 1 AND Fest = 1")));
            Assert.Equal(1L, Convert.ToInt64(Value("SELECT COUNT(*) FROM Grenzwerte g JOIN Pruefung p ON p.Grenzwerte_Index = g.Grenzwerte_Index")));
            Updater.checkIntegrityOfAppDb(true);
        }

        [Fact]
        public void An_app_database_of_an_older_version_is_migrated_when_it_is_opened()
        {
            string disk = CoreTests.OpenDevice();
            Config.APP_DB_DIR = Path.Combine(disk, "DB");
            Updater.CreateAppDb("Alt");
            Program.AppDb.ExecuteStatement("ALTER TABLE Ergebnisse DROP COLUMN Ergebnisse_RCD_count_DC");
            Program.AppDb.ExecuteStatement("UPDATE DbInfos SET Value = '16' WHERE Ident = 'DB-Version'");
            string file = ((IFileDB)Program.AppDb).FullName;
            Program.AppDb.Disconnect();

            Program.AppDb = new SqlLiteDb(file);

            Assert.Equal(18, DbInfo.DbVersion);
            Assert.Contains(Program.AppDb.Query("PRAGMA table_info(Ergebnisse)").Rows.Cast<DataRow>(), r => r["name"].ToString() == "Ergebnisse_RCD_count_DC");
        }

        [Fact]
        public void The_integrity_check_throws_when_the_app_database_file_is_gone()
        {
            string disk = CoreTests.OpenDevice();
            Config.APP_DB_DIR = Path.Combine(disk, "DB");
            Updater.CreateAppDb("Weg");
            Program.AppDb.Disconnect();

            File.Delete(Path.Combine(disk, "DB", "Weg.db"));

            Assert.ThrowsAny<Exception>(() => Updater.checkIntegrityOfAppDb(true));
        }

        [Fact]
        public void The_backups_are_readable_copies_of_the_admin_user_and_app_databases()
        {
            string disk = CoreTests.OpenDevice();
            Config.APP_DB_DIR = Path.Combine(disk, "DB");
            Updater.CreateAppDb("Kunde");

            DBBackup.BackupAdmin();
            DBBackup.BackupUser(Globals.UserManager.Db);
            DBBackup.BackupAppDb(Program.AppDb, Config.APP_DB_DIR);

            string backup = Path.Combine(disk, "DB", "Backup");
            Assert.Equal("Admin", Copy(backup, "admin.db", "SELECT Name FROM Roles WHERE Id = 1"));
            Assert.Equal("Admin", Copy(backup, "user.db", "SELECT username FROM Users WHERE id = 1"));
            Assert.Equal("18", Copy(backup, "Kunde.db", "SELECT Value FROM DbInfos WHERE Ident = 'DB-Version'"));
        }

        static string Copy(string folder, string name, string sql)
        {
            SqlLiteDb db = new SqlLiteDb(Path.Combine(folder, name));
            try
            {
                return Convert.ToString(db.GetValueByQuery(sql));
            }
            finally
            {
                db.Disconnect();
            }
        }
    }
}
