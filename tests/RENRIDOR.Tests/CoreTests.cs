using System;
using System.IO;
using Telveren;
using Telveren.Core.Data;
using RENRIDOR.Core;
using RENRIDOR.Core.Application.Hardware;
using RENRIDOR.Core.Data;
using RENRIDOR.Core.Model.UserDB;
using Xunit;

namespace RENRIDOR.Tests
{
    /// <summary>
    /// RENRIDOR.Core on a stand-in device: settings, the application database's location, the
    /// active user and the battery.
    /// </summary>
    public class CoreTests
    {
        /// <summary>
        /// A fresh stand-in device with the admin and user databases opened as Program.Main opens
        /// them.
        /// </summary>
        internal static string OpenDevice()
        {
            string disk = Device.Create();
            Globals.DataManager = new DataManager("admin", new SqlLiteDb(Path.Combine(disk, "DB", "admin.db")), Globals.Logger, true);
            Globals.UserManager = new DataManager("user", new SqlLiteDb(Path.Combine(disk, "DB", "user.db")), Globals.Logger, false);
            return disk;
        }

        [Fact]
        public void Settings_persist_in_the_user_database_across_a_restart()
        {
            string disk = OpenDevice();
            Config.SetSetting("LastRuleSet", "3");
            Config.SetSetting("LastRuleSet", "4");

            Globals.UserManager.Db.Disconnect();
            Globals.UserManager = new DataManager("user", new SqlLiteDb(Path.Combine(disk, "DB", "user.db")), Globals.Logger, false);

            Assert.Equal("4", Config.GetSettingsValue("LastRuleSet"));
            Assert.Null(Config.GetSettingsValue("NoSuchSetting"));
        }

        [Fact]
        public void GetDB_returns_null_when_the_database_file_is_gone()
        {
            string disk = OpenDevice();
            string file = Path.Combine(disk, "DB", "Kunden.db");
            new SqlLiteDb(file).Disconnect();
            Config.DB_DIR = Path.GetDirectoryName(file);
            Config.DB_NAME = "Kunden.db";
            IDatabase db = Config.GetDB();
            Assert.Equal(file, ((IFileDB)db).FullName);
            db.Disconnect();

            File.Delete(file);

            Assert.Null(Config.GetDB());
        }

        [Fact]
        public void The_active_user_is_user_1_with_its_language_and_the_rights_of_its_role()
        {
            OpenDevice();
            User.ActiveUser = Globals.UserManager.GetEntityWhere<User>("id = 1");

            Assert.Equal(1, User.ActiveUser.Id);
            Assert.Equal("Deutsch", User.ActiveUser.Language.Name);
            Assert.Equal("Admin", User.ActiveUser.Role.Name);
            Assert.True(User.ActiveUser.Role.AccessUserManagement);
            Assert.True(User.ActiveUser.IsAdmin);
        }

        [Fact]
        public void Battery_calibration_reads_the_fuel_gauge_and_the_mains_line()
        {
            string disk = Device.Create();
            // The stand-in of the Windows CE libraries, beside the assemblies that call it.
            Device.Run("bash", Path.Combine(Device.Root, "stubs/coredll/build.sh") + " " + AppDomain.CurrentDomain.BaseDirectory, 60000);

            Battery battery = Battery.Instance;
            battery.DoCalibration();

            Assert.False(battery.OnBattery);
            Assert.Equal(3.96, battery.BatteryVoltage, 2);
            Assert.Equal(-29.4, battery.BatteryCurrent, 1);
            Assert.InRange(battery.BatteryCharge, battery.Nennkapazitaet / 2, battery.Nennkapazitaet);

            File.WriteAllText(Path.Combine(disk, "stubs", "DIO1.txt"), "00\n");
            battery.DoCalibration();

            Assert.True(battery.OnBattery);
        }
    }
}
