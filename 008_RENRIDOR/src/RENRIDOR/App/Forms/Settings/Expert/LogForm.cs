/*
 * Shows log entries from an in-memory logger as a paged list. Refresh clears the list and looks
 * for a MemLogger: either the global logger itself or the first MemLogger among a
 * ContainerLogger's sub-loggers. RefreshWithMemLogger then fills one page of entries. The Page
 * property holds the paging state: the prev and next buttons change it, and each actual change
 * triggers Refresh, as does switching to the form.
 */
#region

using System;
using System.ComponentModel;
using Telveren;
using Telveren.Core.Logging;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

#endregion

namespace RENRIDOR.App.Forms.Settings.Expert
{
    /// <summary>
    ///     LogForm.
    /// </summary>
    public class LogForm : TelverenForm
    {
        private TelverenList logList;
        private TelverenButton backButton;
        private TelverenButton nextButton;
        private TelverenButton prevButton;
        private TelverenLabel pagingLabel;
        private IContainer components = null;

        private int _Page;

        public LogForm()
        {
            InitializeComponent();

            // _Page is already 0, so this assignment does not call Refresh; the list is first
            // filled when OnSwitchTo runs, after ItemsPerPage is set.
            Page = 0;
            ItemsPerPage = Globals.ItemsPerPage;
        }

        public int ItemsPerPage { get; set; }

        public int Page
        {
            get { return _Page; }
            set
            {
                // Negative values clamp to 0, so pressing prev on page 0 yields 0 again and no
                // refresh happens.
                value = Math.Max(0, value);
                if (_Page != value)
                {
                    _Page = value;
                    Refresh();
                }
            }
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            Pop();
        }

        public override void OnSwitchTo()
        {
            base.OnSwitchTo();
            Refresh();
        }

        private void prevButton_Click(object sender, EventArgs e)
        {
            Page--;
        }

        private void nextButton_Click(object sender, EventArgs e)
        {
            Page++;
        }


        public void RefreshWithMemLogger(MemLogger logger)
        {
            try
            {
                // Entries are read in reverse of the logger's order; with ItemsPerPage 10 and Page
                // 2, entries 21 to 30 of the reversed sequence are shown.
                foreach (
                    var log in logger.Logs.Reverse().Skip(ItemsPerPage*Page).Take(ItemsPerPage))
                {
                    var logItem = logList.AddLabel(log.Value, false, 12, true);
                    logItem.Label.BackColor = Color.FromArgb(236, 236, 236);
                    logItem.Label.VerticalAlign = TelverenTextVerticalAlign.Top;
                    logItem.Label.ConvertCrLf(Width);
                    logItem.Label.AutoSize = true;
                    logItem.AutoFit();
                    logList.AddSpacer();
                }

                // The label is 1-based, so Page 2 displays "3".
                pagingLabel.Text = (Page + 1).ToString();
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, leaving any entries already added in the
                // list.
                Globals.Logger.LogException(ex);
                Globals.Logger.Debug("Could not refresh Logger");
            }
        }

        public override void Refresh()
        {
            base.Refresh();

            // Clearing and scrolling to the top first keeps entries from the previous page from
            // remaining visible.
            logList.Clear();
            logList.ScrollToPosition(0);

            // These are exact type checks, so a subclass of MemLogger or ContainerLogger does not
            // match here.
            if (Globals.Logger.GetType() == typeof (MemLogger))
            {
                RefreshWithMemLogger((MemLogger) Globals.Logger);
            }
            else if (Globals.Logger.GetType() == typeof (ContainerLogger))
            {
                var logger = (ContainerLogger) Globals.Logger;
                foreach (var subLogger in logger.SubLogger)
                {
                    if (subLogger.GetType() == typeof (MemLogger))
                    {
                        RefreshWithMemLogger((MemLogger) subLogger);
                        // Only the first MemLogger sub-logger is shown; if there is none, the list
                        // stays empty and the page label is not updated.
                        break;
                    }
                }
            }
            else
            {
                throw new Exception("Logger ist not MemLogger (" + Globals.Logger.GetType() + ")");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof (LogForm));
            this.logList = new TelverenList();
            this.backButton = new TelverenButton();
            this.prevButton = new TelverenButton();
            this.nextButton = new TelverenButton();
            this.pagingLabel = new TelverenLabel();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.logList);
            this.mainPanel.Font = new Font("Arial", 10F, FontStyle.Regular);
            this.mainPanel.Size = new Size(800, 339);
            this.mainPanel.Controls.SetChildIndex(this.logList, 0);
            // 
            // footerPanel
            // 
            this.footerPanel.Controls.Add(this.pagingLabel);
            this.footerPanel.Controls.Add(this.nextButton);
            this.footerPanel.Controls.Add(this.prevButton);
            this.footerPanel.Controls.Add(this.backButton);
            this.footerPanel.Font = new Font("Arial", 10F, FontStyle.Regular);
            this.footerPanel.Size = new Size(800, 64);
            // 
            // footerTelverenPanel
            // 
            this.footerTelverenPanel.Font = new Font("Arial", 10F, FontStyle.Regular);
            this.footerTelverenPanel.Location = new Point(0, 391);
            this.footerTelverenPanel.Size = new Size(800, 64);
            // 
            // logList
            // 
            this.logList.Angle = 90;
            this.logList.AutoTranslate = false;
            this.logList.BackColor2 = null;
            this.logList.BackgroundImage = null;
            this.logList.Border = false;
            this.logList.BorderColor = Color.Black;
            this.logList.BorderWidth = 0;
            this.logList.ControlAlign = TelverenHorizontalAlign.Left;
            this.logList.DisabledRefresh = false;
            this.logList.Dock = DockStyle.Fill;
            this.logList.DoubleBuffered = false;
            this.logList.IgnoreClickEvent = false;
            this.logList.ImagePath = null;
            this.logList.IsVisible = true;
            this.logList.Location = new Point(0, 0);
            this.logList.Maximum = null;
            this.logList.Minimum = null;
            this.logList.MinWidth = 0;
            this.logList.Name = "logList";
            this.logList.PerformClickEvent = false;
            this.logList.PersistentObject = null;
            this.logList.ReadOnly = false;
            this.logList.Scrollable = true;
            this.logList.SelectableItems = false;
            this.logList.SelectedItem = null;
            this.logList.SelectedItemsValue = null;
            this.logList.SelectedObject = null;
            this.logList.SelectedObject2 = null;
            this.logList.Size = new Size(800, 339);
            this.logList.SoftBorder = false;
            this.logList.StyleClass = null;
            this.logList.StyleId = null;
            this.logList.TabIndex = 1;
            this.logList.Text = "telverenList1";
            this.logList.Transparent = false;
            // 
            // backButton
            // 
            this.backButton.AlignDivisor = 1.5F;
            this.backButton.Angle = 90;
            this.backButton.AutoTranslate = true;
            this.backButton.BackColor2 = null;
            this.backButton.BackgroundImage = ((Image) (resources.GetObject("backButton.BackgroundImage")));
            this.backButton.Border = false;
            this.backButton.BorderColor = Color.Black;
            this.backButton.BorderWidth = 0;
            this.backButton.ButtonStyle = TelverenButtonStyle.Back;
            this.backButton.ControlAlign = TelverenHorizontalAlign.Left;
            this.backButton.DoubleBuffered = false;
            this.backButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
            this.backButton.ForeColor = Color.White;
            this.backButton.IgnoreClickEvent = false;
            this.backButton.Image = null;
            this.backButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundBack.png";
            this.backButton.IsVisible = true;
            this.backButton.Location = new Point(488, 6);
            this.backButton.Name = "backButton";
            this.backButton.Size = new Size(120, 44);
            this.backButton.StyleClass = null;
            this.backButton.StyleId = "button";
            this.backButton.TabIndex = 0;
            this.backButton.Text = "Zurück";
            this.backButton.TextHAlign = TelverenHorizontalAlign.Center;
            this.backButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            this.backButton.Transparent = false;
            this.backButton.Click += new EventHandler(this.backButton_Click);
            // 
            // prevButton
            // 
            this.prevButton.AlignDivisor = 1.5F;
            this.prevButton.Angle = 90;
            this.prevButton.AutoTranslate = true;
            this.prevButton.BackColor2 = null;
            this.prevButton.BackgroundImage = ((Image) (resources.GetObject("prevButton.BackgroundImage")));
            this.prevButton.Border = false;
            this.prevButton.BorderColor = Color.Black;
            this.prevButton.BorderWidth = 0;
            this.prevButton.ButtonStyle = TelverenButtonStyle.Normal;
            this.prevButton.ControlAlign = TelverenHorizontalAlign.Left;
            this.prevButton.DoubleBuffered = false;
            this.prevButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
            this.prevButton.ForeColor = Color.White;
            this.prevButton.IgnoreClickEvent = false;
            this.prevButton.Image = null;
            this.prevButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.prevButton.IsVisible = true;
            this.prevButton.Location = new Point(32, 6);
            this.prevButton.Name = "prevButton";
            this.prevButton.Size = new Size(120, 44);
            this.prevButton.StyleClass = null;
            this.prevButton.StyleId = "button";
            this.prevButton.TabIndex = 1;
            this.prevButton.Text = "<";
            this.prevButton.TextHAlign = TelverenHorizontalAlign.Center;
            this.prevButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            this.prevButton.Transparent = false;
            this.prevButton.Click += new EventHandler(this.prevButton_Click);
            // 
            // nextButton
            // 
            this.nextButton.AlignDivisor = 1.5F;
            this.nextButton.Angle = 90;
            this.nextButton.AutoTranslate = true;
            this.nextButton.BackColor2 = null;
            this.nextButton.BackgroundImage = ((Image) (resources.GetObject("nextButton.BackgroundImage")));
            this.nextButton.Border = false;
            this.nextButton.BorderColor = Color.Black;
            this.nextButton.BorderWidth = 0;
            this.nextButton.ButtonStyle = TelverenButtonStyle.Normal;
            this.nextButton.ControlAlign = TelverenHorizontalAlign.Left;
            this.nextButton.DoubleBuffered = false;
            this.nextButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
            this.nextButton.ForeColor = Color.White;
            this.nextButton.IgnoreClickEvent = false;
            this.nextButton.Image = null;
            this.nextButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.nextButton.IsVisible = true;
            this.nextButton.Location = new Point(184, 6);
            this.nextButton.Name = "nextButton";
            this.nextButton.Size = new Size(120, 44);
            this.nextButton.StyleClass = null;
            this.nextButton.StyleId = "button";
            this.nextButton.TabIndex = 2;
            this.nextButton.Text = ">";
            this.nextButton.TextHAlign = TelverenHorizontalAlign.Center;
            this.nextButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            this.nextButton.Transparent = false;
            this.nextButton.Click += new EventHandler(this.nextButton_Click);
            // 
            // pagingLabel
            // 
            this.pagingLabel.Angle = 90;
            this.pagingLabel.AutoSize = false;
            this.pagingLabel.AutoTranslate = true;
            this.pagingLabel.BackColor2 = null;
            this.pagingLabel.BackgroundImage = null;
            this.pagingLabel.Border = false;
            this.pagingLabel.BorderColor = Color.Black;
            this.pagingLabel.BorderWidth = 0;
            this.pagingLabel.ControlAlign = TelverenHorizontalAlign.Left;
            this.pagingLabel.DoubleBuffered = false;
            this.pagingLabel.ForeColor = Color.White;
            this.pagingLabel.HorizontalAlign = TelverenHorizontalAlign.Center;
            this.pagingLabel.IgnoreClickEvent = false;
            this.pagingLabel.ImagePath = null;
            this.pagingLabel.IsVisible = true;
            this.pagingLabel.Location = new Point(336, 6);
            this.pagingLabel.Name = "pagingLabel";
            this.pagingLabel.Size = new Size(120, 44);
            this.pagingLabel.StyleClass = null;
            this.pagingLabel.StyleId = "label";
            this.pagingLabel.TabIndex = 3;
            this.pagingLabel.Text = "1";
            this.pagingLabel.Transparent = true;
            this.pagingLabel.VerticalAlign = TelverenTextVerticalAlign.Middle;
            this.pagingLabel.WordWrap = true;
            // 
            // LogForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(800, 455);
            this.HeaderSubImage = "Settings.png";
            this.Ident = "LogForm";
            this.Name = "LogForm";
            this.Text = "Logs";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
