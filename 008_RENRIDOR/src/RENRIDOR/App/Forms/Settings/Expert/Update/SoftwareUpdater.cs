using Telveren;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using static Telveren.Globals;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Popup;
using Ionic.Zip;

namespace RENRIDOR.App.Forms.Settings.Expert.Update
{
    /// <summary>
    /// Software-Installation ("Updater", von WebUpdate und USBUpdate nach dem Herunterladen bzw.
    /// Kopieren aufgerufen): prüft das Update (Updater.UpdateFileZip) gegen seine Beschreibungsdatei
    /// (Updater.UpdateFileHash, Zeile MD5=...; fehlt die Datei, hat der Benutzer die Installation
    /// ohne sie bestätigt), entpackt es nach /Update/Unzipped und übergibt an RENRIDOR.Restart, das
    /// nach dem Beenden des Programms Updater.bat startet (Cleanup, RENRIDOR.Updater, Neustart).
    /// </summary>
    public class SoftwareUpdater : TelverenForm
    {
        public static string UnzipFolder
        {
            get { return "/Update/Unzipped"; }
        }

        public static string RestartProgram
        {
            get { return Path.Combine(Globals.WorkingDir, "RENRIDOR.Restart.exe"); }
        }

        private Telveren.Gui.Controls.TelverenButton backButton;
        private TextBox logBox;
        private IContainer components = null;

        public SoftwareUpdater()
        {
            InitializeComponent();
        }

        public override void OnSwitchTo()
        {
            base.OnSwitchTo();
            logBox.Text = "";
            backButton.Enabled = false;
            // Its own thread, not the Tasker: the install must not wait behind the board's jobs.
            new Thread(() =>
            {
                new ManualResetEvent(false).WaitOne(1000);
                DoInstall();
            }) { IsBackground = true, Name = "UpdateDoInstall" }.Start();
        }

        public void DoInstall()
        {
            bool handedOn = false;
            try
            {
                AddLog(Translator._("Bitte schalten Sie das Gerät während des Aktualisierungsvorgangs nicht aus!"));
                Globals.UpdateRunning = true;
                if (File.Exists(Updater.UpdateFileHash))
                {
                    AddLog(Translator._("Update wird geprüft..."));
                    CheckHash();
                }
                AddLog(Translator._("Update wird entpackt..."));
                if (Directory.Exists(UnzipFolder))
                    Directory.Delete(UnzipFolder, true);
                try
                {
                    using (ZipFile zip = ZipFile.Read(Updater.UpdateFileZip))
                    {
                        zip.ExtractAll(UnzipFolder, ExtractExistingFileAction.OverwriteSilently);
                    }
                }
                catch (ZipException ex)
                {
                    Logger.LogException(ex);
                    throw new Exception(Translator._("Die gewählte Datei ist keine Updatedatei."));
                }
                AddLog(Translator._("Das Gerät wird neu gestartet..."));
                Logger.Info("Update: " + Updater.UpdateFileZip + " entpackt, starte " + RestartProgram);
                Process.Start(RestartProgram, "");
                handedOn = true;
                // RENRIDOR.Restart waits for the program to end before the installer runs.
                Invoke((Action)(() => Application.Exit()));
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                AddLog(ex.Message);
                Invoke((Action)(() => InformationPopup.ShowError(ex.Message)));
            }
            finally
            {
                if (!handedOn)
                {
                    Globals.UpdateRunning = false;
                    Action action = () => { backButton.Enabled = true; };
                    if (backButton.InvokeRequired)
                        backButton.Invoke(action);
                    else
                        action();
                }
            }
        }

        /// <summary>
        /// The description file holds key=value lines; its MD5 line must be the update file's MD5.
        /// </summary>
        private void CheckHash()
        {
            Dictionary<string, string> values = File.ReadAllLines(Updater.UpdateFileHash)
                .Where(l => l.Contains("="))
                .Select(l => l.Split(new[] { '=' }, 2))
                .ToDictionary(k => k[0].Trim(), k => k[1].Trim(), StringComparer.OrdinalIgnoreCase);
            string expected;
            if (!values.TryGetValue("MD5", out expected) || expected == "")
                throw new Exception(Translator._("Update Beschreibung ist fehlerhaft"));
            string actual;
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(Updater.UpdateFileZip))
            {
                actual = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "");
            }
            if (!actual.Equals(expected, StringComparison.OrdinalIgnoreCase))
                throw new Exception(Translator._("Die Update-Datei ist beschädigt."));
        }

        public void AddLog(string log)
        {
            Action action = () =>
            {
                logBox.Text = logBox.Text + log + System.Environment.NewLine;
                logBox.SelectionStart = logBox.Text.Length;
                logBox.ScrollToCaret();
                logBox.Refresh();
            };
            if (logBox.InvokeRequired)
                logBox.Invoke(action);
            else
                action();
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

        private void InitializeComponent()
        {
            this.backButton = new Telveren.Gui.Controls.TelverenButton();
            this.logBox = new System.Windows.Forms.TextBox();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.logBox);
            this.mainPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            // 
            // footerPanel
            // 
            this.footerPanel.Controls.Add(this.backButton);
            this.footerPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // footerTelverenPanel
            // 
            this.footerTelverenPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.footerTelverenPanel.Location = new System.Drawing.Point(0, 391);
            this.footerTelverenPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // backButton
            // 
            this.backButton.AlignDivisor = 1.5F;
            this.backButton.AutoTranslate = true;
            this.backButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Left;
            this.backButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.backButton.ForeColor = System.Drawing.Color.White;
            this.backButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundBack.png";
            this.backButton.Location = new System.Drawing.Point(488, 6);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(120, 44);
            this.backButton.StyleId = "button";
            this.backButton.TabIndex = 4;
            this.backButton.Text = "Zurück";
            this.backButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.backButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Center;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // logBox
            // 
            this.logBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.logBox.Location = new System.Drawing.Point(0, 0);
            this.logBox.Multiline = true;
            this.logBox.Name = "logBox";
            this.logBox.ReadOnly = true;
            this.logBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.logBox.Size = new System.Drawing.Size(800, 339);
            this.logBox.TabIndex = 2;
            // 
            // SoftwareUpdater
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.HeaderSubImage = "Settings.png";
            this.Ident = "Updater";
            this.Name = "SoftwareUpdater";
            this.Text = "Software-Update";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
