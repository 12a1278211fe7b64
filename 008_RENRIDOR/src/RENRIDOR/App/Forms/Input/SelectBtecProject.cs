/*
 * Shows a modal, paged list of cloud project names for the user to pick from, optionally filtered
 * by a name prefix. It either returns the chosen name and id or asks the cloud access object to
 * create a file from the chosen project. The static selectBtecProject entry stores its arguments
 * in static fields, builds the form, fills it through RefreshBtecProjectList and RefreshPage, and
 * shows it as a dialog. Those static fields and the static form reference are shared by every
 * method here. Selection changes, keys and footer buttons close the dialog with OK, Yes or Cancel,
 * and the entry maps the chosen label back to a project id by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Telveren;
using Telveren.Core.Data;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Input;
using System.Text.RegularExpressions;
using RENRIDOR_Cloud_Connection.Classes;
using RENRIDOR_Cloud_Connection.Classes.Btec;


namespace RENRIDOR.App.Forms.Input
{
    public class SelectBtecProject : Telveren.Gui.Forms.TelverenMenuForm
    {

        private static cloudAccess btec;
        private static bool alwaysDownloadFile;
        private static bool showAllfiles;
        /// <summary>
        /// Full project set as passed in; the filtered subset lives in allBtecProjects and is
        /// rebuilt from this on every filter change.
        /// </summary>
        private static btecProjects unfilteredProjects;
        private static string actualPrj;
        private static SelectBtecProject form;
        private string filterString = "";

        private Telveren.Gui.Controls.TelverenList telverenList;
        private Telveren.Gui.Controls.TelverenButtonSmallDark okButton;
        private Telveren.Gui.Controls.TelverenButtonSmallDark backButton;
        private Telveren.Gui.Controls.TelverenButtonSmallDark createFileFromProject;
        private Telveren.Gui.Controls.TelverenLine overlay;
        public Telveren.Gui.Controls.TelverenLine progress;
        private Telveren.Gui.Controls.TelverenLine telverenLine2;
        private Telveren.Gui.Controls.TelverenLine telverenLine3;
        private Telveren.Gui.Controls.TelverenLabel pageLabel;
        private Telveren.Gui.Controls.TelverenButtonSmall nextButton;
        private Telveren.Gui.Controls.TelverenButtonSmall prevButton;
        private Telveren.Gui.Controls.TelverenButtonSmallDark telverenButtonSmallDark1;

        private System.ComponentModel.IContainer components = null;

        public static DialogResult selectBtecProject(btecProjects allProjects, ref string actualProject, ref int actualProjectId, cloudAccess btecAccess, bool showAll, bool onlyChooseProject)
        {
            var prevForm = TelverenForm.Current;

            // onlyChooseProject true means a click on a list entry closes with OK; otherwise a
            // click on a real project creates a file from it.
            alwaysDownloadFile = onlyChooseProject ? false : true;
            showAllfiles = showAll;
            form = new SelectBtecProject();
            btec = btecAccess;
            unfilteredProjects = allProjects;
            form.filterString = "";

            actualPrj = actualProject;

            // Filling the list needs the static fields above to be set first, since RefreshPage
            // reads them through the static form reference.
            form.RefreshBtecProjectList();
            form.createFileFromProject.Visible = showAll;

            TelverenForm.Current = form;
            var status = form.ShowDialog();
            // Restored right after the modal call returns, whatever the result.
            TelverenForm.Current = prevForm;

            if (status == DialogResult.OK || status == DialogResult.Yes)
            {
                if (form.telverenList.SelectedItem != null)
                {
                    actualProject = ((TelverenListLabel)form.telverenList.SelectedItem).Label.Text;
                    // The synthetic "Alle Daten" entry maps to id -1. Otherwise the first project
                    // with an equal name supplies the id; if none matches, actualProjectId keeps
                    // the caller's value.
                    if (actualProject == Globals.Translator._("Alle Daten"))
                        actualProjectId = -1;
                    else
                    {
                        foreach (btcProjectData p in allProjects.results)
                        {
                            if (p.name == actualProject)
                            {
                                actualProjectId = p.id;
                                break;
                            }
                        }
                    }


                }

                return status;
            }
            else
                return status;
        }

        private bool RefreshBtecProjectList()
        {

            // Any new filter starts again at page 1.
            PageOffset = 1;
            allBtecProjects.Clear();
            // Filtern
            foreach (btcProjectData p in unfilteredProjects.results)
            {
                if (!filterString.Equals(""))
                {
                    // Prefix match: the name must contain the filter text starting at index 0, so
                    // filter "Ab" keeps "Abc" but not "xAb". An empty filter keeps every project.
                    if (p.name.IndexOf(filterString) == 0)
                        allBtecProjects.Add(p);
                }
                else
                    allBtecProjects.Add(p);
            }
            form.RefreshButtons();

            //Seiten
            PageCount = 1 + (allBtecProjects.Count - 1) / Globals.ItemsPerPage;
            RefreshPage();

            return true;
        }

        /// <summary>
        /// Filtered projects, in the order of unfilteredProjects.results; paging and id lookup both
        /// read this list.
        /// </summary>
        private static List<btcProjectData> allBtecProjects = new List<btcProjectData>();

        private static int PageOffset = 1;
        public static int PageCount = 0;

        public static void RefreshPage()
        {
            form.telverenList.SuspendDrawing(true);
            form.telverenList.Clear();

            // calc offset
            int itemNumber = 0;
            // Inclusive index range of the page. PageOffset 2 with 10 per page shows items 10 to
            // 19.
            int firstItem = (PageOffset - 1) * Globals.ItemsPerPage;
            int lastItem = firstItem + Globals.ItemsPerPage - 1;

            // Create show
            List<TelverenListItem> sortList = new List<TelverenListItem>();

            // insert data
            form.telverenList.Clear();
            form.telverenList.AddTopSpacer();

            if (showAllfiles)
            {
                // Added before the projects on every page when showAll was requested, so it stays
                // reachable from any page.
                form.telverenList.AddLabelwithEntry(Globals.Translator._("Alle Daten"));
                form.telverenList.AddSpacer();
            }

            // Items
            foreach (btcProjectData p in allBtecProjects)
            {
                if (itemNumber >= firstItem && itemNumber <= lastItem)
                {
                    TelverenListLabel l = form.telverenList.AddLabelwithEntry(p.name);
                    // Marks the caller's current project if it falls on this page.
                    if (p.name == actualPrj)
                        form.telverenList.SelectedItem = l;

                    form.telverenList.AddSpacer();
                }
                itemNumber++;
            }

            // Preselect
            if (form.telverenList.Items.Count > 1)
                form.telverenList.SelectedItem = form.telverenList.Items.ElementAt(1);
            else
                form.telverenList.SelectedItem = null;

            form.telverenList.ResumeDrawing();
        }

        #region Constructor, Dispose

        public SelectBtecProject()
        {
            InitializeComponent();

            // KeyPreview lets SelectDbForm_KeyPress see keys before the focused control does.
            KeyPreview = true;
            KeyPress += SelectDbForm_KeyPress;

            // The progress line docks inside the overlay, and both are handed to the cloud access
            // object while a file is created.
            progress.Dock = DockStyle.Left;
            overlay.Dock = DockStyle.Fill;

            //Trick: Alles raustauschen
            overlay.Visible = true;
            overlay.Refresh();
            overlay.Visible = false;
            overlay.Refresh();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion


        public void RefreshButtons()
        {
            okButton.Enabled = telverenList.SelectedItem != null;
            // getSelectedProjectID returns -1 for "Alle Daten", for no selection and for an
            // unmatched name, so file creation is only enabled for a real project.
            createFileFromProject.Enabled = getSelectedProjectID() > -1;
            form.prevButton.Enabled = PageOffset > 1;
            form.nextButton.Enabled = PageOffset < PageCount;
            // Guards only the label text; the next and previous states above are already set by
            // then.
            if (PageCount == 0) PageCount = 1;
            form.pageLabel.Text = PageOffset.ToString() + "/" + PageCount.ToString();

        }



        private void saveButton_Click(object sender, EventArgs e)
        {
            try
            {
                // When the create button is hidden, OK still creates the file.
                // createFileFromProject_Click closes with Yes, and the result is then set to OK;
                // the entry treats both the same.
                if (!createFileFromProject.Visible)
                {
                    okButton.Visible = false;
                    createFileFromProject_Click(sender, e);
                }
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex) { Globals.Logger.LogException(ex); }

        }

        private void backButton_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex) { Globals.Logger.LogException(ex); }
        }

        private void telverenList_SelectedItemChanged(object sender, EventArgs e)
        {

            try
            {
                RefreshButtons();
                // Acts only on click-driven changes whose pointer X, relative to the form's left
                // edge, lies beyond NonClickAreaPercent of the width. With a width of 800 and 20
                // percent, that means X of at least 160.
                if (telverenList.SelectedObject != null && telverenList.PerformClickEvent && (MousePosition.X - Location.X) >= Globals.NonClickAreaPercent * Width / 100)
                {
                    if(alwaysDownloadFile)
                    {
                        // "Alle Daten" has id -1, so a click on it does nothing in download mode.
                        if (getSelectedProjectID() > -1)
                            createFileFromProject_Click(sender, e);
                    }
                    else {
                        DialogResult = DialogResult.OK;
                        Close();
                    }
                }
            }
            catch (Exception ex) { Globals.Logger.LogException(ex); }

        }


        private void SelectDbForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            if ((e.KeyChar == '\r') || (e.KeyChar == '\n'))
            {
                saveButton_Click(sender, e);
            }
            else if (e.KeyChar == (char)19)
            {
                saveButton_Click(sender, e);
            }
            else if (e.KeyChar == (char)Keys.Tab)
            {
                // Tab moves the selection to the next label after the current one. Spacer items
                // are skipped by the exact type-name check.
                bool afterSelected = false;
                TelverenListItem first = telverenList.SelectedItem;
                int pos = 0;
                int posLabel = 0;
                foreach (TelverenListItem item in telverenList.Items)
                {
                    if (item == telverenList.SelectedItem)
                        afterSelected = true;
                    else
                    {
                        // Suche das nächste Label
                        if (afterSelected)
                        {
                            string tp = item.GetType().ToString();
                            // The exact type name is compared, so subclasses of TelverenListLabel
                            // are skipped. The loop keeps going, but afterSelected is reset, so
                            // only the first label after the selection is taken.
                            if (item.GetType().ToString().Equals("Telveren.Gui.Controls.TelverenListLabel"))
                            {
                                if (item != null)
                                    telverenList.SelectedItem = item;
                                afterSelected = false;
                                posLabel = pos;
                            }
                        }
                    }
                    pos++;
                }
                // keines gefunden -> erstes Label
                if (first == telverenList.SelectedItem && telverenList.Items.Count > 1)
                {
                    telverenList.SelectedItem = telverenList.Items.ElementAt(1);
                    telverenList.ScrollToPosition(0);
                }
                // Scrolle zu diesem Label
                if (telverenList.Items.Count > 16)
                {
                    if (telverenList.SelectedItem.Location.Y < telverenList.ContentHeight - telverenList.Size.Height)
                        telverenList.ScrollToPosition(-telverenList.SelectedItem.Location.Y);
                    else
                        telverenList.ScrollToPosition(-(telverenList.ContentHeight - telverenList.Size.Height));
                }
            }
            else if (e.KeyChar == (char)27) // <ESC>-key
            {
                backButton_Click(sender, e);
            }
            // Every key is marked handled, so the list itself never receives key presses while
            // this form is open.
            e.Handled = true;
        }

        private int getSelectedProjectID()
        {
            int ret = -1;
            if (telverenList.SelectedItem == null)
                return ret;

            // The cast assumes the selected item is a TelverenListLabel.
            string sn = ((TelverenListLabel)telverenList.SelectedItem).Label.Text;

            if (sn == Globals.Translator._("Alle Daten"))
                ret = -1;
            else
            {
                // Searches only the filtered list; the first project with an equal name wins.
                foreach (btcProjectData p in allBtecProjects)
                {
                    if (p.name == sn)
                    {
                        ret = p.id;
                        break;
                    }
                }
            }
            return ret;

        }

        public static string removeIllegalFileNameChars(string input, string replacement = "")
        {
            // Strips the characters \ / : * ? " < > |, so "A/B:C" becomes "ABC" with the default
            // empty replacement.
            Regex regex = new Regex("[\\\\/:*?\"<>|]");
            return regex.Replace(input, replacement);
        }


        /// <summary>
        /// Neue Datei anlegen und mit ausgewähltem Projekt verbinden
        /// </summary>
        private void createFileFromProject_Click(object sender, EventArgs e)
        {
            try
            {
                int projId = getSelectedProjectID();
                // The displayed name, with path-invalid characters removed, is passed to the cloud
                // access object.
                string projName = removeIllegalFileNameChars(((TelverenListLabel)telverenList.SelectedItem).Label.Text, "");

                // The progress and overlay lines are given to the download so it can show its
                // progress in this footer.
                btec.createFileFromProject(projId, projName, progress, overlay);

                // Yes tells the caller that a file was created, not just a project chosen. If an
                // exception is thrown, it is logged and the dialog stays open.
                DialogResult = DialogResult.Yes;
                Close();

            }
            catch (Exception ex) { Globals.Logger.LogException(ex); }
        }



        #region Unused Events


        private void SelectBtecProject_GotFocus(object sender, EventArgs e)
        {

        }

        private void SelectBtecProject_LostFocus(object sender, EventArgs e)
        {

        }

        private void nextButton_Click(object sender, EventArgs e)
        {

        }

        private void prevButton_Click(object sender, EventArgs e)
        {

        }



        #endregion

        private void nextButton_Click_1(object sender, EventArgs e)
        {
            try
            {
                // Clamped to PageCount and redrawn; RefreshPage only rebuilds the list contents.
                PageOffset = PageOffset + 1;
                if (PageOffset > PageCount)
                {
                    PageOffset = PageCount;
                }
                RefreshPage();
            }
            catch (Exception ex) { Globals.Logger.LogException(ex); }
        }

        private void prevButton_Click_1(object sender, EventArgs e)
        {
            try
            {
                // Lowered by one and clamped at 0, then the list is redrawn for the new offset.
                PageOffset = PageOffset - 1;
                if (PageOffset < 0)
                {
                    PageOffset = 0;
                }
                RefreshPage();
            }
            catch (Exception ex) { Globals.Logger.LogException(ex); }
        }

        private void telverenButtonSmallDark1_Click(object sender, EventArgs e)
        {

            // The on-screen keyboard hands back the typed prefix. A null value leaves the filter
            // unchanged, while an empty string clears it and lists every project again.
            KeyboardForm.GetValue((string comment) =>
            {
                if (comment != null)
                {
                    filterString = comment;
                    RefreshBtecProjectList();
                }

            }, Globals.Translator._("Filter nach Projekten die wie folgt beginnen"));


        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the footer controls and wires them to their handlers. OK runs saveButton_Click,
        /// the arrows run the _1 paging handlers, and the search button opens the filter keyboard.
        /// The overlay holds the progress line, and both start hidden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectBtecProject));
            this.telverenList = new Telveren.Gui.Controls.TelverenList();
            this.okButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.backButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.createFileFromProject = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.overlay = new Telveren.Gui.Controls.TelverenLine();
            this.progress = new Telveren.Gui.Controls.TelverenLine();
            this.telverenLine2 = new Telveren.Gui.Controls.TelverenLine();
            this.telverenLine3 = new Telveren.Gui.Controls.TelverenLine();
            this.pageLabel = new Telveren.Gui.Controls.TelverenLabel();
            this.nextButton = new Telveren.Gui.Controls.TelverenButtonSmall();
            this.prevButton = new Telveren.Gui.Controls.TelverenButtonSmall();
            this.telverenButtonSmallDark1 = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.overlay.SuspendLayout();
            this.progress.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.telverenList);
            this.mainPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.mainPanel.Size = new System.Drawing.Size(800, 344);
            // 
            // footerPanel
            // 
            this.footerPanel.Controls.Add(this.telverenButtonSmallDark1);
            this.footerPanel.Controls.Add(this.overlay);
            this.footerPanel.Controls.Add(this.pageLabel);
            this.footerPanel.Controls.Add(this.nextButton);
            this.footerPanel.Controls.Add(this.prevButton);
            this.footerPanel.Controls.Add(this.createFileFromProject);
            this.footerPanel.Controls.Add(this.okButton);
            this.footerPanel.Controls.Add(this.backButton);
            this.footerPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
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
            this.footerTelverenPanel.Location = new System.Drawing.Point(0, 396);
            this.footerTelverenPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // telverenList
            // 
            this.telverenList.Angle = 90;
            this.telverenList.AutoTranslate = false;
            this.telverenList.BackColor2 = null;
            this.telverenList.BackgroundImage = null;
            this.telverenList.Border = false;
            this.telverenList.BorderColor = System.Drawing.Color.Black;
            this.telverenList.BorderWidth = 0;
            this.telverenList.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.telverenList.DisabledRefresh = false;
            this.telverenList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.telverenList.DoubleBuffered = false;
            this.telverenList.IgnoreClickEvent = false;
            this.telverenList.ImagePath = null;
            this.telverenList.IsVisible = true;
            this.telverenList.Location = new System.Drawing.Point(0, 0);
            this.telverenList.Maximum = null;
            this.telverenList.Minimum = null;
            this.telverenList.MinWidth = 0;
            this.telverenList.Name = "telverenList";
            this.telverenList.PerformClickEvent = false;
            this.telverenList.PersistentObject = null;
            this.telverenList.ReadOnly = false;
            this.telverenList.Scrollable = true;
            this.telverenList.SelectableItems = true;
            this.telverenList.SelectedItem = null;
            this.telverenList.SelectedItemsValue = null;
            this.telverenList.SelectedObject = null;
            this.telverenList.SelectedObject2 = null;
            this.telverenList.Size = new System.Drawing.Size(800, 344);
            this.telverenList.SoftBorder = false;
            this.telverenList.StyleClass = null;
            this.telverenList.StyleId = null;
            this.telverenList.TabIndex = 1;
            this.telverenList.Text = "telverenList";
            this.telverenList.Transparent = true;
            this.telverenList.SelectedItemChanged += new System.EventHandler(this.telverenList_SelectedItemChanged);
            // 
            // okButton
            // 
            this.okButton.AlignDivisor = 1.5F;
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left));
            this.okButton.Angle = 90;
            this.okButton.AutoTranslate = true;
            this.okButton.BackColor2 = null;
            this.okButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("okButton.BackgroundImage")));
            this.okButton.Border = false;
            this.okButton.BorderColor = System.Drawing.Color.Black;
            this.okButton.BorderWidth = 0;
            this.okButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.SmallDarkIcon;
            this.okButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.okButton.DoubleBuffered = false;
            this.okButton.Enabled = false;
            this.okButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.okButton.ForeColor = System.Drawing.Color.White;
            this.okButton.IgnoreClickEvent = false;
            this.okButton.Image = null;
            this.okButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundStart.png";
            this.okButton.IsVisible = true;
            this.okButton.Location = new System.Drawing.Point(414, 7);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(91, 44);
            this.okButton.StyleClass = null;
            this.okButton.StyleId = "button";
            this.okButton.TabIndex = 14;
            this.okButton.Text = "OK";
            this.okButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.okButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.okButton.Transparent = false;
            this.okButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // backButton
            // 
            this.backButton.AlignDivisor = 1.5F;
            this.backButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left));
            this.backButton.Angle = 90;
            this.backButton.AutoTranslate = true;
            this.backButton.BackColor2 = null;
            this.backButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("backButton.BackgroundImage")));
            this.backButton.Border = false;
            this.backButton.BorderColor = System.Drawing.Color.Black;
            this.backButton.BorderWidth = 0;
            this.backButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.SmallDarkIcon;
            this.backButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.backButton.DoubleBuffered = false;
            this.backButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.backButton.ForeColor = System.Drawing.Color.White;
            this.backButton.IgnoreClickEvent = false;
            this.backButton.Image = null;
            this.backButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundBack.png";
            this.backButton.IsVisible = true;
            this.backButton.Location = new System.Drawing.Point(511, 7);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(97, 44);
            this.backButton.StyleClass = null;
            this.backButton.StyleId = "button";
            this.backButton.TabIndex = 13;
            this.backButton.Text = "Zurück";
            this.backButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.backButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.backButton.Transparent = false;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // createFileFromProject
            // 
            this.createFileFromProject.AlignDivisor = 1.5F;
            this.createFileFromProject.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left));
            this.createFileFromProject.Angle = 90;
            this.createFileFromProject.AutoTranslate = true;
            this.createFileFromProject.BackColor2 = null;
            this.createFileFromProject.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("createFileFromProject.BackgroundImage")));
            this.createFileFromProject.Border = false;
            this.createFileFromProject.BorderColor = System.Drawing.Color.Black;
            this.createFileFromProject.BorderWidth = 0;
            this.createFileFromProject.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.SmallDark;
            this.createFileFromProject.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.createFileFromProject.DoubleBuffered = false;
            this.createFileFromProject.Enabled = false;
            this.createFileFromProject.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.createFileFromProject.ForeColor = System.Drawing.Color.White;
            this.createFileFromProject.IgnoreClickEvent = false;
            this.createFileFromProject.Image = null;
            this.createFileFromProject.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.createFileFromProject.IsVisible = true;
            this.createFileFromProject.Location = new System.Drawing.Point(202, 7);
            this.createFileFromProject.Name = "createFileFromProject";
            this.createFileFromProject.Size = new System.Drawing.Size(114, 44);
            this.createFileFromProject.StyleClass = null;
            this.createFileFromProject.StyleId = "button";
            this.createFileFromProject.TabIndex = 15;
            this.createFileFromProject.Text = "Datei erzeugen";
            this.createFileFromProject.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.createFileFromProject.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.createFileFromProject.Transparent = false;
            this.createFileFromProject.Click += new System.EventHandler(this.createFileFromProject_Click);
            // 
            // overlay
            // 
            this.overlay.Angle = 90;
            this.overlay.AutoTranslate = false;
            this.overlay.BackColor = System.Drawing.Color.Gray;
            this.overlay.BackColor2 = System.Drawing.Color.Silver;
            this.overlay.BackgroundImage = null;
            this.overlay.Border = false;
            this.overlay.BorderColor = System.Drawing.Color.Black;
            this.overlay.BorderWidth = 0;
            this.overlay.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.overlay.Controls.Add(this.progress);
            this.overlay.Controls.Add(this.telverenLine3);
            this.overlay.DoubleBuffered = false;
            this.overlay.IgnoreClickEvent = false;
            this.overlay.ImagePath = null;
            this.overlay.IsVisible = true;
            this.overlay.Location = new System.Drawing.Point(702, 7);
            this.overlay.Name = "overlay";
            this.overlay.Size = new System.Drawing.Size(72, 53);
            this.overlay.StyleClass = null;
            this.overlay.StyleId = "line";
            this.overlay.TabIndex = 35;
            this.overlay.Text = "telverenLine1";
            this.overlay.Transparent = false;
            this.overlay.Visible = false;
            // 
            // progress
            // 
            this.progress.Angle = 90;
            this.progress.AutoTranslate = false;
            this.progress.BackColor = System.Drawing.Color.FromArgb(128, 224, 255);
            this.progress.BackColor2 = System.Drawing.Color.FromArgb(0, 0, 192);
            this.progress.BackgroundImage = null;
            this.progress.Border = false;
            this.progress.BorderColor = System.Drawing.Color.Black;
            this.progress.BorderWidth = 0;
            this.progress.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.progress.Controls.Add(this.telverenLine2);
            this.progress.DoubleBuffered = false;
            this.progress.IgnoreClickEvent = false;
            this.progress.ImagePath = null;
            this.progress.IsVisible = true;
            this.progress.Location = new System.Drawing.Point(3, 6);
            this.progress.Name = "progress";
            this.progress.Size = new System.Drawing.Size(53, 41);
            this.progress.StyleClass = null;
            this.progress.StyleId = "line";
            this.progress.TabIndex = 34;
            this.progress.Text = "telverenLine1";
            this.progress.Transparent = false;
            this.progress.Visible = false;
            // 
            // telverenLine2
            // 
            this.telverenLine2.Angle = 90;
            this.telverenLine2.AutoTranslate = false;
            this.telverenLine2.BackColor = System.Drawing.Color.FromArgb(128, 224, 255);
            this.telverenLine2.BackColor2 = System.Drawing.Color.FromArgb(0, 0, 192);
            this.telverenLine2.BackgroundImage = null;
            this.telverenLine2.Border = false;
            this.telverenLine2.BorderColor = System.Drawing.Color.Black;
            this.telverenLine2.BorderWidth = 0;
            this.telverenLine2.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.telverenLine2.Dock = System.Windows.Forms.DockStyle.Left;
            this.telverenLine2.DoubleBuffered = false;
            this.telverenLine2.IgnoreClickEvent = false;
            this.telverenLine2.ImagePath = null;
            this.telverenLine2.IsVisible = true;
            this.telverenLine2.Location = new System.Drawing.Point(0, 0);
            this.telverenLine2.Name = "telverenLine2";
            this.telverenLine2.Size = new System.Drawing.Size(0, 41);
            this.telverenLine2.StyleClass = null;
            this.telverenLine2.StyleId = "line";
            this.telverenLine2.TabIndex = 0;
            this.telverenLine2.Text = "telverenLine2";
            this.telverenLine2.Transparent = false;
            // 
            // telverenLine3
            // 
            this.telverenLine3.Angle = 90;
            this.telverenLine3.AutoTranslate = false;
            this.telverenLine3.BackColor = System.Drawing.Color.FromArgb(128, 224, 255);
            this.telverenLine3.BackColor2 = System.Drawing.Color.FromArgb(0, 0, 192);
            this.telverenLine3.BackgroundImage = null;
            this.telverenLine3.Border = false;
            this.telverenLine3.BorderColor = System.Drawing.Color.Black;
            this.telverenLine3.BorderWidth = 0;
            this.telverenLine3.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.telverenLine3.Dock = System.Windows.Forms.DockStyle.Left;
            this.telverenLine3.DoubleBuffered = false;
            this.telverenLine3.IgnoreClickEvent = false;
            this.telverenLine3.ImagePath = null;
            this.telverenLine3.IsVisible = true;
            this.telverenLine3.Location = new System.Drawing.Point(0, 0);
            this.telverenLine3.Name = "telverenLine3";
            this.telverenLine3.Size = new System.Drawing.Size(0, 53);
            this.telverenLine3.StyleClass = null;
            this.telverenLine3.StyleId = "line";
            this.telverenLine3.TabIndex = 0;
            this.telverenLine3.Text = "telverenLine3";
            this.telverenLine3.Transparent = false;
            // 
            // pageLabel
            // 
            this.pageLabel.Angle = 90;
            this.pageLabel.AutoSize = false;
            this.pageLabel.AutoTranslate = false;
            this.pageLabel.BackColor2 = null;
            this.pageLabel.BackgroundImage = null;
            this.pageLabel.Border = false;
            this.pageLabel.BorderColor = System.Drawing.Color.Black;
            this.pageLabel.BorderWidth = 0;
            this.pageLabel.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.pageLabel.DoubleBuffered = false;
            this.pageLabel.ForeColor = System.Drawing.Color.White;
            this.pageLabel.HorizontalAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.pageLabel.IgnoreClickEvent = false;
            this.pageLabel.ImagePath = null;
            this.pageLabel.IsVisible = true;
            this.pageLabel.Location = new System.Drawing.Point(62, 7);
            this.pageLabel.Name = "pageLabel";
            this.pageLabel.Size = new System.Drawing.Size(62, 44);
            this.pageLabel.StyleClass = null;
            this.pageLabel.StyleId = "label";
            this.pageLabel.TabIndex = 38;
            this.pageLabel.Text = "1 von 1";
            this.pageLabel.Transparent = true;
            this.pageLabel.VerticalAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.pageLabel.WordWrap = true;
            // 
            // nextButton
            // 
            this.nextButton.AlignDivisor = 1.5F;
            this.nextButton.Angle = 90;
            this.nextButton.AutoTranslate = false;
            this.nextButton.BackColor2 = null;
            this.nextButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("nextButton.BackgroundImage")));
            this.nextButton.Border = false;
            this.nextButton.BorderColor = System.Drawing.Color.Black;
            this.nextButton.BorderWidth = 0;
            this.nextButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Normal;
            this.nextButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.nextButton.DoubleBuffered = false;
            this.nextButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.nextButton.ForeColor = System.Drawing.Color.White;
            this.nextButton.IgnoreClickEvent = false;
            this.nextButton.Image = null;
            this.nextButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.nextButton.IsVisible = true;
            this.nextButton.Location = new System.Drawing.Point(130, 7);
            this.nextButton.Name = "nextButton";
            this.nextButton.Size = new System.Drawing.Size(53, 44);
            this.nextButton.StyleClass = null;
            this.nextButton.StyleId = "button";
            this.nextButton.TabIndex = 37;
            this.nextButton.Text = ">>";
            this.nextButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.nextButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.nextButton.Transparent = false;
            this.nextButton.Click += new System.EventHandler(this.nextButton_Click_1);
            // 
            // prevButton
            // 
            this.prevButton.AlignDivisor = 1.5F;
            this.prevButton.Angle = 90;
            this.prevButton.AutoTranslate = false;
            this.prevButton.BackColor2 = null;
            this.prevButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("prevButton.BackgroundImage")));
            this.prevButton.Border = false;
            this.prevButton.BorderColor = System.Drawing.Color.Black;
            this.prevButton.BorderWidth = 0;
            this.prevButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Normal;
            this.prevButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.prevButton.DoubleBuffered = false;
            this.prevButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.prevButton.ForeColor = System.Drawing.Color.White;
            this.prevButton.IgnoreClickEvent = false;
            this.prevButton.Image = null;
            this.prevButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.prevButton.IsVisible = true;
            this.prevButton.Location = new System.Drawing.Point(3, 7);
            this.prevButton.Name = "prevButton";
            this.prevButton.Size = new System.Drawing.Size(53, 44);
            this.prevButton.StyleClass = null;
            this.prevButton.StyleId = "button";
            this.prevButton.TabIndex = 36;
            this.prevButton.Text = "<<";
            this.prevButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.prevButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.prevButton.Transparent = false;
            this.prevButton.Click += new System.EventHandler(this.prevButton_Click_1);
            // 
            // telverenButtonSmallDark1
            // 
            this.telverenButtonSmallDark1.AlignDivisor = 1.5F;
            this.telverenButtonSmallDark1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left));
            this.telverenButtonSmallDark1.Angle = 90;
            this.telverenButtonSmallDark1.AutoTranslate = true;
            this.telverenButtonSmallDark1.BackColor2 = null;
            this.telverenButtonSmallDark1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("telverenButtonSmallDark1.BackgroundImage")));
            this.telverenButtonSmallDark1.Border = false;
            this.telverenButtonSmallDark1.BorderColor = System.Drawing.Color.Black;
            this.telverenButtonSmallDark1.BorderWidth = 0;
            this.telverenButtonSmallDark1.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.SmallDark;
            this.telverenButtonSmallDark1.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.telverenButtonSmallDark1.DoubleBuffered = false;
            this.telverenButtonSmallDark1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.telverenButtonSmallDark1.ForeColor = System.Drawing.Color.White;
            this.telverenButtonSmallDark1.IgnoreClickEvent = false;
            this.telverenButtonSmallDark1.Image = null;
            this.telverenButtonSmallDark1.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.telverenButtonSmallDark1.IsVisible = true;
            this.telverenButtonSmallDark1.Location = new System.Drawing.Point(322, 7);
            this.telverenButtonSmallDark1.Name = "telverenButtonSmallDark1";
            this.telverenButtonSmallDark1.Size = new System.Drawing.Size(86, 44);
            this.telverenButtonSmallDark1.StyleClass = null;
            this.telverenButtonSmallDark1.StyleId = "button";
            this.telverenButtonSmallDark1.TabIndex = 39;
            this.telverenButtonSmallDark1.Text = "Suchen";
            this.telverenButtonSmallDark1.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.telverenButtonSmallDark1.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.telverenButtonSmallDark1.Transparent = false;
            this.telverenButtonSmallDark1.Click += new System.EventHandler(this.telverenButtonSmallDark1_Click);
            // 
            // SelectBtecProject
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(800, 460);
            this.HeaderSubImage = "Btec.png";
            this.Ident = "SelectDB";
            this.Name = "SelectBtecProject";
            this.Text = "Projekt wählen";
            this.GotFocus += new System.EventHandler(this.SelectBtecProject_GotFocus);
            this.LostFocus += new System.EventHandler(this.SelectBtecProject_LostFocus);
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.overlay.ResumeLayout(false);
            this.progress.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
