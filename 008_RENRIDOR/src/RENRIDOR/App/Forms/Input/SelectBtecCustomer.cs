/*
 * Shows a modal dialog that lists customers from a cloud account one page at a time and builds a
 * file from the customer the user picks. The static entry createFileFromCustomer looks up property
 * ids from the user and stores them with the cloudAccess in static fields, then creates the form,
 * loads page 1 and shows it. readActualCustomerList fetches and deserializes a page, and
 * RefreshPage redraws the list from that result through the static form reference. Picking a
 * customer with the list, the OK button, Enter or Ctrl+S runs saveButton_Click. It builds the file
 * at once for a small item count, or shows a warning and leaves the work to timer1_Tick.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telveren;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Input;
using Telveren.Tools;
using RENRIDOR.App.Forms;
using RENRIDOR.Core;
using RENRIDOR.Core.Devices;
using Telveren.Gui.Forms.Info;
using Telveren.Core;
using Telveren.Gui.Forms.View;
using Telveren.Gui.Devices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RENRIDOR_Cloud_Connection.Classes.Btec;
using RENRIDOR_Cloud_Connection.Classes;
using Telveren.Gui.Forms.Popup;

namespace RENRIDOR.App.Forms.Input
{
    /// <summary>
    /// Paging state (PageOffset, PageCount) and the fetched page live in static fields, so they
    /// outlast the dialog and are reset by each entry call.
    /// </summary>
    public class SelectBtecCustomer : TelverenMenuForm
    {
        private static cloudAccess btec = null;
        /// <summary>
        /// Holds the last page returned by the service; RefreshPage and saveButton_Click both read
        /// its results.
        /// </summary>
        private static btecCustomer btecCustomer = null;
        /// <summary>
        /// Property id of the customer number, used as the key of the filter parameter and passed
        /// on to file creation.
        /// </summary>
        private static int nameId = 0;
        /// <summary>
        /// An empty string means no filter parameter is sent.
        /// </summary>
        private string filterString = "";
        /// <summary>
        /// Bracketed list of four property ids sent as the "enabled" query parameter, for example
        /// "[5,6,7,8]".
        /// </summary>
        private string idList;

        private btecUser actualUser;
        /// <summary>
        /// Holds the chosen entry between a warning popup in saveButton_Click and the deferred
        /// creation in timer1_Tick.
        /// </summary>
        private btecCustomerEntry selectedItem;


        /// <summary>
        /// The one dialog instance; the static RefreshPage and the handlers reach the controls
        /// through it.
        /// </summary>
        private static SelectBtecCustomer form;

        private IContainer components = null;
        private TelverenList telverenList;
        private TelverenButtonSmallDark okButton;
        private TelverenButtonSmallDark backButton;
        private TelverenButtonSmallDark btecFilter;
        private TelverenLine overlay;
        public TelverenLine progress;
        private TelverenLine telverenLine2;
        private TelverenLine telverenLine3;
        private TelverenLabel pageLabel;
        private TelverenButtonSmall nextButton;
        private TelverenButtonSmall prevButton;
        private Timer timer1;
        private DateTimePicker dateTimePicker1;

        /// <summary>
        /// The designer disables the filter button and this enables it. The overlay is docked to
        /// fill its place in the footer and ends up hidden.
        /// </summary>
        public SelectBtecCustomer()
        {
            InitializeComponent();
            KeyPreview = true;
            btecFilter.Enabled = true;
            btecFilter.Visible = true;
            KeyPress += SelectDbForm_KeyPress;
            progress.Dock = DockStyle.Bottom;

            overlay.Dock = DockStyle.Fill;
            overlay.Visible = true;
            overlay.Refresh();
            overlay.Visible = false;
            overlay.Refresh();
        }

        /// <summary>
        /// Sends the page number, page size, id list and optional filter, then replaces
        /// btecCustomer and PageCount and redraws the list. If any step throws, the message is
        /// logged at debug level and the previous page data stays.
        /// </summary>
        private void readActualCustomerList()
        {
            try
            {
                Globals.Loading = true;
                List<string> param = new List<string>();
                string json = "";

                param.Add("page=" + PageOffset);
                param.Add("limit=" + Globals.ItemsPerPage);
                param.Add("enabled=" + idList);

                // With nameId 5 and filter "Ab" the parameter reads 5=>"Ab".
                if (filterString != "") param.Add(nameId + "=>\""+ filterString+"\"");


                json = btec.getData(btecCommands.getAllCustomer, param);

                btecCustomer = JsonConvert.DeserializeObject<btecCustomer>(json);
                // Integer division rounded up, so a partly filled last page gets a page of its
                // own. With 10 items per page, a count of 19 gives 2 pages, 20 gives 2 and 21
                // gives 3.
                PageCount = (btecCustomer.count + Globals.ItemsPerPage - 1) / Globals.ItemsPerPage;
                RefreshPage();
            }
            catch (Exception Ex)
            {
                Globals.Logger.Debug(Ex.Message);
            }
            // Sits outside the try, so the loading flag is cleared after a failure too.
            Globals.Loading = false;
        }

        /// <summary>
        /// PageOffset is static and may still hold a page from an earlier dialog, so it is set back
        /// to 1 before the first fetch. TelverenForm.Current points at this dialog only while
        /// ShowDialog runs and is then restored. The caller gets OK after a file was made, or
        /// Cancel from Back or Escape.
        /// </summary>
        internal static DialogResult createFileFromCustomer(btecUser user, cloudAccess btecAccess)
        {
            nameId = user.getIdForProperty(btecPropertyType.kundenNummer);
            int titleId = user.getIdForProperty(btecPropertyType.fensterTitel);
            int firstEnaId = user.getIdForProperty(btecPropertyType.displayNrErstlistung); // 29 displayNrErstlistung)
            int secondEnaId = user.getIdForProperty(btecPropertyType.displayNrFreigabe ); // 30 displayNrFreigabe)

            btec = btecAccess;
            form = new SelectBtecCustomer();
            form.actualUser = user;
            // Builds the list sent as the "enabled" parameter on every fetch.
            form.idList = $"[{nameId},{titleId},{firstEnaId},{secondEnaId}]";

            TelverenForm prevForm = TelverenForm.Current;
            PageOffset = 1;
            form.readActualCustomerList();
            form.RefreshButtons();
            TelverenForm.Current = form;
            DialogResult result = form.ShowDialog();
            TelverenForm.Current = prevForm;

            if ((result == DialogResult.OK) || (result == DialogResult.Yes))
            {
                return result;
            }
            else
                return result;
        }

        /// <summary>
        /// Rebuilds the list as a top spacer followed by a label and a spacer for each result.
        /// Labels therefore sit at indices 1, 3, 5 and so on, which the Tab handling relies on.
        /// Drawing is suspended while items are added.
        /// </summary>
        public static void RefreshPage()
        {
            form.telverenList.SuspendDrawing();
            form.telverenList.Clear();

            int rank = 0;
            int buttonOffset = (PageOffset - 1) * Globals.ItemsPerPage;
            int buttonEndOffset = buttonOffset + Globals.ItemsPerPage - 1;

            List<TelverenListItem> deleteList = new List<TelverenListItem>();

            form.telverenList.AddTopSpacer();

            TelverenListLabel label;
            bool selected = true;
            foreach (btecCustomerEntry item in btecCustomer.results)
            {
                // The format string has one placeholder, so the label shows only fields[0], the
                // same text saveButton_Click later matches against.
                string labelstring = string.Format("{0}", item.fields[0], item.fields[2], item.fields[1]);
                label = form.telverenList.AddLabelwithEntry(labelstring, true, 16, true);

                form.telverenList.AddSpacer();
                rank++;
            }
            // Index 1 skips the top spacer added above, so the first customer label is selected.
            // On an empty page only the top spacer exists, so nothing is selected.
            if (form.telverenList.Items.Count > 1)
                form.telverenList.SelectedItem = form.telverenList.Items.ElementAt(1);
            form.telverenList.ResumeDrawing();
        }

        /// <summary>
        /// OK needs a selection. Prev is enabled past page 1 and Next before the last page, so on
        /// page 2 of 5 both are enabled and the label reads "2/5".
        /// </summary>
        public void RefreshButtons()
        {
            okButton.Enabled = telverenList.SelectedItem != null;

            form.prevButton.Enabled = PageOffset > 1;
            form.nextButton.Enabled = PageOffset < PageCount;

            // A PageCount of 0 means no results, and the paging controls are then hidden.
            form.prevButton.Visible = PageCount>0;
            form.nextButton.Visible = PageCount>0;
            form.pageLabel.Visible = PageCount>0;

            // update page-label
            form.pageLabel.Text = PageOffset + "/" + PageCount;
        }


        /// <summary>
        /// Finds the result whose fields[0] equals the selected label's text and reads fields[1] as
        /// an item count. The first predicate that holds for that count picks the action. Below the
        /// warning level the file is built at once and the dialog closes. Higher counts show a
        /// warning popup first and then start timer1 to do the build. With nothing selected the
        /// cast fails and the outer catch logs it.
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e)
        {
            try
            {
                foreach (var item  in btecCustomer.results)
                {
                    // If two results share a name, the first one wins because of the break below.
                    if (item.fields[0] == ((TelverenListLabel)form.telverenList.SelectedItem).Label.Text)  // look for selected item
                    {
                        try // this try is only for the cancellation of the dictionary progress
                        {
                            // A null or empty count is treated as 0. A non-numeric value makes
                            // Convert.ToInt32 throw, and the inner catch swallows that, so no file
                            // is made and the dialog stays open.
                            int number = 0;
                            if ((item.fields[1] != null) && (item.fields[1] != ""))
                                number = Convert.ToInt32(item.fields[1]);

                            // A count equal to BTECWARNINGLEVELPROJECTS fails the strict less-than
                            // test and falls into the second entry. If no predicate matches, First
                            // throws, and the inner catch swallows that too.
                            Dictionary<Func<int, bool>, Action> actions0 = new Dictionary<Func<int, bool>, Action> {
                                {x => x < Constants.BTECWARNINGLEVELPROJECTS, () => 
                                    {
                                        btec.createFileFromCustomer(item, nameId, removeIllegalFileNameChars(item.fields[0]),form.progress,form.overlay);
                                        DialogResult = DialogResult.OK;
                                        Close();
                                    }
                                 },
                                {x => ((x >= Constants.BTECWARNINGLEVELPROJECTS)&&(x < Constants.BTECERRORLEVELPROJECTS)), () =>
                                    {

                                        InformationPopup.Show(Globals.Translator._("Achtung"),
                                            Globals.Translator._("Die erzeugte Datenbank enthält sehr viele Prüflinge.\r\nFür die beste Geräteperformance empfehlen wir Ihnen das Arbeiten mit Projekten."));
                                        selectedItem=item;
                                        timer1.Enabled = true;
                                    }
                                },
                                {x => x >= Constants.BTECERRORLEVELPROJECTS, () =>
                                    {
                                        InformationPopup.Show(Globals.Translator._("Achtung"),
                                            Globals.Translator._("Die erzeugte Datenbank enthält eine enorm große Anzahl von Prüflingen.\r\nFür die beste Geräteperformance empfehlen wir die Prüflinge auf mehrere Projekte aufzuteilen.\r\nAndernfalls kann es zu längeren Ladezeiten im Umgang mit dem Gerät führen."));

                                        selectedItem = item;
                                        timer1.Enabled = true;
                                    }
                                },
                            };
                            // find the executing-function
                            actions0.First(sw => sw.Key(number)).Value();
                        }
                        catch (Exception) { }
                        break;
                    }
                }
            }
            catch (Exception Ex)
            {
                Globals.Logger.LogException(Ex);
            }
        }
        /// <summary>
        /// Closes the dialog with Cancel; Escape also lands here.
        /// </summary>
        private void backButton_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception Ex)
            {
                Globals.Logger.LogException(Ex);
            }
        }

        /// <summary>
        /// Besides refreshing the buttons, a selection acts as OK only when the list allows click
        /// events and the pointer lies right of the non-click strip. MousePosition and Location are
        /// both screen coordinates, so their difference is the X position inside the form. With
        /// width 800 and 20 percent, clicks left of 160 only select.
        /// </summary>
        private void telverenList_SelectedItemChanged(object sender, EventArgs e)
        {
            try
            {
                RefreshButtons();
                if ((telverenList.SelectedObject != null) && telverenList.PerformClickEvent &&
                    (MousePosition.X - Location.X >= Globals.NonClickAreaPercent * Width / 100))
                {
                    saveButton_Click(sender, e);
                }
            }
            catch (Exception Ex)
            {
                Globals.Logger.LogException(Ex);
            }
        }

        /// <summary>
        /// Enter or line feed and Ctrl+S (Keys.S minus 64 gives control character 19) both run
        /// saveButton_Click. Tab moves to the next customer label and Escape runs backButton_Click.
        /// Every key is marked handled.
        /// </summary>
        private void SelectDbForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter || e.KeyChar == '\n')
            {
                // ok
                saveButton_Click(sender, e);
            }
            else if (e.KeyChar == (char)Keys.S - 64)
            {
                // save
                saveButton_Click(sender, e);
            }
            else if (e.KeyChar == (char)Keys.Tab)
            {
                // found turns true at the current item and is cleared after the next
                // TelverenListLabel is taken, so Tab moves exactly one label forward.
                bool found = false;
                TelverenListItem orig = telverenList.SelectedItem;
                int origPos = 0, pos = 0;
                foreach (TelverenListItem item in telverenList.Items)
                {
                    if (item == telverenList.SelectedItem)
                        found = true;
                    else if (found)
                    {
                        string st = item.GetType().ToString();
                        if (item.GetType().ToString().Equals("Telveren.Gui.Controls.TelverenListLabel"))
                        {
                            if (item != null)
                                telverenList.SelectedItem = item;
                            found = false;
                            origPos = pos;
                        }
                    }
                    pos++;
                }
                // An unchanged selection means there was no later label or no selection at all, so
                // Tab wraps to the first label at index 1.
                if (orig == telverenList.SelectedItem && telverenList.Items.Count > 1)
                {
                    // jump back to top
                    telverenList.SelectedItem = telverenList.Items.ElementAt(1);
                    telverenList.ScrollToPosition(0);
                }
                // In a long list the selected label is scrolled to the top, but never past the
                // end. With a content height of 1000 and a view of 344, a label at Y 300 scrolls
                // to -300 and one at Y 800 stops at -656.
                if (telverenList.Items.Count > 16)
                {
                    if (telverenList.SelectedItem.Location.Y < telverenList.ContentHeight - telverenList.Size.Height)
                        telverenList.ScrollToPosition(-telverenList.SelectedItem.Location.Y);
                    else
                        telverenList.ScrollToPosition(-(telverenList.ContentHeight - telverenList.Size.Height));
                }
            }
            else if (e.KeyChar == (char)27)
            {
                backButton_Click(sender, e);
            }
            // Marking every key as handled keeps characters from reaching other controls.
            e.Handled = true;
        }

        public static string removeIllegalFileNameChars(string input, string replacement = "")
        {
            // Removes backslash, slash, colon, asterisk, question mark, double quote, angle
            // brackets and pipe; "A/B: C" becomes "AB C" with the default empty replacement.
            var r = new System.Text.RegularExpressions.Regex("[\\\\/:*?\"<>|]");
            return r.Replace(input, replacement);
        }

        private void createFileFromProject_Click(object sender, EventArgs e)
        {

        }

        private void SelectBtecCustomer_GotFocus(object sender, EventArgs e)
        {

        }

        private void SelectBtecCustomer_LostFocus(object sender, EventArgs e)
        {

        }

        private void nextButton_Click(object sender, EventArgs e)
        {

        }

        private void prevButton_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// One-based page number shared by all fetches; static, so it outlasts the dialog.
        /// </summary>
        private static int PageOffset = 1;
        public static int PageCount = 0;

        /// <summary>
        /// Clamped to PageCount, so a click on the last page fetches the same page again.
        /// </summary>
        private void nextButton_Click_1(object sender, EventArgs e)
        {
            try
            {
                PageOffset++;
                if (PageOffset > PageCount)
                {
                    PageOffset = PageCount;
                }

                readActualCustomerList();
            }
            catch (Exception Ex)
            {
                Globals.Logger.LogException(Ex);
            }
        }

        /// <summary>
        /// Steps back one page and fetches again; RefreshButtons disables this button on page 1.
        /// </summary>
        private void prevButton_Click_1(object sender, EventArgs e)
        {
            try
            {
                PageOffset--;
                if (PageOffset < 0)
                {
                    PageOffset = 0;
                }
                readActualCustomerList();
            }
            catch (Exception Ex)
            {
                Globals.Logger.LogException(Ex);
            }
        }

        /// <summary>
        /// A one-shot timer: it disables itself first so a later tick cannot build the file twice.
        /// It fires after the designer's default interval, once the warning popup has been shown.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Enabled = false;
            form.overlay.Visible = true;
            btec.createFileFromCustomer(selectedItem, nameId, removeIllegalFileNameChars(selectedItem.fields[0]), form.progress, form.overlay);
            form.overlay.Visible = true;
            // Goes through the static form, which is this same instance.
            form.DialogResult = DialogResult.OK;
            form.Close();

        }

        private void btecFilter_Click(object sender, EventArgs e)
        {
        }

        private void btecFilter_Click_1(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Any non-null keyboard result becomes the new filter and restarts at page 1. An empty
        /// string clears the filter, since readActualCustomerList then sends no filter parameter.
        /// </summary>
        private void btecFilter_Click_2(object sender, EventArgs e)
        {
            KeyboardForm.GetValue<string>(comment =>
            {
                if (comment != null)
                {
                    filterString = comment;
                    PageOffset = 1;
                    readActualCustomerList();
                }
            },  Globals.Translator._("Filter nach Kunden die wie folgt beginnen"));

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires their events: OK to saveButton_Click, the filter button to
        /// btecFilter_Click_2, and the paging buttons to the _1 handlers. The overlay contains
        /// progress and telverenLine3, and progress contains telverenLine2.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectBtecCustomer));
            telverenList = new TelverenList();
            okButton = new TelverenButtonSmallDark();
            backButton = new TelverenButtonSmallDark();
            btecFilter = new TelverenButtonSmallDark();
            overlay = new TelverenLine();
            progress = new TelverenLine();
            telverenLine2 = new TelverenLine();
            telverenLine3 = new TelverenLine();
            pageLabel = new TelverenLabel();
            nextButton = new TelverenButtonSmall();
            prevButton = new TelverenButtonSmall();
            timer1 = new Timer();
            dateTimePicker1 = new DateTimePicker();
            mainPanel.SuspendLayout();
            footerPanel.SuspendLayout();
            footerTelverenPanel.SuspendLayout();
            overlay.SuspendLayout();
            progress.SuspendLayout();
            SuspendLayout();
            // 
            // mainPanel
            // 
            mainPanel.Controls.Add(telverenList);
            mainPanel.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular);
            mainPanel.Size = new Size(800, 344);
            // 
            // footerPanel
            // 
            footerPanel.Controls.Add(overlay);
            footerPanel.Controls.Add(pageLabel);
            footerPanel.Controls.Add(nextButton);
            footerPanel.Controls.Add(prevButton);
            footerPanel.Controls.Add(btecFilter);
            footerPanel.Controls.Add(okButton);
            footerPanel.Controls.Add(backButton);
            footerPanel.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular);
            footerPanel.Size = new Size(800, 64);
            // 
            // burgerMenu
            // 
            burgerMenu.Font = new Font("Arial", 10F, FontStyle.Regular);
            burgerMenu.Location = new Point(759, 2);
            // 
            // footerTelverenPanel
            // 
            footerTelverenPanel.Font = new Font("Arial", 10F, FontStyle.Regular);
            footerTelverenPanel.Location = new Point(0, 396);
            footerTelverenPanel.Size = new Size(800, 64);
            // 
            // telverenList
            // 
            telverenList.Angle = 90;
            telverenList.AutoTranslate = false;
            telverenList.BackColor2 = null;
            telverenList.BackgroundImage = null;
            telverenList.Border = false;
            telverenList.BorderColor = Color.Black;
            telverenList.BorderWidth = 0;
            telverenList.ControlAlign = TelverenHorizontalAlign.Left;
            telverenList.DisabledRefresh = false;
            telverenList.Dock = DockStyle.Fill;
            telverenList.DoubleBuffered = false;
            telverenList.IgnoreClickEvent = false;
            telverenList.ImagePath = null;
            telverenList.IsVisible = true;
            telverenList.Location = new Point(0, 0);
            telverenList.Maximum = null;
            telverenList.Minimum = null;
            telverenList.MinWidth = 0;
            telverenList.Name = "telverenList";
            telverenList.PerformClickEvent = false;
            telverenList.PersistentObject = null;
            telverenList.ReadOnly = false;
            telverenList.Scrollable = true;
            telverenList.SelectableItems = true;
            telverenList.SelectedItem = null;
            telverenList.SelectedItemsValue = null;
            telverenList.SelectedObject = null;
            telverenList.SelectedObject2 = null;
            telverenList.Size = new Size(800, 344);
            telverenList.SoftBorder = false;
            telverenList.StyleClass = null;
            telverenList.StyleId = null;
            telverenList.TabIndex = 1;
            telverenList.Text = "telverenList";
            telverenList.Transparent = true;
            telverenList.SelectedItemChanged += telverenList_SelectedItemChanged;
            // 
            // okButton
            // 
            okButton.AlignDivisor = 1.5F;
            okButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            okButton.Angle = 90;
            okButton.AutoTranslate = true;
            okButton.BackColor2 = null;
            okButton.BackgroundImage = (Image)resources.GetObject("okButton.BackgroundImage");
            okButton.Border = false;
            okButton.BorderColor = Color.Black;
            okButton.BorderWidth = 0;
            okButton.ButtonStyle = TelverenButtonStyle.DarkImage;
            okButton.ControlAlign = TelverenHorizontalAlign.Left;
            okButton.DoubleBuffered = false;
            okButton.Enabled = false;
            okButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
            okButton.ForeColor = Color.White;
            okButton.IgnoreClickEvent = false;
            okButton.Image = null;
            okButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundStart.png";
            okButton.IsVisible = true;
            okButton.Location = new Point(336, 6);
            okButton.Name = "okButton";
            okButton.Size = new Size(120, 44);
            okButton.StyleClass = null;
            okButton.StyleId = "button";
            okButton.TabIndex = 14;
            okButton.Text = "OK";
            okButton.TextHAlign = TelverenHorizontalAlign.Center;
            okButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            okButton.Transparent = false;
            okButton.Click += saveButton_Click;
            // 
            // backButton
            // 
            backButton.AlignDivisor = 1.5F;
            backButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            backButton.Angle = 90;
            backButton.AutoTranslate = true;
            backButton.BackColor2 = null;
            backButton.BackgroundImage = (Image)resources.GetObject("backButton.BackgroundImage");
            backButton.Border = false;
            backButton.BorderColor = Color.Black;
            backButton.BorderWidth = 0;
            backButton.ButtonStyle = TelverenButtonStyle.DarkImage;
            backButton.ControlAlign = TelverenHorizontalAlign.Left;
            backButton.DoubleBuffered = false;
            backButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
            backButton.ForeColor = Color.White;
            backButton.IgnoreClickEvent = false;
            backButton.Image = null;
            backButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundBack.png";
            backButton.IsVisible = true;
            backButton.Location = new Point(498, 7);
            backButton.Name = "backButton";
            backButton.Size = new Size(120, 44);
            backButton.StyleClass = null;
            backButton.StyleId = "button";
            backButton.TabIndex = 13;
            backButton.Text = "Zurück";
            backButton.TextHAlign = TelverenHorizontalAlign.Center;
            backButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            backButton.Transparent = false;
            backButton.Click += backButton_Click;
            // 
            // btecFilter
            // 
            btecFilter.AlignDivisor = 1.5F;
            btecFilter.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            btecFilter.Angle = 90;
            btecFilter.AutoTranslate = true;
            btecFilter.BackColor2 = null;
            btecFilter.BackgroundImage = (Image)resources.GetObject("btecFilter.BackgroundImage");
            btecFilter.Border = false;
            btecFilter.BorderColor = Color.Black;
            btecFilter.BorderWidth = 0;
            btecFilter.ButtonStyle = TelverenButtonStyle.Dark;
            btecFilter.ControlAlign = TelverenHorizontalAlign.Left;
            btecFilter.DoubleBuffered = false;
            btecFilter.Enabled = false;
            btecFilter.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
            btecFilter.ForeColor = Color.White;
            btecFilter.IgnoreClickEvent = false;
            btecFilter.Image = null;
            btecFilter.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            btecFilter.IsVisible = true;
            btecFilter.Location = new Point(202, 6);
            btecFilter.Name = "btecFilter";
            btecFilter.Size = new Size(120, 44);
            btecFilter.StyleClass = null;
            btecFilter.StyleId = "button";
            btecFilter.TabIndex = 15;
            btecFilter.Text = "Daten filtern";
            btecFilter.TextHAlign = TelverenHorizontalAlign.Center;
            btecFilter.TextVAlign = TelverenTextVerticalAlign.Middle;
            btecFilter.Transparent = false;
            btecFilter.Click += btecFilter_Click_2;
            // 
            // overlay
            // 
            overlay.Angle = 90;
            overlay.AutoTranslate = false;
            overlay.BackColor = Color.Gray;
            overlay.BackColor2 = Color.Silver;
            overlay.BackgroundImage = null;
            overlay.Border = false;
            overlay.BorderColor = Color.Black;
            overlay.BorderWidth = 0;
            overlay.ControlAlign = TelverenHorizontalAlign.Left;
            overlay.Controls.Add(progress);
            overlay.Controls.Add(telverenLine3);
            overlay.DoubleBuffered = false;
            overlay.IgnoreClickEvent = false;
            overlay.ImagePath = null;
            overlay.IsVisible = true;
            overlay.Location = new Point(702, 7);
            overlay.Name = "overlay";
            overlay.Size = new Size(72, 53);
            overlay.StyleClass = null;
            overlay.StyleId = "line";
            overlay.TabIndex = 35;
            overlay.Text = "telverenLine1";
            overlay.Transparent = false;
            overlay.Visible = false;
            // 
            // progress
            // 
            progress.Angle = 90;
            progress.AutoTranslate = false;
            progress.BackColor = Color.FromArgb(128, 224, 255);
            progress.BackColor2 = Color.FromArgb(0, 0, 192);
            progress.BackgroundImage = null;
            progress.Border = false;
            progress.BorderColor = Color.Black;
            progress.BorderWidth = 0;
            progress.ControlAlign = TelverenHorizontalAlign.Left;
            progress.Controls.Add(telverenLine2);
            progress.DoubleBuffered = false;
            progress.IgnoreClickEvent = false;
            progress.ImagePath = null;
            progress.IsVisible = true;
            progress.Location = new Point(3, 6);
            progress.Name = "progress";
            progress.Size = new Size(53, 41);
            progress.StyleClass = null;
            progress.StyleId = "line";
            progress.TabIndex = 34;
            progress.Text = "telverenLine1";
            progress.Transparent = false;
            progress.Visible = false;
            // 
            // telverenLine2
            // 
            telverenLine2.Angle = 90;
            telverenLine2.AutoTranslate = false;
            telverenLine2.BackColor = Color.FromArgb(128, 224, 255);
            telverenLine2.BackColor2 = Color.FromArgb(0, 0, 192);
            telverenLine2.BackgroundImage = null;
            telverenLine2.Border = false;
            telverenLine2.BorderColor = Color.Black;
            telverenLine2.BorderWidth = 0;
            telverenLine2.ControlAlign = TelverenHorizontalAlign.Left;
            telverenLine2.Dock = DockStyle.Bottom;
            telverenLine2.DoubleBuffered = false;
            telverenLine2.IgnoreClickEvent = false;
            telverenLine2.ImagePath = null;
            telverenLine2.IsVisible = true;
            telverenLine2.Location = new Point(0, 0);
            telverenLine2.Name = "telverenLine2";
            telverenLine2.Size = new Size(0, 41);
            telverenLine2.StyleClass = null;
            telverenLine2.StyleId = "line";
            telverenLine2.TabIndex = 0;
            telverenLine2.Text = "telverenLine2";
            telverenLine2.Transparent = false;
            // 
            // telverenLine3
            // 
            telverenLine3.Angle = 90;
            telverenLine3.AutoTranslate = false;
            telverenLine3.BackColor = Color.FromArgb(128, 224, 255);
            telverenLine3.BackColor2 = Color.FromArgb(0, 0, 192);
            telverenLine3.BackgroundImage = null;
            telverenLine3.Border = false;
            telverenLine3.BorderColor = Color.Black;
            telverenLine3.BorderWidth = 0;
            telverenLine3.ControlAlign = TelverenHorizontalAlign.Left;
            telverenLine3.Dock = DockStyle.Bottom;
            telverenLine3.DoubleBuffered = false;
            telverenLine3.IgnoreClickEvent = false;
            telverenLine3.ImagePath = null;
            telverenLine3.IsVisible = true;
            telverenLine3.Location = new Point(0, 0);
            telverenLine3.Name = "telverenLine3";
            telverenLine3.Size = new Size(0, 53);
            telverenLine3.StyleClass = null;
            telverenLine3.StyleId = "line";
            telverenLine3.TabIndex = 0;
            telverenLine3.Text = "telverenLine3";
            telverenLine3.Transparent = false;
            // 
            // pageLabel
            // 
            pageLabel.Angle = 90;
            pageLabel.AutoSize = false;
            pageLabel.AutoTranslate = false;
            pageLabel.BackColor2 = null;
            pageLabel.BackgroundImage = null;
            pageLabel.Border = false;
            pageLabel.BorderColor = Color.Black;
            pageLabel.BorderWidth = 0;
            pageLabel.ControlAlign = TelverenHorizontalAlign.Left;
            pageLabel.DoubleBuffered = false;
            pageLabel.ForeColor = Color.White;
            pageLabel.HorizontalAlign = TelverenHorizontalAlign.Center;
            pageLabel.IgnoreClickEvent = false;
            pageLabel.ImagePath = null;
            pageLabel.IsVisible = true;
            pageLabel.Location = new Point(62, 7);
            pageLabel.Name = "pageLabel";
            pageLabel.Size = new Size(62, 44);
            pageLabel.StyleClass = null;
            pageLabel.StyleId = "label";
            pageLabel.TabIndex = 38;
            pageLabel.Text = "1 von 1";
            pageLabel.Transparent = true;
            pageLabel.VerticalAlign = TelverenTextVerticalAlign.Middle;
            pageLabel.WordWrap = true;
            // 
            // nextButton
            // 
            nextButton.AlignDivisor = 1.5F;
            nextButton.Angle = 90;
            nextButton.AutoTranslate = false;
            nextButton.BackColor2 = null;
            nextButton.BackgroundImage = (Image)resources.GetObject("nextButton.BackgroundImage");
            nextButton.Border = false;
            nextButton.BorderColor = Color.Black;
            nextButton.BorderWidth = 0;
            nextButton.ButtonStyle = TelverenButtonStyle.Normal;
            nextButton.ControlAlign = TelverenHorizontalAlign.Left;
            nextButton.DoubleBuffered = false;
            nextButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
            nextButton.ForeColor = Color.White;
            nextButton.IgnoreClickEvent = false;
            nextButton.Image = null;
            nextButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            nextButton.IsVisible = true;
            nextButton.Location = new Point(130, 7);
            nextButton.Name = "nextButton";
            nextButton.Size = new Size(53, 44);
            nextButton.StyleClass = null;
            nextButton.StyleId = "button";
            nextButton.TabIndex = 37;
            nextButton.Text = ">>";
            nextButton.TextHAlign = TelverenHorizontalAlign.Center;
            nextButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            nextButton.Transparent = false;
            nextButton.Click += nextButton_Click_1;
            // 
            // prevButton
            // 
            prevButton.AlignDivisor = 1.5F;
            prevButton.Angle = 90;
            prevButton.AutoTranslate = false;
            prevButton.BackColor2 = null;
            prevButton.BackgroundImage = (Image)resources.GetObject("prevButton.BackgroundImage");
            prevButton.Border = false;
            prevButton.BorderColor = Color.Black;
            prevButton.BorderWidth = 0;
            prevButton.ButtonStyle = TelverenButtonStyle.Normal;
            prevButton.ControlAlign = TelverenHorizontalAlign.Left;
            prevButton.DoubleBuffered = false;
            prevButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
            prevButton.ForeColor = Color.White;
            prevButton.IgnoreClickEvent = false;
            prevButton.Image = null;
            prevButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            prevButton.IsVisible = true;
            prevButton.Location = new Point(3, 7);
            prevButton.Name = "prevButton";
            prevButton.Size = new Size(53, 44);
            prevButton.StyleClass = null;
            prevButton.StyleId = "button";
            prevButton.TabIndex = 36;
            prevButton.Text = "<<";
            prevButton.TextHAlign = TelverenHorizontalAlign.Center;
            prevButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            prevButton.Transparent = false;
            prevButton.Click += prevButton_Click_1;
            // 
            // timer1
            // 
            timer1.Tick += timer1_Tick;
            // 
            // dateTimePicker1
            // 
            dateTimePicker1.Location = new Point(0, 0);
            dateTimePicker1.Name = "dateTimePicker1";
            dateTimePicker1.Size = new Size(200, 24);
            dateTimePicker1.TabIndex = 0;
            // 
            // SelectBtecCustomer
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(800, 460);
            HeaderSubImage = "Btec.png";
            Ident = "SelectDB";
            Name = "SelectBtecCustomer";
            Text = "Kunde wählen";
            GotFocus += SelectBtecCustomer_GotFocus;
            LostFocus += SelectBtecCustomer_LostFocus;
            mainPanel.ResumeLayout(false);
            footerPanel.ResumeLayout(false);
            footerTelverenPanel.ResumeLayout(false);
            overlay.ResumeLayout(false);
            progress.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
