using System;
using System.IO;
using System.Linq;
using RENRIDOR.Core.Data;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.UserDB;
using Telveren;
using Telveren.Core.Data;
using Xunit;

namespace RENRIDOR.Tests
{
    /// <summary>
    /// The data layer (DataManager, PersistentObject) through SqlLiteDb and the model classes, on
    /// databases made from the shipped scripts: admin.db and user.db by the stand-in device's
    /// setup script, app databases from app.sql.
    /// </summary>
    public class DataLayerTests
    {
        readonly string disk;
        readonly DataManager admin;

        public DataLayerTests()
        {
            disk = Device.Create();
            admin = new DataManager("admin", new SqlLiteDb(Path.Combine(disk, "DB", "admin.db")), Globals.Logger, true);
            Globals.DataManager = admin;
            Globals.UserManager = new DataManager("user", new SqlLiteDb(Path.Combine(disk, "DB", "user.db")), Globals.Logger, false);
        }

        /// <summary>A new database from app.sql, registered under the name.</summary>
        DataManager NewAppDb(string name)
        {
            var db = new SqlLiteDb(Path.Combine(disk, name + ".db"));
            db.ExecuteStatement(File.ReadAllText(Path.Combine(Device.Root, "009_RENRIDORCore/src/Data/Sql/app.sql")));
            return new DataManager(name, db, Globals.Logger, false);
        }

        [Fact]
        public void Product_data_loads_as_one_object_per_row()
        {
            // the model's own caches may hold objects of an earlier admin manager: compared by key
            Assert.Equal(admin.Get<RuleSet>(1), RuleSet.VDE_0701_0702);
            Assert.Equal("VDE 0751-1", RuleSet.VDE_0751_1.Name);
            Assert.Contains(admin.Get<RuleSet>(3), RuleSet.All);
            Assert.Equal(2, ProtectionClass.SK_2.WireCount);

            Assert.Same(admin.Get<RuleSet>(2), admin.Get<RuleSet>("2"));
            Assert.Same(admin.Get<Role>(2), admin.GetAll<Role>().Single(r => r.Name == "User"));
        }

        [Fact]
        public void ClearCache_reloads_and_a_second_manager_keeps_its_own_objects()
        {
            var app = NewAppDb("app");
            var other = NewAppDb("other");
            var first = app.Create<Manufacturer>();
            first.Name = "A";
            first.Save();
            var second = other.Create<Manufacturer>();
            second.Name = "B";
            second.Save();

            Assert.Same(first, app.Get<Manufacturer>(first.Id));
            Assert.Same(second, other.Get<Manufacturer>(second.Id));
            Assert.Equal(first.Id, second.Id);
            app.ClearCache();
            var reloaded = app.Get<Manufacturer>(first.Id);
            Assert.NotSame(first, reloaded);
            Assert.Equal("A", reloaded.Name);
            Assert.Same(second, other.Get<Manufacturer>(second.Id));
        }

        [Fact]
        public void Missing_rows_give_null()
        {
            Assert.Null(admin.Get<RuleSet>(99));
            Assert.Null(admin.Get<RuleSet>(null));
            Assert.Null(admin.GetEntityWhere<RuleSet>("Ident = 'nicht vorhanden'"));
        }

        [Fact]
        public void A_where_string_with_quoted_numbers_matches()
        {
            Assert.Same(admin.Get<ViewQuestion>(4), admin.GetEntityWhere<ViewQuestion>("Id = '4'"));
        }

        [Fact]
        public void Saving_into_a_closed_connection_throws_the_database_error()
        {
            var app = NewAppDb("app");
            app.Db.Disconnect();
            var manufacturer = app.Create<Manufacturer>();
            manufacturer.Name = "C";

            var e = Assert.Throws<TelverenDatabaseException>(() => manufacturer.Save());
            Assert.IsType<InvalidOperationException>(e.InnerException);
            Assert.False(manufacturer.IsPersistent);
        }
    }
}
