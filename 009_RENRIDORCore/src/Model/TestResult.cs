using System;
using System.Collections.Generic;
using System.Linq;
using Telveren.Core.Data;
using RENRIDOR.Core.Application.Procedure;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.App;
using RENRIDOR.Core.Model.UserDB;

namespace RENRIDOR.Core.Model
{
    /// <summary>
    /// The result of one test of a device: a row of the application database's Ergebnisse table,
    /// with the answers of the visual inspection. The procedures of the test are stored in the
    /// sequence (SqProcedures); SynthesizeProcedures brings them back.
    /// </summary>
    [DbTable(Name = "Ergebnisse")]
    public class TestResult : PersistentObject
    {
        /// <summary>
        /// Bit of Pruefablauf_getestet / Pruefablauf_ok for the device connection test; in
        /// Pruefablauf_ok it is set when that test failed.
        /// </summary>
        public const int DEVICE_CONNECTION_TEST = 2;

        [DbColumn(Name = "Ergebnisse_Index", IsPrimaryKey = true, IsGeneratedKey = true)]
        public long Id { get; set; }

        [DbReference(MyField = "Ergebnisse_Geraete_Index", ToField = "Geraete_Index", AutoResolve = false)]
        public Device Device { get; set; }

        [DbColumn(Name = "Ergebnisse_Datum")]
        public DateTime Datum { get; set; }

        [DbColumn(Name = "Ergebnisse_Bemerkung")]
        public string Bemerkung { get; set; }

        [DbColumn(Name = "Ergebnisse_Pruefername")]
        public string Pruefername { get; set; }

        [DbColumn(Name = "Ergebnisse_Prueffirma")]
        public string Prueffirma { get; set; }

        [DbColumn(Name = "Ergebnisse_Pruefablauf_getestet")]
        public int Pruefablauf_getestet { get; set; }

        [DbColumn(Name = "Ergebnisse_Pruefablauf_ok")]
        public int Pruefablauf_ok { get; set; }

        [DbList(MyField = "Ergebnisse_Index", ToField = "testResultId", AutoResolve = false, AutoSave = true, AutoDelete = true)]
        public List<TestResult2Admin2Answer> AdminAnswers { get; set; }

        [DbList(MyField = "Ergebnisse_Index", ToField = "testResultId", AutoResolve = false, AutoSave = true, AutoDelete = true)]
        public List<TestResult2Customer2Answer> CustomerAnswers { get; set; }

        /// <summary>
        /// Takes device, date, remark, tester and the inspection answers from a finished sequence.
        /// </summary>
        public void InitFromSequence(Sequence sequence)
        {
            Device = sequence.Device;
            Datum = sequence.StartDate;
            Bemerkung = sequence.Remark;
            if (User.ActiveUser != null)
            {
                Pruefername = User.ActiveUser.Username;
                Prueffirma = User.ActiveUser.Company;
            }
            Pruefablauf_getestet = sequence.DeviceConnectionTestDone ? DEVICE_CONNECTION_TEST : 0;
            Pruefablauf_ok = sequence.DeviceConnectionTestDone && !sequence.IsDeviceConnectionOk ? DEVICE_CONNECTION_TEST : 0;

            AdminAnswers = new List<TestResult2Admin2Answer>();
            CustomerAnswers = new List<TestResult2Customer2Answer>();
            if (sequence.ViewTest == null)
                return;
            foreach (KeyValuePair<ViewQuestion, ViewQuestionAnswer> answer in sequence.ViewTest)
            {
                // Questions of level 3 are the customer's own (user database).
                if (answer.Key.ViewLevel == 3)
                    CustomerAnswers.Add(new TestResult2Customer2Answer { TestResult = this, QuestionId = answer.Key.Id, Answer = answer.Value, DataManager = DataManager });
                else
                    AdminAnswers.Add(new TestResult2Admin2Answer { TestResult = this, QuestionId = answer.Key.Id, Answer = answer.Value, DataManager = DataManager });
            }
        }

        /// <summary>
        /// The inspection answers of this result by question.
        /// </summary>
        public Dictionary<ViewQuestion, ViewQuestionAnswer> SynthesizeQuestions()
        {
            if (AdminAnswers == null || CustomerAnswers == null)
                ResolveRelations();
            Dictionary<ViewQuestion, ViewQuestionAnswer> questions = new Dictionary<ViewQuestion, ViewQuestionAnswer>();
            foreach (TestResult2Admin2Answer answer in AdminAnswers ?? new List<TestResult2Admin2Answer>())
            {
                ViewQuestion question = answer.ViewQuestion;
                if (question != null)
                    questions[question] = answer.Answer;
            }
            foreach (TestResult2Customer2Answer answer in CustomerAnswers ?? new List<TestResult2Customer2Answer>())
            {
                ViewQuestion question = answer.ViewQuestion;
                if (question != null)
                    questions[question] = answer.Answer;
            }
            return questions;
        }

        /// <summary>
        /// The procedures the sequence ran, in stored order: the procedure whose Name is the
        /// stored procName.
        /// </summary>
        public List<Procedure> SynthesizeProcedures(Sequence sequence)
        {
            List<Procedure> known = typeof(Procedure).Assembly.GetTypes()
                .Where(t => typeof(Procedure).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => t.GetProperty("Instance", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
                .Where(p => p != null)
                .Select(p => p.GetValue(null, null) as Procedure)
                .Where(p => p != null)
                .ToList();
            List<Procedure> procedures = new List<Procedure>();
            foreach (SqProcedure stored in sequence.SqProcedures ?? new List<SqProcedure>())
            {
                Procedure procedure = known.FirstOrDefault(p => p.Name == stored.ProcName);
                if (procedure != null && !procedures.Contains(procedure))
                    procedures.Add(procedure);
            }
            return procedures;
        }

        /// <summary>
        /// Shown in the list of a device's results: date and tester.
        /// </summary>
        public override string ToString()
        {
            return Telveren.Globals.Translator.FormatDateTime(Datum) + (string.IsNullOrEmpty(Pruefername) ? "" : " " + Pruefername);
        }
    }
}
