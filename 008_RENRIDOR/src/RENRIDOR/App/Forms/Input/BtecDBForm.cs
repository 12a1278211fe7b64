/*
 * Shows local SQLite database files (.db and .db3) from a storage folder in the left list and the
 * BTEC cloud's database files in the right list, and moves the selected file between them with one
 * action button that uploads or downloads. InitForm must run after construction: it builds the
 * cloudAccess client from the active user's credentials and reads the BTEC user. It then fills the
 * local list through initLocalFiles, the LocalFiles setter and RefreshLocalFileList, and fills the
 * cloud list through addDbFromProject and RefreshBtecFileList. Selecting a row in one list clears
 * the other, and the list that holds the selection decides which page counters the prev and next
 * buttons move and what the action button does. Per-user comment lists are stored in a table of
 * the user database with MAXCOMMENTS text columns.
 */
using User = RENRIDOR.Core.Model.UserDB.User;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Telveren.Core.Data;
using Telveren.Core.Support;
using Telveren.Gui.Forms;
using Telveren.Gui.Controls;
using Telveren.Gui.Support;
using Telveren;
using RENRIDOR_Cloud_Connection.Classes;
using RENRIDOR.Core;
using RENRIDOR.Core.Data;
using RENRIDOR.Core.Model.UserDB;
using static Telveren.Globals;
using RENRIDOR.App.Forms.Tests.Auto;
using static RENRIDOR.Core.Model.Registry;
using RENRIDOR.App.Forms.Settings.Database;
using System.IO;
using RENRIDOR_Cloud_Connection.Classes.Btec;
using Newtonsoft.Json;
using Ionic.Zip;
using System.Linq;

namespace RENRIDOR.App.Forms.Input
{
    public partial class BtecDBForm : TelverenMenuForm
    {
        /// <summary>
        /// BTEC account data read in InitForm; its last_project name and id drive the project
        /// filter of every cloud list request and the project id sent with uploads, so it must be
        /// set before any other cloud call.
        /// </summary>
        private btecUser btecUser;
        /// <summary>
        /// Set by initLocalFiles; RefreshLocalFileList only builds rows when this is true.
        /// </summary>
        private bool foundSDCard = false;
        /// <summary>
        /// Folder chosen by initLocalFiles; downloads are written into it and local files are
        /// listed from it.
        /// </summary>
        private string dbDir;
        /// <summary>
        /// Last deserialized file-list response; addDbFromProject takes its count to compute
        /// BtecPageCount.
        /// </summary>
        private btecFiles file;

        /// <summary>
        /// Page numbers are 1-based; LocalPageCount is recomputed by the LocalFiles setter.
        /// </summary>
        private int LocalPageOffset = 1;
        public int LocalPageCount = 0;

        /// <summary>
        /// Cloud page number, 1-based, reset to 1 whenever addDbFromProject reloads the list for a
        /// project.
        /// </summary>
        private int BtecPageOffset = 1;
        public int BtecPageCount = 0;
        public bool refreshLocalFiles = false;



        /// <summary>
        /// Cloud client, null until InitForm creates it; every cloud request goes through it.
        /// </summary>
        private cloudAccess btec = null;

        /// <summary>
        /// Local row selected before the current one, kept so setBtecIcon can redraw its icon
        /// without the selected variant.
        /// </summary>
        private TelverenListLabel oldSelectedItem = null;
        /// <summary>
        /// Current position in the state cycle that readBtecInformation steps through.
        /// </summary>
        private BtecState lastresult = BtecState.unknown;
        public DatabaseListItem<IDatabase> BtecDatabase { get; set; }

        /// <summary>
        /// Entries of the current cloud page in the same order as their list rows; RefreshButtons
        /// and downloadBtecFile map a selected row's TabIndex to a position in this list.
        /// </summary>
        private List<btecFilesEntry> btecFileList = new List<btecFilesEntry>();

        private List<FileInfo> _items = new List<FileInfo>();
        /// <summary>
        /// Number of CommentN columns in the comments table, used when creating, reading and
        /// writing it.
        /// </summary>
        private readonly int MAXCOMMENTS = 10;
        private bool uploadInProgress = false;

        public BtecDBForm()
        {
            InitializeComponent();
            // Lets the form see key events before the focused control does.
            KeyPreview = true;
        }

        public void InitForm()
        {
            // Loading stays set for the whole setup; the catch below clears it before rethrowing
            // so a failed cloud login does not leave the form in loading state.
            Loading = true;

            btecFileLabel.Text = "";
            btecFileLabel.Refresh();

            // Shows the overlay once after docking it to fill the footer so its width is laid out,
            // then aligns the close button 10 px from its right edge; with an overlay 800 px wide
            // and the 74 px button, Left becomes 716.
            progress.Dock = DockStyle.Left;
            overlay.Dock = DockStyle.Fill;
            overlay.Visible = true;
            overlay.Refresh();
            close.Left = overlay.Width - close.Width - 10;
            overlay.Visible = false;
            overlay.Refresh();

            string result;
            try
            {
                // The proxy address and port come from the proxy settings only when they are
                // enabled; otherwise an empty address with port 8080 is passed.
                if (PROXY.Instance.EnableProxy)
                    btec = new cloudAccess(User.ActiveUser.CloudUserName, User.ActiveUser.cloudPassword, User.ActiveUser.CloudToken, PROXY.Instance.ProxyAddress, PROXY.Instance.ProxyPort);
                else
                    btec = new cloudAccess(User.ActiveUser.CloudUserName, User.ActiveUser.cloudPassword, User.ActiveUser.CloudToken, "", 8080);

                // The BTEC user is read as JSON; any failure here or in the constructor is
                // rethrown to the caller of InitForm.
                result = btec.getData(btecCommands.rdBtecUser);
                btecUser = JsonConvert.DeserializeObject<btecUser>(result);
            }
            catch (Exception)
            {
                Loading = false;
                throw;
            }


            // Local files are listed before the cloud header is built, so the left column is
            // filled even if a later cloud request fails inside addDbFromProject.
            initLocalFiles();

            // With projects enabled the header row gets chooseBtecProject as its click handler, so
            // clicking it opens the project picker; without projects no handler is attached.
            if (btecUser.company_enable_projects)
                BtecDatabase = new DatabaseListItem<IDatabase>(btecHeader, "Projekt", Program.AppDb, chooseBtecProject);
            else
                BtecDatabase = new DatabaseListItem<IDatabase>(btecHeader, "BTEC  Dateien", Program.AppDb, null);

            // Switching AutoSize on and off lets the label take its natural width for the text
            // while the original height x is restored.
            int x = BtecDatabase.KeyLabel.Height;
            BtecDatabase.KeyLabel.AutoSize = true;
            BtecDatabase.KeyLabel.Refresh();
            BtecDatabase.KeyLabel.AutoSize = false;
            BtecDatabase.KeyLabel.Height = x;


            if (btecUser.company_enable_projects)
                BtecDatabase.ValueLabel.Text = btecUser.actualProject;
            else
                BtecDatabase.ValueLabel.Text = "";

            BtecDatabase.ValueLabel.AutoSize = true;
            BtecDatabase.ValueLabel.Refresh();
            BtecDatabase.ValueLabel.AutoSize = false;
            BtecDatabase.ValueLabel.Height = x;

            // The value label starts 5 px right of the key label and takes the width left after
            // the image and key label, right-aligned.
            BtecDatabase.ValueLabel.Location = new Point(BtecDatabase.KeyLabel.Width + 5, 0);
            BtecDatabase.ValueLabel.Width = BtecDatabase.Width - BtecDatabase.Image.Width - BtecDatabase.KeyLabel.Width - 5;
            BtecDatabase.ValueLabel.HorizontalAlign = TelverenHorizontalAlign.Right;

            // With no last project an empty project name is used as the filter value.
            if (btecUser.last_project != null)
                addDbFromProject(btecUser.last_project.name);
            else
                addDbFromProject("");


            btecHeader.AddItem(BtecDatabase);
            // The local header copies the cloud header's size so both columns line up.
            btecHeader.Size = BtecDatabase.Size;
            localHeader.Size = btecHeader.Size;
            Loading = false;
            Refresh();
            RefreshButtons();
        }

        /// <summary>
        /// includeHeader is false on reloads so a second header row is not added to localHeader.
        /// </summary>
        private void initLocalFiles(bool includeHeader = true)
        {
            string Def_Sdcard = "/SDCard";
            string Def_USBStick = "/Hard Disk";

            // Defaults to the SD card folder; the USB test runs second, so it wins when the
            // configured folder text matches both.
            dbDir = Def_Sdcard;
            if (SystemData.Active.DBStandardFolder.Contains("SD-Karte") || SystemData.Active.DBStandardFolder.Contains("SDCARD"))
                dbDir = Def_Sdcard;
            if (SystemData.Active.DBStandardFolder.Contains("USB-Stick") || SystemData.Active.DBStandardFolder.Contains("Hard Disk"))
                dbDir = Def_USBStick;

            TelverenListLabel footer = null;
            /*#################  SD Karte  #######################################*/
            if (Directory.Exists(dbDir) || Globals.SimulateCeNotWorkingAtPC)
            {
                foundSDCard = true;
                // Name of the database the app has open, used only to put that file first.
                string currentDb = Config.DB_NAME;
                try
                {
                    if (string.IsNullOrEmpty(dbDir) || !Directory.Exists(dbDir))
                    {
                        dbDir = ".";
                    }

                    var localFiles = new List<FileInfo>();


                    foreach (var file in Directory.GetFiles(dbDir, "*.db"))
                        localFiles.Add(new FileInfo(file));

                    foreach (var file in Directory.GetFiles(dbDir, "*.db3"))
                        localFiles.Add(new FileInfo(file));


                    // The keys put the open database last and the rest in ascending write time,
                    // then Reverse flips the whole list; for files A (oldest), B (newer) and open
                    // file C the order A, B, C becomes C, B, A.
                    localFiles = localFiles.OrderBy(info => info.Name == currentDb ? 1 : 0)
                        .ThenBy(info => info.LastWriteTime)                // order by date, latest first
                        .Reverse()
                        .ToList();

                    // An empty folder leaves LocalFiles, its page count and its rows as they were.
                    if (localFiles.Count > 0)
                        LocalFiles = localFiles;

                    footer = new TelverenListLabel(localHeader, Translator._("Lokale Dateien"), validation: false);
                }
                catch (Exception e)
                {
                    // On an exception the footer stays null, so no header row is added.
                    Logger.LogException(e);
                }
            }
            /*##################################     Kein SD Karte oder USB gefunden    #############################*/
            else
            {
                // The message depends on which folder was chosen; footer.Value is cleared so the
                // row carries no file.
                foundSDCard = false;
                if (dbDir.Contains("SDCard") || dbDir.Equals("SD-Karte"))
                    footer = new TelverenListLabel(localHeader, Translator._("Keine SD-Karte vorhanden."), validation: false);
                else if (dbDir.Contains("Hard Disk") || dbDir.Equals("USB-Stick"))
                    footer = new TelverenListLabel(localHeader, Translator._("Kein USB-Stick vorhanden."), validation: false);
                else
                    footer = new TelverenListLabel(localHeader, Translator._("Kein Massenspeicher vorhanden."), validation: false);
                footer.Value = null;
            }

            if (footer != null)
            {
                footer.Label.HorizontalAlign = TelverenHorizontalAlign.Left;
                footer.Label.VerticalAlign = TelverenTextVerticalAlign.Middle;
            }

            if (includeHeader)
                localHeader.AddItem(footer);

        }


        /// <summary>
        /// Each call advances lastresult one step, unknown, modified, downloaded, uploaded,
        /// unchanged and back to unknown, and returns the new value without opening info; the query
        /// below runs only when lastresult holds none of these five values.
        /// </summary>
        private BtecState readBtecInformation(FileInfo info)
        {
            if (lastresult == BtecState.unknown)
            {
                lastresult = BtecState.modified;
                return lastresult;
            }

            if (lastresult == BtecState.modified)
            {
                lastresult = BtecState.downloaded;
                return lastresult;
            }
            if (lastresult == BtecState.downloaded)
            {
                lastresult = BtecState.uploaded;
                return lastresult;
            }

            if (lastresult == BtecState.uploaded)
            {
                lastresult = BtecState.unchanged;
                return lastresult;
            }

            if (lastresult == BtecState.unchanged)
            {
                lastresult = BtecState.unknown;
                return lastresult;
            }

            var result = BtecState.unknown;


            // Maps the DB-Version row of the DBInfos table: "6" gives modified, "7" downloaded,
            // "12" uploaded, any other value or a failed query gives unknown; the handle is closed
            // either way.
            SqlLiteDb db = new SqlLiteDb(info.FullName);
            try
            {
                var dtableinfos = db.GetDataTable(@"Select * from DBInfos");
                foreach (DataRow row in dtableinfos.Rows)
                {
                    if (row["ident"].ToString() == "DB-Version")
                    {
                        if (row["value"].ToString() == "6")
                            result = BtecState.modified;

                        if (row["value"].ToString() == "7")
                            result = BtecState.downloaded;

                        if (row["value"].ToString() == "12")
                            result = BtecState.uploaded;
                    }
                }
            }
            catch (Exception e)
            {

            }
            db.closeHandle();
            return result;
        }




        //####################################      wenn der User ein Prijekt ausgewählt hat,
        //####################################      blende jetzt alle Dateien aus, die nicht
        //####################################      zu diesem Projekt gehören
        public void addDbFromProject(string project)
        {
            // Stores the project name, requests the unpaged file list once to learn the total
            // count, derives the page count and then loads page 1 through RefreshBtecFileList.
            try
            {
                var collection = new List<string>();
                var result = "";

                if (btecUser.last_project != null)
                    btecUser.last_project.name = project;

                // The translated "Alle Daten" entry means no project filter is sent.
                if (btecUser.company_enable_projects && project != Translator._("Alle Daten"))
                {
                    collection.Add("project__name=\"" + project + "\"");
                }
                collection.Add("file_type=\"1\"\\\"2\"");
                result = btec.getData(btecCommands.readFileList, collection);
                file = JsonConvert.DeserializeObject<btecFiles>(result);

                // Integer division rounds up to whole pages: with 25 files and 10 per page, 1 + 24
                // / 10 = 3; with 0 files, 1 + (-1) / 10 = 1 because C# truncates toward zero.
                BtecPageCount = 1 + ((int)file.count - 1) / ItemsPerPage;

                BtecPageOffset = 1;

                RefreshBtecFileList(true);
            }
            catch (Exception e)
            {
                // Errors are only logged; the buttons are still refreshed below.
                Logger.LogException(e);
            }
            RefreshButtons();
        }

        //#########################################
        //#######################################  Zeige alle BTEC Projeke an
        public void chooseBtecProject(object sender, EventArgs e)
        {
            // Click handler of the cloud header row; it does nothing when the company has projects
            // disabled.
            if (!btecUser.company_enable_projects)
                return;

            try
            {
                Loading = true;
                var parameterCollection = new List<string>();
                parameterCollection.Add("limit=1");

                // The project dictionary maps id strings to names; a non-numeric key makes
                // Convert.ToInt32 throw, which ends in handleCloudException.
                var calcresult = btec.getData(btecCommands.rdBtecProjectDict);

                Dictionary<string, string> projectsDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(calcresult);

                var result = projectsDict.Select(p => new btcProjectData { id = System.Convert.ToInt32(p.Key), name = p.Value }).ToList();

                btecProjects projectArray = new btecProjects();
                projectArray.count = result.Count;
                projectArray.results = result;

                string activeProject = btecUser.actualProject;
                int id = 0;
                if (btecUser.last_project != null)
                    id = btecUser.last_project.id;                               // die Id des Projektes, welches der Nutzer geladen hatte

                // Loading is cleared before the modal picker opens; the picker returns the chosen
                // name and id through the ref arguments.
                Loading = false;
                DialogResult r = SelectBtecProject.selectBtecProject(projectArray, ref activeProject, ref id, btec, true, true);


                // OK stores the chosen project and reloads the cloud list for it.
                if (r == DialogResult.OK)
                {
                    BtecDatabase.ValueLabel.Text = activeProject;

                    if (btecUser.last_project != null)
                    {
                        btecUser.last_project.id = id;                                // die Id des ausgewählten Projektes
                        btecUser.last_project.name = activeProject;
                    }
                    addDbFromProject(activeProject);
                }
                else if (r == DialogResult.Yes)
                {
                    // A Yes result reloads the local files instead, without adding another header
                    // row.
                    initLocalFiles(false);
                    refreshLocalFiles = true;
                }
            }
            catch (Exception exception)
            {
                cloudAccess.handleCloudException(exception);
            }

            Loading = false;
        }

        /// <summary>
        /// The setter recomputes the page count, returns to page 1, hides the paging controls when
        /// everything fits on one page and redraws the list; 23 files at 10 per page give 3 pages.
        /// </summary>
        public List<FileInfo> LocalFiles
        {
            get { return _items; }
            set
            {
                _items = value;
                LocalPageCount = 1 + (value.Count - 1) / ItemsPerPage;
                LocalPageOffset = 1;

                prevButton.Visible = LocalPageCount > 1;
                nextButton.Visible = LocalPageCount > 1;
                pageLabel.Visible = LocalPageCount > 1;

                RefreshLocalFileList();
            }
        }



        //#########################################################
        //#########    BTEC - Dateien anzeigen
        public void RefreshBtecFileList(bool success)
        {
            // The bool parameter lets this method also serve as the upload completion callback;
            // false leaves the list untouched.
            try
            {
                if (!success)
                    return;

                Loading = true;
                // Drawing stays suspended until the end; the catch does not rethrow, so
                // ResumeDrawing runs after a failed request too.
                btecFiles.SuspendDrawing();


                var parameterCollection = new List<string>();

                var result = "";

                if (btecUser.last_project != null)
                    if (btecUser.company_enable_projects && btecUser.last_project.name != Translator._("Alle Daten"))
                    {
                        parameterCollection.Add("project__name=\"" + btecUser.last_project.name + "\"");
                    }
                // Requests only the current page with the same project and file-type filters used
                // for counting.
                parameterCollection.Add("page=" + BtecPageOffset);
                parameterCollection.Add("limit=" + ItemsPerPage);
                parameterCollection.Add("file_type=\"1\"\\\"2\"");

                result = btec.getData(btecCommands.readFileList, parameterCollection);
                file = JsonConvert.DeserializeObject<btecFiles>(result);

                btecFiles.Items.Clear();
                btecFiles.Clear();
                btecFileList.Clear();            // in der FileList werden die Container Daten gespeichert

                // Rows are laid out as top spacer, entry, spacer, entry and so on, so the first
                // entry sits at index 1.
                btecFiles.AddTopSpacer();

                // Entries are shown newest first.
                file.results = file.results.OrderByDescending(item => item.creationDate).ToArray();
                foreach (var item in file.results)
                {
                    // Only the two database file types with status 2, 4, 8 or 10 are listed;
                    // btecFileList receives exactly the shown entries so positions match the rows.
                    if ((item.file_type == btecCommands.uploadedDB || item.file_type == btecCommands.downloadedDB) && (item.status == 2 || item.status == 4 || item.status == 8 || item.status == 10))
                    {
                        btecFileList.Add(item);                               // Schreibe den Container in die FileList
                        var ctr = btecFiles.AddLabelwithEntry(item.file_name);
                        ctr.Value = item.file_name;

                        btecFiles.AddSpacer();
                    }
                }

                // Selects the first entry, index 1 after the top spacer, when the page has any.
                if (btecFiles.Items.Count > 1)
                    btecFiles.SelectedItem = btecFiles.Items.ElementAt(1);

                pageLabel.Text = BtecPageOffset + "/" + BtecPageCount;
                // prev is enabled whenever there is more than one page, next only before the last
                // page.
                prevButton.Enabled = BtecPageCount > 1;
                nextButton.Enabled = BtecPageOffset < BtecPageCount;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            Loading = false;
            btecFiles.ResumeDrawing();
        }


        public void RefreshLocalFileList()
        {
            localFiles.Clear();

            if (foundSDCard)
            {
                var dataRows = new List<TelverenListItem>();

                var c = 0;
                // Zero-based index range of the current page; page 2 at 10 per page covers files
                // 10 to 19.
                var start = (LocalPageOffset - 1) * ItemsPerPage;
                var end = start + ItemsPerPage - 1;

                localFiles.AddTopSpacer();
                // Rows are rebuilt, so the previously selected row no longer exists.
                oldSelectedItem = null;
                foreach (var file in LocalFiles)
                {
                    if (c >= start && c <= end)
                    {
                        // Every row gets the unchanged state, for which setBtecIcon clears the
                        // icon image.
                        BtecState state = BtecState.unchanged;

                        var ctr = localFiles.AddBtecLabelwithEntry(file.Name, btecState: state, btecclick: null);
                        // The row value is the full path, which uploadBtecFile sends.
                        ctr.Value = file.FullName;

                        localFiles.AddSpacer();

                    }

                    c++;
                }

                prevButton.Enabled = LocalPageOffset > 1;
                nextButton.Enabled = LocalPageOffset < LocalPageCount;
                pageLabel.Text = LocalPageOffset + "/" + LocalPageCount;


            }
            else
            {
                // Without storage paging is disabled but the page label still shows the stored
                // counters.
                prevButton.Enabled = false;
                nextButton.Enabled = false;
                pageLabel.Text = LocalPageOffset + "/" + LocalPageCount;
            }

            if (localFiles.Items.Count > 1)
                localFiles.SelectedItem = localFiles.Items.ElementAt(1);

        }


        /// <summary>
        /// Close button handler.
        /// </summary>
        private void smartMenuFooterButton2_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void localFiles_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The action button starts disabled; a local selection turns it into Upload and takes
        /// precedence over a cloud selection, which turns it into Download.
        /// </summary>
        public void RefreshButtons()
        {
            actionButton.Enabled = false;

            if (localFiles.SelectedItem != null)
            {
                actionButton.Enabled = true;
                actionButton.Text = Translator._("Upload");
                actionButton.Refresh();

                foreach (FileInfo file in LocalFiles)
                {
                    // The selected row's object is matched against the file name to find its size
                    // and date.
                    if (file.Name == localFiles.SelectedItem.Object.ToString())
                    {

                        // Files over 30,000,000 bytes cannot be uploaded; that size shows as
                        // 29.296 KB through makeByteSizeReadable.
                        if (file.Length > 30000000)
                        {
                            actionButton.Enabled = false;
                            actionButton.Refresh();
                            btecFileLabel.Text = Translator._("Es können nur Dateien bis zu einer Größe von 30 MByte übertragen werden");
                        }
                        else
                            btecFileLabel.Text = string.Format(Translator._("{0}, {1} {2}"), file.Name, Translator.FormatDateTime(file.LastWriteTime), makeByteSizeReadable(file.Length));
                        break;
                    }
                }

                prevButton.Enabled = LocalPageCount > 1;
                nextButton.Enabled = LocalPageOffset < LocalPageCount;
                pageLabel.Text = LocalPageOffset + "/" + LocalPageCount;
            }
            else if (btecFiles.SelectedItem != null)
            {
                actionButton.Enabled = true;
                actionButton.Text = Translator._("Download");
                actionButton.Refresh();

                // Maps the row's TabIndex to its btecFileList position: TabIndex 1 gives 0, 3
                // gives 1, 5 gives 2.
                var idx = (btecFiles.SelectedItem.TabIndex + 1) / 2 - 1;

                btecFileLabel.Text = "";
                if (idx <= btecFileList.Count)
                {
                    var item = btecFileList[idx];
                    btecFileLabel.Text = string.Format(Translator._("{0}, {1} {2}"), item.file_name, Translator.FormatDateTime(item.creationDate), makeByteSizeReadable(item.file_size));
                }

                prevButton.Enabled = BtecPageCount > 1;
                nextButton.Enabled = BtecPageOffset < BtecPageCount;
                pageLabel.Text = BtecPageOffset + "/" + BtecPageCount;
            }
        }

        /// <summary>
        /// Uses whole kilobytes by integer division and German grouping: 1,536,000 bytes gives
        /// "1.500 KB"; null gives an empty string.
        /// </summary>
        public static string makeByteSizeReadable(long? len)
        {
            if (len == null) return "";
            var locale = System.Globalization.CultureInfo.CreateSpecificCulture("de-De");
            return string.Format(locale, "{0:N0} KB", len / 1024);
        }



        private void localFiles_SelectedItemChanged(object sender, EventArgs e)
        {
            // The old row is redrawn first so only the new one shows the selected icon variant.
            setBtecIcon(oldSelectedItem);
            setBtecIcon(localFiles.SelectedItem as TelverenListLabel);
            oldSelectedItem = localFiles.SelectedItem as TelverenListLabel;

            if (localFiles.SelectedItem != null)
            {
                // Clearing the cloud selection keeps at most one list selected, which
                // RefreshButtons and the paging handlers rely on.
                btecFiles.SelectedItem = null;
                btecFiles.Refresh();
                RefreshButtons();

            }
        }

        private void setBtecIcon(TelverenListLabel item)
        {
            string color = "";
            if (item != null)
                if (item.btecbutton != null)
                {
                    // The "selected" suffix picks the icon variant drawn for the selected row.
                    if (item == (TelverenListLabel)localFiles.SelectedItem) color = "selected";


                    switch (item.btecState)
                    {
                        case BtecState.unchanged:
                            // unchanged shows no icon; each other state loads its own icon
                            // resource.
                            item.btecbutton.ImagePath = "";
                            break;
                        case BtecState.unknown:
                            item.btecbutton.ImagePath = "Resources.Icons.btecunknown" + color + ".png";
                            break;
                        case BtecState.modified:
                            item.btecbutton.ImagePath = "Resources.Icons.btecmodified" + color + ".png";
                            break;
                        case BtecState.downloaded:
                            item.btecbutton.ImagePath = "Resources.Icons.btecdownload" + color + ".png";
                            break;
                        case BtecState.uploaded:
                            item.btecbutton.ImagePath = "Resources.Icons.btecupload" + color + ".png";
                            break;

                    }
                    item.btecbutton.Refresh();
                }


        }



        /// <summary>
        /// Builds a table with id, CommentIndex and Comment1 to Comment10 columns; creation errors
        /// are ignored.
        /// </summary>
        private void createBtecCommentTable()
        {
            string sql = "CREATE TABLE IF NOT EXISTS \"UsersBtecComments\"( \"id\" INTEGER PRIMARY KEY AUTOINCREMENT ,\"CommentIndex\" INTEGER";

            for (int x = 1; x <= MAXCOMMENTS; x++)
            {
                sql += ",  \"Comment" + x.ToString() + "\" TEXT ";
            }
            sql += ");";
            try
            {
                Globals.UserManager.Db.ExecuteStatement(sql);
            }
            catch (Exception e)
            {
            }
        }



        /// <summary>
        /// Returns the non-empty comments of the active user's row in column order; with no active
        /// user or no row the list is empty.
        /// </summary>
        private List<string> readCommentDict()
        {
            List<string> dict = new List<string>();

            if (User.ActiveUser != null)
            {
                long id = User.ActiveUser.Id;

                var dtable = Globals.UserManager.Db.GetDataTable("Select * from \"UsersBtecComments\" where \"id\"='" + id + "'");
                if (dtable.Rows.Count > 0)
                {
                    DataRow dr = dtable.Rows[0];
                    for (int x = 1; x <= MAXCOMMENTS; x++)
                    {
                        var entry = dr["Comment" + x.ToString()].ToString();
                        if (entry != null && entry != "")
                        {
                            dict.Add(entry);
                        }

                    }

                }
            }

            return dict;
        }



        /// <summary>
        /// Replaces the user's row: the old row is deleted, then a new one is inserted with NULL
        /// for CommentIndex and one column per comment.
        /// </summary>
        private void saveCommentDictionary(List<string> dict)
        {
            if (User.ActiveUser != null)
            {
                var sql = @"Delete from ""UsersBtecComments"" where ""id"" =" + User.ActiveUser.Id;
                Globals.UserManager.Db.ExecuteStatement(sql);

                sql = @"Insert into ""UsersBtecComments"" Values(" + User.ActiveUser.Id + @",NULL";
                // Quotes are doubled for SQL; columns past dict.Count are NULL and entries past
                // MAXCOMMENTS are dropped, so 3 comments fill Comment1 to Comment3 and leave
                // Comment4 to Comment10 NULL.
                for (int x = 1; x <= MAXCOMMENTS; x++)
                {
                    if (x - 1 < dict.Count)
                    {
                        sql += ", '" + (dict[x - 1] ?? "").Replace("'", "''") + "'";
                    }
                    else
                        sql += @", NULL";
                }

                sql += ");";
                Globals.UserManager.Db.ExecuteStatement(sql);

            }
        }

        /// <summary>
        /// Runs only while the action button is enabled; the finally block re-enables it and clears
        /// Loading even on the early return below.
        /// </summary>
        private void uploadBtecFile()
        {
            if (!actionButton.Enabled)
                return;

            if (uploadInProgress)
                return;
            try
            {
                actionButton.Enabled = false;

                if (localFiles.SelectedItem == null)
                    return;


                // A project id is sent only with projects enabled and a last project whose id is
                // not -1; otherwise an empty id is passed.
                var pid = "";
                if (btecUser.last_project != null)
                    if (btecUser.last_project.id != -1 && btecUser.company_enable_projects)
                        pid = btecUser.last_project.id.ToString();

                Refresh();
                var path = localFiles.SelectedItem.Value.ToString();


                Loading = true;
                // The client drives the progress bar and overlay and calls RefreshBtecFileList
                // when it finishes.
                btec.uploadBtecFile(this, path, pid, progress, overlay, RefreshBtecFileList);
            }
            finally
            {
                Loading = false;
                actionButton.Enabled = true;
                uploadInProgress = false;
            }
        }


        /// <summary>
        /// Opening with OpenOrCreate creates the file if it is missing; only an IOException counts
        /// as in use, other exceptions reach the caller.
        /// </summary>
        private bool FileInUse(string path)
        {
            try
            {
                using (Stream s = new FileStream(path, FileMode.OpenOrCreate))
                    return false;
            }
            catch (IOException)
            {
                // the file is unavailable because it is:
                // still being written to
                // or being processed by another thread
                return true;
            }
        }
        /// <summary>
        /// The file is downloaded under a temporary name built from TickCount in dbDir and moved to
        /// its real name afterwards.
        /// </summary>
        private void downloadBtecFile()
        {
            if (!actionButton.Enabled)
                return;

            try
            {
                actionButton.Enabled = false;

                if (btecFiles.SelectedItem == null)
                    return;

                var path = dbDir + "/" + System.Environment.TickCount.ToString();
                var idx = (btecFiles.SelectedItem.TabIndex + 1) / 2 - 1;
                if (idx <= btecFileList.Count)
                {
                    var fileEntry = btecFileList[idx];
                    // Only the name part of the cloud file name is kept, and a name that is empty
                    // or only dots stops the download.
                    var localName = Path.GetFileName(fileEntry.file_name ?? "");
                    if (string.IsNullOrEmpty(localName) || localName.Trim('.').Length == 0)
                        return;
                    fileEntry.file_name = localName;
                    bool currentDb = false;
                    bool RefreshLocalFileAfterDownload = true;
                    bool OverwriteFile = true;
                    // For an existing file the user must confirm; on Ja the code checks whether it
                    // is the open app database and skips the local list reload, on Nein nothing is
                    // downloaded.
                    if (File.Exists(dbDir + "/" + fileEntry.file_name))
                    {
                        if (Telveren.Gui.Forms.Popup.QuestionPopup.ShowDialog(Translator._("Achtung"), Translator._("Die angegebene Datei existiert bereits. Bitte stellen Sie sicher das alle Daten übertragen sind. Eventuell vorhandene Änderung sind unwiederurflich verloren. Wollen Sie die Datei wirklich überschreiben ?"), "Ja", "", "Nein"))
                        {
                            if (Program.AppDb != null)
                            {
                                currentDb = ((SqlLiteDb)Program.AppDb).FileName.ToUpper() == fileEntry.file_name.ToUpper();
                                RefreshLocalFileAfterDownload = false;
                            }
                        }
                        else
                            OverwriteFile = false;
                    }

                    if (OverwriteFile)
                    {
                        var file_id = fileEntry.id.ToString();
                        // Asks the cloud for a signed download link for the file id; the
                        // surrounding JSON quotes are trimmed off.
                        var resultstring = btec.getData("/api/v1/auth/generate_signed_urls/" + file_id);
                        resultstring = resultstring.Trim(new Char[] { '"' });

                        btec.downloadFileFromInternet(resultstring, path, progress, overlay);

                        // Before replacing an open app database its handle is closed and
                        // finalizers run so the file can be deleted; if it still cannot be opened,
                        // the new file is stored with "(1).db" instead, so "site.db" becomes
                        // "site(1).db".
                        if (File.Exists(dbDir + "/" + fileEntry.file_name))
                        {
                            if (currentDb)
                            {
                                try
                                {
                                    Program.AppDb.Connect();
                                    Program.AppDb.Disconnect();
                                    Program.AppDb.closeHandle();
                                    GC.WaitForPendingFinalizers();
                                    GC.Collect();
                                }
                                catch (Exception e)
                                {
                                    Globals.Logger.LogException(e);
                                    Program.AppDb = null;
                                    GC.WaitForPendingFinalizers();
                                    GC.Collect();
                                }
                            }
                            if (!FileInUse(dbDir + "/" + fileEntry.file_name))
                                File.Delete(dbDir + "/" + fileEntry.file_name);

                            else
                                fileEntry.file_name = fileEntry.file_name.Replace(".db", "(1).db");
                            File.Move(path, dbDir + "/" + fileEntry.file_name);
                            // After replacing the open database the app database is opened on the
                            // new file and the auto-test form, if present, is told about it.
                            if (currentDb)
                            {
                                if (Program.AppDb != null)
                                {
                                    Program.AppDb.Connect();
                                }
                                Program.AppDb = new SqlLiteDb(dbDir + "/" + fileEntry.file_name);
                                if (AutoTestForm.Instance != null)
                                {
                                    AutoTestForm.Instance.setNewAppDB(true);
                                }
                                Program.AppDb = new SqlLiteDb(dbDir + "/" + fileEntry.file_name);
                            }
                        }
                        else
                            File.Move(path, dbDir + "\\" + fileEntry.file_name);

                        // Reloads the local list without a new header row when no existing file
                        // was replaced.
                        if (RefreshLocalFileAfterDownload)
                        {
                            try
                            {
                                Loading = false;
                                initLocalFiles(false);
                                refreshLocalFiles = true;
                            }
                            finally
                            {
                                Loading = false;
                            }
                        }
                        Globals.Logger.Debug("File successfully downloaded");
                        Globals.Logger.User("BTEC Datei erfolgreich heruntergeladen");
                    }

                }


            }

            catch (Exception e)
            {
                // Failures are logged for the user and passed to the cloud error handler; the
                // finally block re-enables the button.
                Globals.Logger.User("BTEC Datei Download ist fehlgeschlagen.");
                cloudAccess.handleCloudException(e);
            }
            finally
            {
                actionButton.Enabled = true;
            }

        }


        private void uploadButton_Click(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Handler of the action button: a cloud selection downloads, otherwise a local selection
        /// uploads.
        /// </summary>
        private void downloadButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (btecFiles.SelectedItem != null)
                    downloadBtecFile();
                else
                if (localFiles.SelectedItem != null)
                    uploadBtecFile();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }


        private void btecFiles_Click(object sender, EventArgs e)
        {

        }

        private void btecFiles_SelectedItemChanged(object sender, EventArgs e)
        {
            if (btecFiles.SelectedItem != null)
            {
                // Clears the local selection so only the cloud list is selected.
                localFiles.SelectedItem = null;
                localFiles.Refresh();
                RefreshButtons();

            }
        }

        /// <summary>
        /// Moves only the list that holds a selection, capped at its last page; the cloud page is
        /// fetched again from the server.
        /// </summary>
        private void nextButton_Click_1(object sender, EventArgs e)
        {
            try
            {
                if (localFiles.SelectedItem != null)
                {
                    LocalPageOffset++;
                    if (LocalPageOffset > LocalPageCount)
                    {
                        LocalPageOffset = LocalPageCount;
                    }
                    RefreshLocalFileList();
                }

                if (btecFiles.SelectedItem != null)
                {
                    BtecPageOffset++;
                    if (BtecPageOffset > BtecPageCount)
                    {
                        BtecPageOffset = BtecPageCount;
                    }
                    RefreshBtecFileList(true);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Moves back one page in the selected list, never below page 1.
        /// </summary>
        private void prevButton_Click_1(object sender, EventArgs e)
        {
            try
            {
                if (localFiles.SelectedItem != null)
                {
                    LocalPageOffset--;
                    if (LocalPageOffset < 1)
                    {
                        LocalPageOffset = 1;
                    }
                    RefreshLocalFileList();
                }
                if (btecFiles.SelectedItem != null)
                {
                    BtecPageOffset--;
                    if (BtecPageOffset < 1)
                    {
                        BtecPageOffset = 1;
                    }
                    RefreshBtecFileList(true);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void btecHeader_Click(object sender, EventArgs e)
        {

        }
    }
}
