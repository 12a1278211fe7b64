using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

namespace RENRIDOR.Tests
{
    /// <summary>
    /// Devices under test, departments and test databases on the removable media, from the main
    /// menu through the program's screens on a stand-in device (TestJobsApp/TestJobsRunner).
    /// </summary>
    public class DeviceJobsTests
    {
        [Fact]
        public void Overdue_devices_are_offered_by_the_date_shown_and_the_picked_one_is_selected()
        {
            using (var app = new TestJobsApp(false))
            {
                app.Run.CreateDbCustomerDevice("Werkstatt", "Muster GmbH", null);
                app.Run.AddDevice("A-001", DateTime.Today.AddMonths(3));
                app.Run.AddDevice("A-002", DateTime.Today.AddMonths(-11));
                app.Run.AddDevice("A-003", DateTime.Today.AddMonths(6));
                app.Run.StartAt("MainMenu");
                app.Run.Click("Automatischer Test");
                app.Run.Click("Überfällige Geräte");
                Assert.Equal(DateTime.Today.ToString("dd.MM.yyyy"), app.Run.KeyboardText());
                List<string> offered = app.Run.KeyboardChoices();
                Assert.True(offered.Count == 1 && offered[0].Contains("A-002"), string.Join(" | ", offered));
                app.Run.PickOnKeyboard("A-002");
                Assert.Equal("Auto test", app.Run.WaitScreen("Auto test", 10));
                Assert.Contains("A-002", app.Run.Texts());
            }
        }

        [Fact]
        public void Device_is_created_with_rule_set_and_test_run_edited_copied_with_the_next_auto_id_and_found_by_id_and_scanner()
        {
            using (var app = new TestJobsApp(false))
            {
                // a plus model: Auto-ID is offered
                app.Run.UseModel("ST 755+");
                app.Run.CreateDbCustomerDevice("Werkstatt", "Muster GmbH", null);
                app.Run.StartAt("MainMenu");
                app.Run.Click("Einstellungen");
                app.Run.Click("Systemdaten");
                app.Run.Click("Auto-ID");
                app.Run.Click("Nächste Auto-ID");
                app.Run.Type("A-0007");
                app.Run.Press("saveButton_Click");

                app.Run.StartAt("MainMenu");
                app.Run.Click("Automatischer Test");
                // a new device: the keyboard offers the next Auto-ID
                app.Run.SelectRow("DeviceItem1");
                app.Run.Press("newButton_Click");
                Assert.Equal("A-0007", app.Run.KeyboardText());
                app.Run.Type("A-0007");
                Assert.Equal("Edit device", app.Run.WaitScreen("Edit device", 10));
                app.Run.Click("Bezeichnung");
                app.Run.Type("Bohrmaschine");
                // another rule set asks for the protection class and then the test run
                app.Run.TapMapRow("Prüfung nach");
                app.Run.Choose("VDE 0701");
                app.Run.Choose("Schutzklasse I");
                app.Run.Choose("Standard");
                app.Run.Press("saveButton_Click");
                Assert.True(app.Run.WaitScreen("Auto test", 10) == "Auto test", app.Run.Diag());
                Assert.Equal("A-0007|Bohrmaschine|4|1|1", app.Run.AppSql("select Geraete_ID||'|'||Geraete_Bezeichnung||'|'||Geraete_VDE||'|'||Geraete_SK||'|'||Geraete_Pruefablauf_Index from Geraete"));

                app.Run.SelectRow("DeviceItem1");
                app.Run.Press("editTelveren_Click");
                Assert.Equal("Edit device", app.Run.WaitScreen("Edit device", 10));
                app.Run.Click("Bezeichnung");
                app.Run.Type("Schlagbohrmaschine");
                app.Run.Press("saveButton_Click");
                Assert.Equal("Auto test", app.Run.WaitScreen("Auto test", 10));

                // the copy gets the next Auto-ID and the values of the original
                app.Run.SelectRow("DeviceItem1");
                app.Run.Press("copyButton_Click");
                Assert.Equal("Edit device", app.Run.WaitScreen("Edit device", 10));
                app.Run.Press("saveButton_Click");
                Assert.Equal("Auto test", app.Run.WaitScreen("Auto test", 10));
                Assert.Equal("A-0007|Schlagbohrmaschine|4|1 A-0008|Schlagbohrmaschine|4|1",
                    app.Run.AppSql("select group_concat(t, ' ') from (select Geraete_ID||'|'||Geraete_Bezeichnung||'|'||Geraete_VDE||'|'||Geraete_Pruefablauf_Index as t from Geraete order by Geraete_ID)"));

                // found by its ident number, and by a scanned code whose parts are separated by ';'
                app.Run.SelectRow("DeviceItem1");
                app.Run.Press("selectDeviceByCode");
                app.Run.Type("A-0007");
                Assert.Contains("A-0007", app.Run.Texts());
                Assert.DoesNotContain("A-0008", app.Run.Texts());
                // or picked from the keyboard's list, which shows ident number and designation
                app.Run.SelectRow("DeviceItem1");
                app.Run.Press("selectDeviceByCode");
                app.Run.PickOnKeyboard("A-0008 - Schlagbohrmaschine");
                Assert.Contains("A-0008", app.Run.Texts());
                Assert.DoesNotContain("A-0007", app.Run.Texts());
                app.Run.SelectRow("DeviceItem1");
                app.Run.Scan("LIEF-12;A-0007\r");
                Assert.Contains("A-0007", app.Run.Texts());
                // an unknown code offers a new device with that ident number
                app.Run.Scan("B-0001\r");
                Assert.Contains("Es wurde kein Gerät unter dieser ID B-0001 gefunden. Möchten Sie ein neues Gerät anlegen?", app.Run.AnswerPopup("Ja"));
                Assert.Equal("Edit device", app.Run.WaitScreen("Edit device", 10));
                Assert.Contains("B-0001", app.Run.Texts());
            }
        }

        [Fact]
        public void Department_of_the_customer_is_created_and_renamed_from_the_hub()
        {
            using (var app = new TestJobsApp(false))
            {
                app.Run.CreateDbCustomerDevice("Werkstatt", "Muster GmbH", "4711");
                app.Run.StartAt("MainMenu");
                app.Run.Click("Automatischer Test");
                app.Run.SelectRow("DepartmentItem");
                app.Run.Press("newButton_Click");
                app.Run.Type("Labor");
                Assert.Contains("Labor", app.Run.Texts());
                Assert.Equal("Labor", app.Run.AppSql("select d.name from Departments d join Kunden k on d.customerId = k.Kunden_Index where k.Kunden_Name = 'Muster GmbH'"));

                app.Run.SelectRow("DepartmentItem");
                app.Run.Press("editTelveren_Click");
                app.Run.Type("Prüflabor");
                Assert.Equal("Prüflabor", app.Run.AppSql("select group_concat(name) from Departments"));
                // the customer's departments offer it under the new name
                app.Run.SelectRow("DepartmentItem");
                app.Run.Press("selectDepartment");
                app.Run.Choose("Prüflabor");
                Assert.Contains("Prüflabor", app.Run.Texts());
            }
        }

        [Fact]
        public void Test_databases_are_created_closed_and_opened_on_the_sd_card_and_the_usb_stick()
        {
            using (var app = new TestJobsApp(false))
            {
                string root = Path.GetDirectoryName(app.Disk);
                Directory.CreateDirectory(Path.Combine(root, "Hard Disk"));
                Device.Run("ln", "-sfn " + Path.Combine(root, "SDCard") + " /SDCard", 5000);
                try
                {
                    Assert.True(app.Run.WatchMedia(10), "SD card and USB stick are not seen");
                    var media = new[] { new[] { "SD-Karte", "/SDCard", "Karte" }, new[] { "USB-Stick", "/Hard Disk", "Stick" } };
                    foreach (string[] medium in media)
                    {
                        // the standard folder of the test databases, in the system data
                        app.Run.StartAt("MainMenu");
                        app.Run.Click("Einstellungen");
                        app.Run.Click("Systemdaten");
                        app.Run.TapMapRow("Standardordner");
                        app.Run.Choose(medium[0]);
                        app.Run.Press("saveButton_Click");

                        app.Run.StartAt("MainMenu");
                        app.Run.Click("Automatischer Test");
                        app.Run.SelectRow("DatabaseItem");
                        app.Run.Press("newButton_Click");
                        app.Run.Type(medium[2]);
                        Assert.True(app.Run.AppDbPath() == medium[1] + "/" + medium[2] + ".db", app.Run.Diag());
                        Assert.True(File.Exists(Path.Combine(medium[1], medium[2] + ".db")));
                        Assert.Contains(medium[2] + ".db", app.Run.Texts());

                        app.Run.SelectRow("DatabaseItem");
                        app.Run.Press("copyButton_Click");
                        Thread.Sleep(1500);
                        Assert.Equal("", app.Run.AppDbPath());

                        app.Run.Press("changeDb");
                        app.Run.Choose(medium[0] + ": " + medium[2]);
                        Thread.Sleep(500);
                        Assert.Equal(medium[1] + "/" + medium[2] + ".db", app.Run.AppDbPath());
                        Assert.Contains(medium[2] + ".db", app.Run.Texts());
                    }
                }
                finally
                {
                    Device.Run("rm", "-f /SDCard", 5000);
                }
            }
        }
    }
}
