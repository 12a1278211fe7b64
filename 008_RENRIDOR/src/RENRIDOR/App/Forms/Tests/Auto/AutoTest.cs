using System;
using System.Collections.Generic;
using RENRIDOR.Core.Application.Procedure;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.App;
using Telveren;
using Telveren.Gui.Forms;

namespace RENRIDOR.App.Forms.Tests.Auto
{
    /// <summary>
    /// Ablauf des Automatiktests eines Prüflings, gestartet mit Start im Automatiktest: eine neue
    /// Prüfung (Sequence) für den Prüfling, die Sichtprüfung (ViewTestForm), wenn der Prüfling eine
    /// hat, dann jede Messung seines Prüfablaufs (Vorschau, Messung mit Prüfzeit) und zuletzt
    /// "Test completed" zum Speichern. Die Bildschirme des Ablaufs kommen nicht auf den Stapel:
    /// danach (gespeichert oder abgebrochen) geht es zurück zum Automatiktest.
    /// </summary>
    public class AutoTest
    {
        /// <summary>
        /// Der laufende Automatiktest; null, wenn keiner läuft.
        /// </summary>
        public static AutoTest Current { get; private set; }

        private readonly AutoTestForm form;
        private readonly Device device;
        private List<TestProcedure> steps;
        private int step;

        public AutoTest(AutoTestForm form, Device device)
        {
            this.form = form;
            this.device = device;
        }

        public Sequence Sequence { get; private set; }

        /// <summary>
        /// Beginnt den Test mit der Sichtprüfung oder, ohne Sichtprüfung, mit der ersten Messung.
        /// </summary>
        public void Execute()
        {
            Current = this;
            Sequence = Sequence.Create(device);
            Program.ActiveSequence = Sequence;
            Program.ActiveDevice = device;
            steps = device.AutoTestProcedures;
            step = -1;
            if (device.HasViewTest && Sequence.ViewTest.Count > 0)
                TelverenForm.Current.SwitchTo("ViewTestForm", false);
            else
                Next();
        }

        /// <summary>
        /// Weiter mit der nächsten Messung, nach der letzten zum Testende.
        /// </summary>
        public void Next()
        {
            step++;
            if (step < steps.Count)
            {
                Program.ActiveTest = steps[step];
                TelverenForm.Current.SwitchTo("ProcedurePreviewForm", false);
            }
            else
            {
                Program.ActiveTest = null;
                TestCompletedForm completed = (TestCompletedForm)TelverenForm.RegisteredForms["Test completed"].Form;
                completed.IsReview = false;
                TelverenForm.Current.SwitchTo("Test completed", false);
            }
        }

        /// <summary>
        /// Der Test ist gespeichert: der Prüfling wird neu gelesen (nächste Prüfung, Ergebnisse),
        /// dann zurück zum Automatiktest.
        /// </summary>
        public void Completed()
        {
            device.Refresh();
            Finish();
        }

        /// <summary>
        /// Abbruch nach Rückfrage: eine laufende Messung wird beendet, nichts wird gespeichert.
        /// </summary>
        public void Cancel()
        {
            if (!Globals.Ask("Abbruch", "Möchten Sie den Test abbrechen?"))
                return;
            Procedure running = Procedure.current;
            if (running != null && running.State.CurrentState != ProcedureState.State.STOPPED)
                running.Stop();
            Finish();
        }

        private void Finish()
        {
            Current = null;
            if (TelverenForm.formStack.Contains(form))
                TelverenForm.Current.PopTo(form.Name);
            else
                TelverenForm.Current.SwitchTo("Auto test", false);
        }
    }
}
