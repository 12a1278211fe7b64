/*
 * Lets the user browse a USB stick mounted under "/Hard Disk" and start an update from a .zip file
 * on it. OnSwitchTo calls ViewFolder on the base folder and, from its result, shows either the
 * file list or the "no stick" label. ViewFolder rebuilds the list on each call with a parent
 * entry, the subfolders and the zip files. Each entry's click delegate keeps its own path and
 * either calls ViewFolder again or starts the update. Starting an update copies the zip, plus a
 * matching .txt if one exists, to the Updater's fixed paths, records the name in Config and
 * switches to the "Updater" form.
 */
namespace RENRIDOR.App.Forms.Settings.Expert.Update
{
    using Telveren;
    using Telveren.Core.Data;
    using Telveren.Gui.Controls;
    using Telveren.Gui.Forms;
    using Telveren.Gui.Forms.Popup;
    using RENRIDOR.App.Forms.Settings.InternetProvider;
    using RENRIDOR.App.Forms.Settings.Network.Ports;
    using RENRIDOR.Core;
    using RENRIDOR.Core.Application.Activities;
    using RENRIDOR.Core.Application.Database;
    using RENRIDOR.Core.Application.Hardware;
    using RENRIDOR.Core.Extensions;
    using System;
    using System.Drawing;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;

    public class USBUpdate : TelverenForm
    {
        #region DESIGNER
        private Telveren.Gui.Controls.TelverenButton backButton;
        /// <summary>
        /// Cleared and refilled by every ViewFolder call that finds the base folder.
        /// </summary>
        private Telveren.Gui.Controls.TelverenList filesList;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Fills the same area as filesList; OnSwitchTo makes exactly one of the two visible.
        /// </summary>
        private Telveren.Gui.Controls.TelverenLabel noStickFoundLabel;

        public USBUpdate()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
        #endregion
        private string _path;

        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        /// <summary>
        /// Root folder treated as the stick. ViewFolder uses it both for the existence check and to
        /// decide whether a "../" entry is needed.
        /// </summary>
        public static string UsbBaseFolder
        {
            get { return "Hard Disk"; }
        }

        public override void OnSwitchTo()
        {
            base.OnSwitchTo();
            // ViewFolder returns false when the base folder is missing or an exception was thrown,
            // so the label is shown in either case.
            bool folderExists = ViewFolder("/" + UsbBaseFolder);

            this.noStickFoundLabel.Visible = !folderExists;
            this.filesList.Visible = folderExists;

            this.Refresh();
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            Pop(1);
        }

        /// <summary>
        /// Zeigt das in <paramref name="path"/> angegebene Verzeichnis an.
        /// </summary>
        /// <param name="path"></param>
        public bool ViewFolder(String path)
        {
            // Stays true unless the base folder is missing or an exception is caught.
            bool retVal = true;
            try
            {
                // Checked again on every call, including navigation from click handlers. When the
                // folder is missing the list keeps its old entries and only the return value
                // reports it.
                if (Directory.Exists("/" + UsbBaseFolder))
                {
                    this.filesList.Clear();
                    this.filesList.AddTopSpacer(true);
                    // For "/Hard Disk" the name equals UsbBaseFolder, so no "../" entry is added.
                    // For "/Hard Disk/x" it is added, and clicking it opens "/Hard Disk".
                    if (new DirectoryInfo(path).Name != UsbBaseFolder)
                    {
                        filesList.AddLabel("../", true, 16, true, delegate(object o, EventArgs e)
                        {
                            // Clicks whose X offset from the form's left edge lies inside the
                            // first NonClickAreaPercent of Width are ignored; every entry uses
                            // this guard. With a value of 10 and a Width of 800, offsets below 80
                            // do nothing.
                            if (MousePosition.X - Location.X >= Globals.NonClickAreaPercent * Width / 100)
                            {
                                ViewFolder(new DirectoryInfo(path).Parent.FullName);
                            }
                        }, true);

                        filesList.AddSpacer(true);
                    }

                    //Verzeichnisse hinzufuegen:
                    string[] list = Directory.GetDirectories(path);
                    int i;
                    for (i = 0; i < list.Length; i++)
                    {
                        // Copied into a local inside the loop so each delegate captures its own
                        // folder rather than the shared index i.
                        String folder = list[i];
                        filesList.AddLabel(new DirectoryInfo(folder).Name + "/", true, 16, true, delegate(object o, EventArgs e)
                        {
                            if (MousePosition.X - Location.X >= Globals.NonClickAreaPercent * Width / 100)
                            {
                                ViewFolder(folder);
                            }
                        }, true);

                        filesList.AddSpacer(true);
                    }

                    // Und Dateien hinzufuegen
                    list = Directory.GetFiles(path);
                    for (i = 0; i < list.Length; i++)
                    {
                        // The filter searches the whole path case-insensitively for ".zip"
                        // anywhere, so "a.ZIP" and "a.zip.bak" are both listed.
                        String file = list[i];

                        //Only show Zip files
                        if (file.IndexOf(".zip", StringComparison.OrdinalIgnoreCase) == -1)
                        {
                            //don't add the file
                        }
                        else
                        {
                            FileInfo fileInfo = new FileInfo(file);
                            filesList.AddLabel(fileInfo.Name, false, 16, true, delegate(object o, EventArgs e)
                            {
                                if (MousePosition.X - Location.X >= Globals.NonClickAreaPercent * Width / 100)
                                {

                                    // The user confirms first and the battery check comes second.
                                    // On battery power only an error is shown and nothing is
                                    // copied.
                                    if (Globals.Ask("Update", "Möchten Sie das Update '$1' starten?", fileInfo.Name))
                                    {
                                        if (Battery.Instance.OnBattery == true)
                                        {
                                            string info = Globals.Translator._("Das Update kann nur im Netzbetrieb gestartet werden.");
                                            InformationPopup.ShowError(info);
                                        }
                                        else
                                        {
                                            try
                                            {
                                                // The name is stored before any copying, so it stays
                                                // set even if a copy below fails.
                                                Config.SetSetting("CurrentUpdateName", fileInfo.Name);
                                                Directory.CreateDirectory("/Update");

                                                if (File.Exists(Updater.UpdateFileZip))
                                                    File.Delete(Updater.UpdateFileZip);
                                                File.Copy(fileInfo.FullName, Updater.UpdateFileZip, true);

                                                // Any earlier hash file is removed, so if no .txt is
                                                // found the new zip is not left paired with an old
                                                // description.
                                                if (File.Exists(Updater.UpdateFileHash))
                                                    File.Delete(Updater.UpdateFileHash);

                                                string hashFile = fileInfo.Name;
                                                int zipIndex = hashFile.IndexOf(".zip", StringComparison.OrdinalIgnoreCase);
                                                // The first ".zip" is replaced by ".txt",
                                                // case-insensitively. "Update_2.ZIP" gives zipIndex
                                                // 8 and becomes "Update_2" + ".txt" + "" =
                                                // "Update_2.txt", and "fw.zip.part" becomes
                                                // "fw.txt.part".
                                                hashFile = hashFile.Substring(0, zipIndex) + ".txt" + hashFile.Substring(zipIndex + 4);
                                                // The description file is looked for in the same
                                                // folder as the chosen zip.
                                                if (File.Exists(fileInfo.DirectoryName + "/" + hashFile))
                                                {
                                                    File.Copy(fileInfo.DirectoryName + "/" + hashFile, Updater.UpdateFileHash, true);
                                                    // Waits on a new event that is never signalled,
                                                    // which blocks the UI thread for 500 ms before
                                                    // switching forms.
                                                    new ManualResetEvent(false).WaitOne(500);
                                                    this.SwitchTo("Updater", true, false);
                                                }
                                                else
                                                {
                                                    // Without the .txt the user may still go on.
                                                    // Declining leaves the copied zip and the stored
                                                    // name in place.
                                                    if (Globals.Ask("Achtung", "Die Beschreibungsdatei '$1' wurde nicht gefunden, möchten Sie das Update trotzdem installieren?", hashFile))
                                                    {

                                                        new ManualResetEvent(false).WaitOne(500);
                                                        this.SwitchTo("Updater", true, false);
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // Logs and reports a failure in any step of the try
                                                // block; steps already done, such as the setting or
                                                // a deleted file, are not rolled back.
                                                Globals.Logger.LogException(ex);
                                                InformationPopup.ShowError(Globals.Translator._("Die gewählte Datei konnte nicht kopiert werden."));
                                            }
                                        }
                                    }
                                }
                            }, true);

                            filesList.AddSpacer(true);
                        }
                    }
                }
                else
                    retVal = false;
            }
            catch (Exception ex)
            {
                // Catches errors from listing the folder itself, for example a path that vanished
                // after the existence check, and reports them as false.
                Globals.Logger.LogException(ex);
                retVal = false;
            }
            this.Refresh();
            return retVal;
        }
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on an explicit Dispose, not from a finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(USBUpdate));
            this.backButton = new Telveren.Gui.Controls.TelverenButton();
            this.filesList = new Telveren.Gui.Controls.TelverenList();
            this.noStickFoundLabel = new Telveren.Gui.Controls.TelverenLabel();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.noStickFoundLabel);
            this.mainPanel.Controls.Add(this.filesList);
            this.mainPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            this.mainPanel.Controls.SetChildIndex(this.filesList, 0);
            this.mainPanel.Controls.SetChildIndex(this.noStickFoundLabel, 0);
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
            this.backButton.Angle = 90;
            this.backButton.AutoTranslate = true;
            this.backButton.BackColor2 = null;
            this.backButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("backButton.BackgroundImage")));
            this.backButton.Border = false;
            this.backButton.BorderColor = System.Drawing.Color.Black;
            this.backButton.BorderWidth = 0;
            this.backButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.TextWithIcon;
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
            this.backButton.TabIndex = 19;
            this.backButton.Text = " Zurück";
            this.backButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.backButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.backButton.Transparent = false;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // filesList
            // 
            this.filesList.Angle = 90;
            this.filesList.AutoTranslate = false;
            this.filesList.BackColor2 = null;
            this.filesList.BackgroundImage = null;
            this.filesList.Border = false;
            this.filesList.BorderColor = System.Drawing.Color.Black;
            this.filesList.BorderWidth = 0;
            this.filesList.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.filesList.DisabledRefresh = false;
            this.filesList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filesList.DoubleBuffered = false;
            this.filesList.IgnoreClickEvent = false;
            this.filesList.ImagePath = null;
            this.filesList.IsVisible = true;
            this.filesList.Location = new System.Drawing.Point(0, 0);
            this.filesList.Maximum = null;
            this.filesList.Minimum = null;
            this.filesList.MinWidth = 0;
            this.filesList.Name = "filesList";
            this.filesList.PerformClickEvent = true;
            this.filesList.PersistentObject = null;
            this.filesList.ReadOnly = false;
            this.filesList.Scrollable = true;
            this.filesList.SelectableItems = false;
            this.filesList.SelectedItem = null;
            this.filesList.SelectedItemsValue = null;
            this.filesList.SelectedObject = null;
            this.filesList.SelectedObject2 = null;
            this.filesList.Size = new System.Drawing.Size(800, 339);
            this.filesList.SoftBorder = false;
            this.filesList.StyleClass = null;
            this.filesList.StyleId = null;
            this.filesList.TabIndex = 1;
            this.filesList.Text = "telverenList1";
            this.filesList.Transparent = false;
            // 
            // noStickFoundLabel
            // 
            this.noStickFoundLabel.Angle = 90;
            this.noStickFoundLabel.AutoSize = false;
            this.noStickFoundLabel.AutoTranslate = true;
            this.noStickFoundLabel.BackColor2 = null;
            this.noStickFoundLabel.BackgroundImage = null;
            this.noStickFoundLabel.Border = false;
            this.noStickFoundLabel.BorderColor = System.Drawing.Color.Black;
            this.noStickFoundLabel.BorderWidth = 0;
            this.noStickFoundLabel.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.noStickFoundLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.noStickFoundLabel.DoubleBuffered = false;
            this.noStickFoundLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular);
            this.noStickFoundLabel.HorizontalAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.noStickFoundLabel.IgnoreClickEvent = false;
            this.noStickFoundLabel.ImagePath = null;
            this.noStickFoundLabel.IsVisible = true;
            this.noStickFoundLabel.Location = new System.Drawing.Point(0, 0);
            this.noStickFoundLabel.Name = "noStickFoundLabel";
            this.noStickFoundLabel.Size = new System.Drawing.Size(800, 339);
            this.noStickFoundLabel.StyleClass = null;
            this.noStickFoundLabel.StyleId = "label";
            this.noStickFoundLabel.TabIndex = 3;
            this.noStickFoundLabel.Text = "Kein USB-Stick erkannt. Bitte stellen Sie sicher das der Stick im Format FAT32 fo" +
    "rmatiert ist.";
            this.noStickFoundLabel.Transparent = true;
            this.noStickFoundLabel.VerticalAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.noStickFoundLabel.WordWrap = true;
            // 
            // USBUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.HeaderSubImage = "Settings.png";
            this.Ident = "USBUpdate";
            this.Name = "USBUpdate";
            this.Text = "Update per USB-Stick";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
