/*
 * Runs a firmware update for a connected board from a form. When the form is shown, it clears the
 * log and progress bar, disables the back button and queues DoUpdate as a background task.
 * DoUpdate checks the product name and firmware version reported by the current procedure, and
 * flashes the file at a fixed path only when the versions differ. During flashing, a separate
 * thread polls the procedure's progress state once a second and shows it on a two-line progress
 * bar. AddLog and SetProgress hop to the UI thread when a worker calls them. DoUpdate's finally
 * block re-enables the back button and clears the global update flag.
 */
using Telveren;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using static Telveren.Globals;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Popup;
using RENRIDOR.Core.Application;
using RENRIDOR.Core.Application.Procedure;
using RENRIDOR.Core.Model.Admin;
using System.Runtime.InteropServices;

namespace RENRIDOR.App.Forms.Settings.Expert.Update
{
    public class MAEV1Updater : TelverenForm
    {
        public static string UpdateMAEV1File
        {
            get { return "/FFSDISK/startup/Programm/MA-EV1.txt"; }
        }

        /// <summary>
        /// Scale for the progress bar. SetProgress stores it when a maximum is passed, and
        /// OnSwitchTo resets it to 0.
        /// </summary>
        private int max = 0;

        private Telveren.Gui.Controls.TelverenLine foregroundLoadingbar;
        private Telveren.Gui.Controls.TelverenLine backgroundLoadingbar;
        private Telveren.Gui.Controls.TelverenButton backButton;
        private TextBox logBox;
        private IContainer components = null;

        public MAEV1Updater()
        {
            InitializeComponent();
        }

        public override void Init()
        {
            base.Init();
            backButton.Enabled = true;
        }

        public override void OnSwitchTo()
        {
            base.OnSwitchTo();
            footerTelverenPanel.Width = 0;
            logBox.Text = "";
            max = 0;
            // The back button stays disabled until DoUpdate's finally block turns it on again, so
            // the user cannot leave the form in the middle of an update.
            backButton.Enabled = false;
            Tasker.Instance.Add(() =>
            {
                // The event is never set, so WaitOne just times out after 1000 ms and delays
                // DoUpdate by one second.
                new ManualResetEvent(false).WaitOne(1000);
                DoUpdate();
            }, "UpdateDoUpdate");
        }

        public bool CheckSystemtype()
        {
            bool result = false;
            // Falls back to EVProcedure.Instance when no procedure is selected. The cast below
            // throws InvalidCastException if the current procedure has a different type.
            if (Procedure.current == null) Procedure.current = EVProcedure.Instance;
            var type = ((RENRIDOR.Core.Application.Procedure.Procedure)Procedure.current).MAEV1Name();
            // The comparison is exact and case-sensitive. A null name fails the check and is
            // logged as an empty string.
            if ("MA EV 1".Equals(type))
            {
                result = true;
            }
            else
            {
                if (type == null) type = "";
                Logger.Info("MA EV 1: Falscher Produktname, Update abgebrochen: " + type);
            }
            return result;
        }

        public void DoUpdate()
        {
            bool result = false;
            try
            {
                AddLog(Translator._("Bitte schalten Sie das Gerät während des Aktualisierungsvorgangs nicht aus!"));
                // Do version check
                if (!CheckSystemtype())
                {
                    AddLog(Translator._("Unbekanntes Gerät"));
                    throw new Exception(Translator._("Die Update-Datei wird von diesem System nicht unterstützt."));
                }
                if (Procedure.current == null) Procedure.current = EVProcedure.Instance;
                string mv = ((RENRIDOR.Core.Application.Procedure.Procedure)Procedure.current).MAEV1FirmwareVersion();
                // Flashing happens only on a mismatch. A null version also counts as different,
                // because Equals(null) returns false.
                if (!Constant.MAEV1Version.Equals(mv))
                {
                    AddLog(Translator._("Bereit zum Update"));
                    if (DoMAEV1Update(UpdateMAEV1File))
                        result = true;
                    else
                        AddLog(Translator._("Update ist fehlgeschlagen."));
                }
                else
                {
                    AddLog(Translator._("Board-Versionen sind gleich"));
                }
                // There are three outcomes: the flash succeeded, the versions already matched, or
                // the flash failed.
                if (result == true)
                {
                    AddLog(Translator._("Update erfolgreich abgeschlossen"));
                    InformationPopup.Show(Translator._("Update erfolgreich abgeschlossen"));
                }
                else if (Constant.MAEV1Version.Equals(mv))
                {
                    // Reached only when the versions match.
                    AddLog(Translator._("Die Firmware des Prüfgeräts ist aktuell. Ein Update ist nicht erforderlich."));
                    InformationPopup.Show(Translator._("Die Firmware des Prüfgeräts ist aktuell. Ein Update ist nicht erforderlich."));
                }
                else
                {
                    InformationPopup.ShowError(Translator._("Update ist fehlgeschlagen."));
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                AddLog(ex.Message);
                InformationPopup.ShowError(ex.Message);
            }
            finally
            {
                // DoUpdate runs on the Tasker thread, so the button change must be marshalled to
                // the UI thread.
                Action action = () =>
                {
                    backButton.Enabled = true;
                };
                if (backButton.InvokeRequired)
                    backButton.Invoke(action);
                else
                    action();

                Globals.UpdateRunning = false;
            }
        }

        public bool DoMAEV1Update(string filePath)
        {
            bool result = false;
            try
            {
                // A missing file throws here. The catch below logs it and returns false, so
                // DoUpdate reports a failed update.
                if (!File.Exists(filePath))
                {
                    throw new Exception(Translator._("Die gewählte Datei ist keine Updatedatei."));
                }

                (new Thread(UpdateProgressbar) { Name = "UpdateProgressbar" }).Start();

                AddLog(Translator._("Starte Flash Vorgang..."));
                AddLog(Translator._("Bitte warten..."));
                // Blocks until flashing ends. Meanwhile the progress thread started just before
                // this call polls UpdateProgressState on its own.
                result = Procedure.current.MAEV1FlashNewFirmware(filePath);
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the result stays false.
                Logger.LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// After a one-second pause, polls up to 120 times at one-second intervals, about two
        /// minutes in all, and stops early once the state reaches 100. For example, readings of 0,
        /// 0 and then 37 leave the bar empty twice and then fill 37 percent of it. If flashing
        /// takes longer, the bar stays at the last value it showed.
        /// </summary>
        public void UpdateProgressbar()
        {
            try
            {
                var i = 0;
                var CurrentStage = 0;

                // Sets the maximum to 100, so later calls take the state directly as a percentage.
                SetProgress(0, 100);
                Thread.Sleep(1000);
                for (i = 0; i < 120; i++)
                {
                    CurrentStage = (int)Procedure.current.UpdateProgressState();
                    if (CurrentStage >= 100)
                    {
                        SetProgress(100);
                        break;
                    }
                    else
                    {
                        // Readings of 0 or below are skipped, so the bar never drops back to empty
                        // mid-flash.
                        if(CurrentStage > 0) SetProgress(CurrentStage);
                        Thread.Sleep(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        public void AddLog(string log)
        {
            Action action = () =>
            {
                logBox.Text = logBox.Text + log + System.Environment.NewLine;
                // Moving the caret to the end lets ScrollToCaret keep the newest line visible.
                logBox.SelectionStart = logBox.Text.Length;
                logBox.ScrollToCaret();
                logBox.Refresh();
            };
            if (logBox.InvokeRequired)
            {
                logBox.Invoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// The optional max parameter hides the field of the same name. That is why the field is
        /// written as this.max.
        /// </summary>
        public void SetProgress(int current, int? max = null)
        {
            try
            {
                Action action = () =>
                {
                    try
                    {
                        if (max.HasValue)
                        {
                            this.max = max.Value;
                        }

                        // Using at least 1 avoids division by zero while the field is still 0.
                        // Multiplying before dividing keeps integer precision. For example, a
                        // background width of 800, current 37 and max 100 give 800*37/100 = 296.
                        int total = Math.Max(1, this.max);
                        current = Math.Max(0, Math.Min(current, this.max));
                        foregroundLoadingbar.Width = backgroundLoadingbar.Width * current / total;
                        foregroundLoadingbar.Refresh();

                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }
                };
                if (foregroundLoadingbar.InvokeRequired)
                    foregroundLoadingbar.Invoke(action);
                else
                    action();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            Pop(1);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The log box fills the main panel above a 52-pixel background bar docked at the bottom.
        /// The foreground bar is docked left inside it, starts at width 0 and only grows through
        /// SetProgress.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MAEV1Updater));
            this.backgroundLoadingbar = new Telveren.Gui.Controls.TelverenLine();
            this.foregroundLoadingbar = new Telveren.Gui.Controls.TelverenLine();
            this.backButton = new Telveren.Gui.Controls.TelverenButton();
            this.logBox = new System.Windows.Forms.TextBox();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.backgroundLoadingbar.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.logBox);
            this.mainPanel.Controls.Add(this.backgroundLoadingbar);
            this.mainPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            // 
            // footerPanel
            // 
            this.footerPanel.Controls.Add(this.backButton);
            this.footerPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // burgerMenu
            // 
            this.burgerMenu.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.burgerMenu.Location = new System.Drawing.Point(759, 2);
            // 
            // footerTelverenPanel
            // 
            this.footerTelverenPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.footerTelverenPanel.Location = new System.Drawing.Point(0, 391);
            this.footerTelverenPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // backgroundLoadingbar
            // 
            this.backgroundLoadingbar.Angle = 90;
            this.backgroundLoadingbar.AutoTranslate = false;
            this.backgroundLoadingbar.BackColor = System.Drawing.Color.Gray;
            this.backgroundLoadingbar.BackColor2 = System.Drawing.Color.Silver;
            this.backgroundLoadingbar.BackgroundImage = null;
            this.backgroundLoadingbar.Border = false;
            this.backgroundLoadingbar.BorderColor = System.Drawing.Color.Black;
            this.backgroundLoadingbar.BorderWidth = 0;
            this.backgroundLoadingbar.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.backgroundLoadingbar.Controls.Add(this.foregroundLoadingbar);
            this.backgroundLoadingbar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.backgroundLoadingbar.DoubleBuffered = false;
            this.backgroundLoadingbar.IgnoreClickEvent = false;
            this.backgroundLoadingbar.ImagePath = null;
            this.backgroundLoadingbar.IsVisible = true;
            this.backgroundLoadingbar.Location = new System.Drawing.Point(0, 287);
            this.backgroundLoadingbar.Name = "backgroundLoadingbar";
            this.backgroundLoadingbar.Size = new System.Drawing.Size(800, 52);
            this.backgroundLoadingbar.StyleClass = null;
            this.backgroundLoadingbar.StyleId = "line";
            this.backgroundLoadingbar.TabIndex = 1;
            this.backgroundLoadingbar.Text = "backgroundLoadingbar";
            this.backgroundLoadingbar.Transparent = false;
            // 
            // foregroundLoadingbar
            // 
            this.foregroundLoadingbar.Angle = 90;
            this.foregroundLoadingbar.AutoTranslate = false;
            this.foregroundLoadingbar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(224)))), ((int)(((byte)(255)))));
            this.foregroundLoadingbar.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.foregroundLoadingbar.BackgroundImage = null;
            this.foregroundLoadingbar.Border = false;
            this.foregroundLoadingbar.BorderColor = System.Drawing.Color.Black;
            this.foregroundLoadingbar.BorderWidth = 0;
            this.foregroundLoadingbar.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.foregroundLoadingbar.Dock = System.Windows.Forms.DockStyle.Left;
            this.foregroundLoadingbar.DoubleBuffered = false;
            this.foregroundLoadingbar.IgnoreClickEvent = false;
            this.foregroundLoadingbar.ImagePath = null;
            this.foregroundLoadingbar.IsVisible = true;
            this.foregroundLoadingbar.Location = new System.Drawing.Point(0, 0);
            this.foregroundLoadingbar.Name = "foregroundLoadingbar";
            this.foregroundLoadingbar.Size = new System.Drawing.Size(0, 52);
            this.foregroundLoadingbar.StyleClass = null;
            this.foregroundLoadingbar.StyleId = "line";
            this.foregroundLoadingbar.TabIndex = 2;
            this.foregroundLoadingbar.Text = "foregroundLoadingbar";
            this.foregroundLoadingbar.Transparent = false;
            // 
            // backButton
            // 
            this.backButton.AlignDivisor = 1.5F;
            this.backButton.Angle = 90;
            this.backButton.AutoTranslate = true;
            this.backButton.BackColor2 = null;
            this.backButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("backButton.BackgroundImage")));
            this.backButton.Border = false;
            this.backButton.BorderColor = System.Drawing.Color.Black;
            this.backButton.BorderWidth = 0;
            this.backButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Left;
            this.backButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.backButton.DoubleBuffered = false;
            this.backButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.backButton.ForeColor = System.Drawing.Color.White;
            this.backButton.IgnoreClickEvent = false;
            this.backButton.Image = null;
            this.backButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundBack.png";
            this.backButton.IsVisible = true;
            this.backButton.Location = new System.Drawing.Point(488, 6);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(120, 44);
            this.backButton.StyleClass = null;
            this.backButton.StyleId = "button";
            this.backButton.TabIndex = 4;
            this.backButton.Text = "Zurück";
            this.backButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.backButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Center;
            this.backButton.Transparent = false;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // logBox
            // 
            this.logBox.AcceptsReturn = true;
            this.logBox.AcceptsTab = true;
            this.logBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.logBox.Location = new System.Drawing.Point(0, 0);
            this.logBox.Multiline = true;
            this.logBox.Name = "logBox";
            this.logBox.ReadOnly = true;
            this.logBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.logBox.Size = new System.Drawing.Size(800, 287);
            this.logBox.TabIndex = 2;
            // 
            // MAEV1Updater
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.HeaderSubImage = "Settings.png";
            this.Ident = "Updater";
            this.Name = "Updater";
            this.Text = "Update";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.backgroundLoadingbar.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
