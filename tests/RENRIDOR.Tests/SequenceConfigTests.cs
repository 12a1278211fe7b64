using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace RENRIDOR.Tests
{
    /// <summary>
    /// The test sequence of a device as configured from the hub: which steps run and the EV
    /// fault tests (EditTestBitMaskForm, EditEVFailureTestBitMaskForm), its limits (ThresholdForm) and
    /// its visual check (EditDeviceQuestionsForm, ViewTestForm), each saved to the database and used
    /// by the next automatic test on the board stand-in (TestJobsApp, TestJobsRunner).
    /// </summary>
    public class SequenceConfigTests
    {
        /// <summary>From the main menu to the device's editor on the hub.</summary>
        static void EditDevice(TestJobsApp app)
        {
            app.Run.StartAt("MainMenu");
            app.Run.Click("Automatischer Test");
            app.Run.SelectRow("DeviceItem1");
            app.Run.Press("editTelveren_Click");
            Assert.True(app.Run.WaitScreen("Edit device", 10) == "Edit device", app.Run.Diag());
        }

        /// <summary>Starts the automatic test and measures each step; returns what "Test completed" shows.</summary>
        static List<string> RunAutomaticTest(TestJobsApp app, int steps)
        {
            for (int step = 0; step < steps; step++)
            {
                Assert.True(app.Run.WaitScreen("ProcedurePreviewForm", 30) == "ProcedurePreviewForm", app.Run.Diag());
                app.Run.Press("startButton_Click");
                Assert.True(app.Run.WaitScreen("ProcedureForm", 10) == "ProcedureForm", app.Run.Diag());
            }
            Assert.True(app.Run.WaitScreen("Test completed", 30) == "Test completed", app.Run.Diag());
            return app.Run.Texts();
        }

        [Fact]
        public void Test_sequence_and_ev_fault_tests_of_a_device_are_saved_and_the_next_automatic_test_runs_its_steps()
        {
            using (var app = new TestJobsApp(true))
            {
                app.Run.CreateDbCustomerDevice("Werkstatt", "Muster GmbH", "4711");
                EditDevice(app);
                app.Run.Press("testRunButton_Click");
                Assert.True(app.Run.WaitScreen("EditTestBitMaskForm", 10) == "EditTestBitMaskForm", app.Run.Diag());
                // the insulation test is left out
                app.Run.Click("RISO-1 / RISO-IN");
                app.Run.Press("saveButton_Click");
                Assert.True(app.Run.WaitScreen("Edit device", 10) == "Edit device", app.Run.Diag());
                app.Run.Press("saveButton_Click");
                Assert.True(app.Run.WaitScreen("Auto test", 10) == "Auto test", app.Run.Diag());
                // the device has its own individual test run without RISO-1 (bit 4)
                Assert.Equal("0|0|1", app.Run.AppSql("select ((g.Geraete_Pruefablauf >> 4) & 1) ||'|'|| ((p.Pruefung_Ablauf >> 4) & 1) ||'|'|| p.Individuell from Geraete g join Pruefung p on p.Pruefung_ID = g.Geraete_Pruefablauf_Index where g.Geraete_ID = '4711'"));

                app.Run.Press("startButton_Click");
                List<string> texts = RunAutomaticTest(app, 3);
                Assert.Contains("Prüfling in Ordnung!", texts);
                Assert.Equal(3, texts.Count(t => t == "gut"));
                app.Run.Press("saveButton_Click");
                Assert.Equal("Auto test", app.Run.WaitScreen("Auto test", 20));
                Assert.Equal("3", app.Run.AppSql("select count(*) from SqProcedures"));

                // EV mode 2 (1 phase, type 2) with the fault test "CP short without time measurement"
                app.Run.SelectRow("DeviceItem1");
                app.Run.Press("editTelveren_Click");
                Assert.True(app.Run.WaitScreen("Edit device", 10) == "Edit device", app.Run.Diag());
                app.Run.Press("testRunButton_Click");
                Assert.True(app.Run.WaitScreen("EditTestBitMaskForm", 10) == "EditTestBitMaskForm", app.Run.Diag());
                app.Run.ClickAndChoose("EV Mode 2", 2);
                Assert.Contains("Fehlertests", app.Run.VisibleButtons());
                app.Run.Press("failureTestButton_Click");
                Assert.True(app.Run.WaitScreen("EditEVFailureTestBitMaskForm", 10) == "EditEVFailureTestBitMaskForm", app.Run.Diag());
                app.Run.Click("CP Short ohne Zeitmessung");
                app.Run.Press("saveButton_Click");
                Assert.True(app.Run.WaitScreen("EditTestBitMaskForm", 10) == "EditTestBitMaskForm", app.Run.Diag());
                app.Run.Press("saveButton_Click");
                Assert.True(app.Run.WaitScreen("Edit device", 10) == "Edit device", app.Run.Diag());
                app.Run.Press("saveButton_Click");
                Assert.True(app.Run.WaitScreen("Auto test", 10) == "Auto test", app.Run.Diag());
                Assert.Equal("32|1|1", app.Run.AppSql("select (g.Geraete_Pruefablauf_2 & 112) ||'|'|| (g.Geraete_EV_Fehlertest & 1) ||'|'|| (p.Pruefung_EV_Fehlertest & 1) from Geraete g join Pruefung p on p.Pruefung_ID = g.Geraete_Pruefablauf_Index where g.Geraete_ID = '4711'"));
            }
        }

        [Fact]
        public void Edited_limit_of_a_device_is_saved_and_the_automatic_test_rates_against_it()
        {
            using (var app = new TestJobsApp(true))
            {
                app.Run.CreateDbCustomerDevice("Werkstatt", "Muster GmbH", "4711");
                EditDevice(app);
                app.Run.TapRow("Grenzwerte");
                Assert.True(app.Run.WaitScreen("ThresholdForm", 10) == "ThresholdForm", app.Run.Diag());
                // the protective conductor limit is set below the stand-in's 0.12 Ω
                app.Run.TapRow("RPE");
                Assert.True(app.Run.Texts().Contains("RPE VDE 0701-0702 (Ω)"), app.Run.Diag());
                // the limit as its row formats it
                Assert.Contains("0.3", app.Run.Texts());
                app.Run.Click("RPE VDE 0701-0702 (Ω)");
                app.Run.Type("0,1");
                Assert.True(app.Run.Screen() == "ThresholdForm", app.Run.Diag());
                app.Run.Press("saveButton_Click");
                app.Run.Press("saveButton_Click");
                Assert.True(app.Run.WaitScreen("Edit device", 10) == "Edit device", app.Run.Diag());
                Assert.Contains("Individuell", app.Run.Texts());
                app.Run.Press("saveButton_Click");
                Assert.True(app.Run.WaitScreen("Auto test", 10) == "Auto test", app.Run.Diag());
                Assert.Equal("0.1", app.Run.AppSql("select round(t.RSL_gw_rsl_701, 3) from Geraete g join Grenzwerte t on t.Grenzwerte_Index = g.ThresholdListID where g.Geraete_ID = '4711'"));

                app.Run.Press("startButton_Click");
                List<string> texts = RunAutomaticTest(app, 4);
                Assert.Contains("Prüfling fehlerhaft!", texts);
                Assert.Equal(3, texts.Count(t => t == "gut"));
                app.Run.Press("saveButton_Click");
                Assert.Equal("Auto test", app.Run.WaitScreen("Auto test", 20));
                Assert.Equal("0|RPE", app.Run.AppSql("select min(s.success)||'|'||(select group_concat(ProcName) from SqProcedures where success = 0) from Sequences s"));
            }
        }

        [Fact]
        public void Visual_check_questions_of_a_device_are_asked_and_a_failed_answer_fails_the_test()
        {
            using (var app = new TestJobsApp(true))
            {
                app.Run.CreateDbCustomerDevice("Werkstatt", "Muster GmbH", "4711");
                EditDevice(app);
                // extended visual check, switched on in the test sequence
                app.Run.ClickAndChoose("Sichtprüfung", 1);
                app.Run.Press("testRunButton_Click");
                Assert.True(app.Run.WaitScreen("EditTestBitMaskForm", 10) == "EditTestBitMaskForm", app.Run.Diag());
                app.Run.Click("Sichtprüfung");
                app.Run.Press("saveButton_Click");
                Assert.True(app.Run.WaitScreen("Edit device", 10) == "Edit device", app.Run.Diag());
                // the device's questions: those of the extended check but the labels
                app.Run.Press("editViewTestButton_Click");
                Assert.True(app.Run.WaitScreen("EditDeviceQuestionsForm", 10) == "EditDeviceQuestionsForm", app.Run.Diag());
                app.Run.Click("Aufschriften vollständig");
                app.Run.Press("backButton_Click");
                Assert.True(app.Run.WaitScreen("Edit device", 10) == "Edit device", app.Run.Diag());
                app.Run.Press("saveButton_Click");
                Assert.True(app.Run.WaitScreen("Auto test", 10) == "Auto test", app.Run.Diag());
                Assert.Equal("4", app.Run.AppSql("select group_concat(QuestionId) from Geraete2AdminQuestions q join Geraete g on g.Geraete_Index = q.GeraeteId where g.Geraete_ID = '4711'"));

                app.Run.Press("startButton_Click");
                Assert.True(app.Run.WaitScreen("ViewTestForm", 30) == "ViewTestForm", app.Run.Diag());
                List<string> questions = app.Run.Texts().Where(t => t.EndsWith(": Nicht vorhanden")).ToList();
                Assert.Equal(new[] { "Zugentlastung in Ordnung: Nicht vorhanden" }, questions);
                // the strain relief is found faulty (tapping goes OK, then Fehler)
                app.Run.Click("Zugentlastung in Ordnung: Nicht vorhanden");
                app.Run.Click("Zugentlastung in Ordnung: OK");
                Assert.Contains("Zugentlastung in Ordnung: Fehler", app.Run.Texts());
                app.Run.Press("okButton_Click");
                List<string> texts = RunAutomaticTest(app, 4);
                Assert.Contains("Prüfling fehlerhaft!", texts);
                Assert.Equal(4, texts.Count(t => t == "gut"));
                app.Run.Press("saveButton_Click");
                Assert.Equal("Auto test", app.Run.WaitScreen("Auto test", 20));
                Assert.Equal("0|0|0", app.Run.AppSql("select success||'|'||viewTestOk||'|'||(select count(*) from SqProcedures where success = 0) from Sequences"));
            }
        }
    }
}
