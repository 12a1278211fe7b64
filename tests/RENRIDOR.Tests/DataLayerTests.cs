using System;
using System.IO;
using System.Linq;
using RENRIDOR.Core.Data;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.App;
using RENRIDOR.Core.Model.UserDB;
using Telveren;
using Telveren.Core.Data;
using Xunit;
using AppDevice = RENRIDOR.Core.Model.App.Device;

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

            // a procedure with its parent, children, options (by key) and values, each option at
            // its default
            var riso3 = admin.Get<TestProcedure>(TestProcedure.RISO3);
            Assert.Same(riso3, admin.Get<TestProcedure>(17L));
            Assert.Same(admin.Get<TestProcedure>(TestProcedure.RISO), riso3.Parent);
            Assert.Contains(riso3, riso3.Parent.Children);
            Assert.Equal(new long[] { 58, 59, 60, 84 }, riso3.Options[0].Values.Select(v => v.Id));
            Assert.Equal(new long[] { 68, 69, 70 }, riso3.Options[1].Values.Select(v => v.Id));
            Assert.Same(admin.Get<TestValue>(84), riso3.Options[0].SelectedValue);
            Assert.Same(riso3.Options[1], admin.Get<TestValue>(69).TestOption);
            Assert.Same(riso3, riso3.Options[1].TestProcedure);
            var funkt = admin.Get<TestProcedure>(TestProcedure.FUNKT);
            Assert.False(funkt.ClawMeasure);
            funkt.Options[0].SelectedValue = admin.Get<TestValue>(54);
            Assert.True(funkt.ClawMeasure);
        }

        [Fact]
        public void A_customer_and_a_device_with_question_links_are_saved_reloaded_changed_and_deleted()
        {
            var app = NewAppDb("app");
            var customer = Customer.Create();
            customer.Kunden_Name = "Müller's Werkstatt";
            customer.Save();
            var device = app.Create<AppDevice>();
            device.Geraete_ID = "4711";
            device.Customer = customer;
            device.RuleSet = admin.Get<RuleSet>(2);
            device.ProtectionClass = admin.Get<ProtectionClass>(2);
            device.ViewQuestions = new[] { admin.Get<ViewQuestion>(1), admin.Get<ViewQuestion>(4) }.ToList();
            device.Save();

            app.ClearCache();
            var loaded = app.Get<AppDevice>(device.Geraete_Index);
            Assert.NotSame(device, loaded);
            Assert.Equal("4711", loaded.Geraete_ID);
            Assert.Equal("Müller's Werkstatt", loaded.Customer.Kunden_Name);
            Assert.Same(admin.Get<RuleSet>(2), loaded.RuleSet);
            Assert.Same(admin.Get<ProtectionClass>(2), loaded.ProtectionClass);
            Assert.Equal(new long[] { 1, 4 }, loaded.ViewQuestions.Select(q => q.Id));

            // the link rows follow the list
            loaded.ViewQuestions = new[] { admin.Get<ViewQuestion>(2) }.ToList();
            loaded.Geraete_Bezeichnung = "Bohrmaschine";
            loaded.Save();
            app.ClearCache();
            var changed = app.Get<AppDevice>(device.Geraete_Index);
            Assert.Equal("Bohrmaschine", changed.Geraete_Bezeichnung);
            Assert.Equal(new long[] { 2 }, changed.ViewQuestions.Select(q => q.Id));

            changed.Delete();
            Assert.Null(app.Get<AppDevice>(device.Geraete_Index));
            Assert.Equal(0L, app.Db.GetValueByQuery("SELECT COUNT(*) FROM Geraete2AdminQuestions"));
            Assert.Equal("Müller's Werkstatt", app.Get<Customer>(customer.Kunden_Index).Kunden_Name);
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
            var app = NewAppDb("app");
            var device = app.Create<AppDevice>();
            device.Geraete_ID = "1";
            device.Geraete_Vorlagen_ID = 3;
            device.Save();
            Assert.Same(device, app.GetEntityWhere<AppDevice>("Geraete_Vorlagen_ID = '3'"));
        }

        [Fact]
        public void Saving_into_a_closed_connection_and_a_failing_query_throw_the_database_error()
        {
            var app = NewAppDb("app");
            // Query hands queries on Geraete (and other tables) to GetDataTable
            Assert.Throws<TelverenDatabaseException>(() => app.Db.GetValueByQuery("SELECT Unbekannt FROM Geraete", 0));
            app.Db.Disconnect();
            var manufacturer = app.Create<Manufacturer>();
            manufacturer.Name = "C";

            var e = Assert.Throws<TelverenDatabaseException>(() => manufacturer.Save());
            Assert.IsType<InvalidOperationException>(e.InnerException);
            Assert.False(manufacturer.IsPersistent);
        }
    }
}
