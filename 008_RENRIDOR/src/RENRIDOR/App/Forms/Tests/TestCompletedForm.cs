using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RENRIDOR.App.Forms.Tests.Auto;
using RENRIDOR.App.Forms.Tests.ListItems;
using RENRIDOR.Core.Application.Procedure;
using RENRIDOR.Core.Model.App;
using Telveren;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Popup;

namespace RENRIDOR.App.Forms.Tests
{
    /// <summary>
    /// Ende eines Tests (Program.ActiveSequence): Ergebnis (bestanden / nicht bestanden), Prüfling,
    /// Prüfdatum, nächste Prüfung, Sichtprüfung und jede Messung mit gut oder schlecht. Speichern
    /// schreibt den Test in die Datenbank (Ergebnisse, Sequences) und setzt die nächste Prüfung
    /// des Prüflings. Mit IsReview wird ein gespeicherter Test gezeigt und nicht gespeichert.
    /// </summary>
    public class TestCompletedForm : TelverenMenuForm
    {
        private TelverenList resultList;
        private TelverenButtonSmallDark backButton;
        private TelverenButtonSmallDark saveButton;
        private TelverenButtonSmallDark printButton;

        public TestCompletedForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ein gespeicherter Test wird angesehen (letzte Prüfung).
        /// </summary>
        public bool IsReview { get; set; }

        public Sequence Sequence
        {
            get { return Program.ActiveSequence; }
        }

        /// <summary>
        /// Ergebnis des Tests: beim Ansehen das gespeicherte, sonst das der durchgeführten Messungen.
        /// </summary>
        public bool IsOk
        {
            get { return IsReview ? Sequence.Success : Sequence.IsOk; }
        }

        /// <summary>
        /// Nächste Prüfung, wie Sequence.Save sie setzt.
        /// </summary>
        public DateTime? NextTestDate
        {
            get
            {
                Device device = Sequence.Device;
                if (IsReview)
                    return device.Geraete_Datum_Naechste_Pruefung;
                if (!IsOk)
                    return DateTime.Now;
                if (device.Geraete_Pruefintervall > 120)
                    return DateTime.Now.Date.AddMonths(120);
                if (device.Geraete_Pruefintervall > 0)
                    return DateTime.Now.Date.AddMonths(device.Geraete_Pruefintervall);
                return null;
            }
        }

        public override void OnSwitchTo()
        {
            saveButton.Visible = !IsReview;
            printButton.Visible = BluetoothHelper.Instance.Printer != null;
            BuildList();
            base.OnSwitchTo();
        }

        private void BuildList()
        {
            resultList.Clear();
            if (Sequence == null)
                return;
            Text = Globals.Translator._(IsReview ? "Letzte Prüfung" : "Test beendet");
            HeaderSubImage = Sequence.SubImage;
            bool ok = IsOk;
            TelverenImage image = new TelverenImage(ok ? "procedureOk.png" : "procedureFailed.png", "Resources.Backgrounds");
            resultList.AddItem(new ResultListBanner(resultList, image, ok ? "Prüfling in Ordnung!" : "Prüfling fehlerhaft!"), true);
            resultList.AddItem(new ResultListDevice(resultList), true);
            resultList.AddItem(new ResultListItem(resultList, "Prüfdatum", Globals.Translator.FormatDateTime(Sequence.StartDate)), true);
            DateTime? next = NextTestDate;
            resultList.AddItem(new ResultListItem(resultList, "Nächste Prüfung", next.HasValue ? Globals.Translator.FormatDate(next) : "-"), true);
            if (Sequence.Device.HasViewTest && Sequence.ViewTest != null && Sequence.ViewTest.Count > 0)
                resultList.AddItem(new ResultListEntry(resultList, "Sichtprüfung", IsReview ? Sequence.ViewTestOk : Sequence.IsViewTestOk), true);
            if (IsReview && Sequence.SqProcedures != null)
            {
                foreach (SqProcedure stored in Sequence.SqProcedures)
                    resultList.AddItem(new ResultListEntry(resultList, stored.ProcName, stored.Success), true);
            }
            else if (Sequence.Procedures != null)
            {
                foreach (Procedure procedure in Sequence.Procedures)
                {
                    resultList.AddItem(new ResultListEntry(resultList, procedure.FormatName(), procedure.IsTestOk, (s, e) => ShowProcedure(procedure)), true);
                }
            }
            resultList.ScrollToPosition(0);
        }

        private void ShowProcedure(Procedure procedure)
        {
            ProcedureResultForm form = (ProcedureResultForm)SwitchTo("ProcedureResult", true);
            form.Procedure = procedure;
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (IsReview)
                    return;
                Device device = Sequence.Device;
                if (device == null || !device.IsPersistent)
                {
                    InformationPopup.Show(Globals.Translator._("Hinweis"), Globals.Translator._("Bitte wählen Sie zunächst einen Prüfling."));
                    return;
                }
                Globals.ShowWait(Globals.Translator._("Speichere Prüfung..."));
                try
                {
                    Sequence.Save();
                }
                finally
                {
                    Globals.CloseWait();
                }
                Program.ActiveDevice = device;
                if (AutoTest.Current != null && AutoTest.Current.Sequence == Sequence)
                    AutoTest.Current.Completed();
                else
                    Pop(1);
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Druckt das Prüfprotokoll auf dem verbundenen Bluetooth-Drucker (BluetoothHelper.Printer):
        /// Prüfling, Prüfdatum, nächste Prüfung, jede Messung mit gut/schlecht, das Ergebnis und die
        /// ID des Prüflings als Barcode.
        /// </summary>
        private void printButton_Click(object sender, EventArgs e)
        {
            Briberen.Bluetooth.AslPrinter printer = BluetoothHelper.Instance.Printer;
            if (printer == null || Sequence == null)
            {
                InformationPopup.ShowError(Globals.Translator._("Kein Drucker verbunden"));
                return;
            }
            Globals.ShowWait(Globals.Translator._("Drucke..."));
            try
            {
                Device device = Sequence.Device;
                DateTime? next = NextTestDate;
                printer.WriteLine(Globals.Translator._(IsReview ? "Letzte Prüfung" : "Test beendet"));
                printer.SideAlign(Globals.Translator._("Prüfling"), device != null && device.Geraete_ID != null ? device.Geraete_ID : "-");
                if (device != null && !string.IsNullOrEmpty(device.Geraete_Bezeichnung))
                    printer.WriteLine(device.Geraete_Bezeichnung);
                printer.SideAlign(Globals.Translator._("Prüfdatum"), Globals.Translator.FormatDate(Sequence.StartDate));
                printer.SideAlign(Globals.Translator._("Nächste Prüfung"), next.HasValue ? Globals.Translator.FormatDate(next) : "-");
                if (IsReview && Sequence.SqProcedures != null)
                {
                    foreach (SqProcedure stored in Sequence.SqProcedures)
                        printer.SideAlign(stored.ProcName, Globals.Translator._(stored.Success ? "gut" : "schlecht"));
                }
                else if (Sequence.Procedures != null)
                {
                    foreach (Procedure procedure in Sequence.Procedures)
                        printer.SideAlign(procedure.FormatName(), Globals.Translator._(procedure.IsTestOk ? "gut" : "schlecht"));
                }
                printer.WriteLine(Globals.Translator._(IsOk ? "Prüfling in Ordnung!" : "Prüfling fehlerhaft!"));
                if (device != null && !string.IsNullOrEmpty(device.Geraete_ID))
                    printer.WriteBarcode(device.Geraete_ID);
                printer.PrintNewLine();
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
                InformationPopup.ShowError(Globals.Translator._("Drucken fehlgeschlagen"));
            }
            finally
            {
                Globals.CloseWait();
            }
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            if (!IsReview && AutoTest.Current != null && AutoTest.Current.Sequence == Sequence)
                AutoTest.Current.Cancel();
            else
                Pop(1);
        }

        private void InitializeComponent()
        {
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.SuspendLayout();
            this.resultList = new TelverenList();
            this.resultList.Location = new Point(0, 0);
            this.resultList.Name = "resultList";
            this.resultList.Scrollable = true;
            this.resultList.Size = new Size(800, 339);
            this.mainPanel.Controls.Add(this.resultList);
            this.mainPanel.Size = new Size(800, 339);
            this.backButton = CreateFooterButton("backButton", "Zurück", 4, this.backButton_Click);
            this.saveButton = CreateFooterButton("saveButton", "Speichern", 670, this.saveButton_Click);
            this.printButton = CreateFooterButton("printButton", "Drucken", 546, this.printButton_Click);
            this.footerPanel.Size = new Size(800, 64);
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(800, 455);
            this.Ident = "Test completed";
            this.Name = "TestCompletedForm";
            this.Text = "Test beendet";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
