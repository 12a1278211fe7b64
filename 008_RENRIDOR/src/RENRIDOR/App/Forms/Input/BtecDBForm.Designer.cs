using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telveren.Gui.Controls;

namespace RENRIDOR.App.Forms.Input
{
    partial class BtecDBForm
    {
        private TelverenPanel telverenPanel1;
        private TelverenPanel telverenPanel4;
        private TelverenPanel telverenPanel3;
        private TelverenPanel telverenPanel2;
        private TelverenPanel telverenPanel5;
        private TelverenList localHeader;
        private TelverenPanel telverenPanel6;
        private TelverenList btecHeader;
        private TelverenPanel telverenPanel7;
        private TelverenList localFiles;
        private TelverenList btecFiles;
        private TelverenButtonSmall close;
        private TelverenButtonSmall actionButton;
        private TelverenLabel btecFileLabel;
        private TelverenLine overlay;
        private TelverenLine telverenLine3;
        public TelverenLine progress;
        private TelverenLine telverenLine2;
        private TelverenLabel pageLabel;
        private TelverenButtonSmall nextButton;
        private TelverenButtonSmall prevButton;

        private IContainer components = null;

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BtecDBForm));
            this.telverenPanel1 = new TelverenPanel();
            this.localFiles = new TelverenList();
            this.telverenPanel6 = new TelverenPanel();
            this.localHeader = new TelverenList();
            this.telverenPanel4 = new TelverenPanel();
            this.telverenPanel3 = new TelverenPanel();
            this.telverenPanel2 = new TelverenPanel();
            this.btecFiles = new TelverenList();
            this.telverenPanel7 = new TelverenPanel();
            this.btecHeader = new TelverenList();
            this.telverenPanel5 = new TelverenPanel();
            this.close = new TelverenButtonSmall();
            this.actionButton = new TelverenButtonSmall();
            this.btecFileLabel = new TelverenLabel();
            this.overlay = new TelverenLine();
            this.progress = new TelverenLine();
            this.telverenLine2 = new TelverenLine();
            this.telverenLine3 = new TelverenLine();
            this.pageLabel = new TelverenLabel();
            this.nextButton = new TelverenButtonSmall();
            this.prevButton = new TelverenButtonSmall();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.telverenPanel1.SuspendLayout();
            this.telverenPanel2.SuspendLayout();
            this.overlay.SuspendLayout();
            this.progress.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.telverenPanel2);
            this.mainPanel.Controls.Add(this.telverenPanel3);
            this.mainPanel.Controls.Add(this.telverenPanel1);
            this.mainPanel.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular);
            this.mainPanel.Size = new Size(800, 344);
            // 
            // footerPanel
            // 
            this.footerPanel.Controls.Add(this.overlay);
            this.footerPanel.Controls.Add(this.pageLabel);
            this.footerPanel.Controls.Add(this.nextButton);
            this.footerPanel.Controls.Add(this.prevButton);
            this.footerPanel.Controls.Add(this.close);
            this.footerPanel.Controls.Add(this.btecFileLabel);
            this.footerPanel.Controls.Add(this.actionButton);
            this.footerPanel.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular);
            this.footerPanel.Size = new Size(800, 64);
            // 
            // burgerMenu
            // 
            this.burgerMenu.Font = new Font("Arial", 10F, FontStyle.Regular);
            this.burgerMenu.Location = new Point(759, 2);
            // 
            // footerTelverenPanel
            // 
            this.footerTelverenPanel.Font = new Font("Arial", 10F, FontStyle.Regular);
            this.footerTelverenPanel.Location = new Point(0, 396);
            this.footerTelverenPanel.Size = new Size(800, 64);
            // 
            // telverenPanel1
            // 
            this.telverenPanel1.Angle = 90;
            this.telverenPanel1.AutoTranslate = false;
            this.telverenPanel1.BackColor = Color.White;
            this.telverenPanel1.BackColor2 = null;
            this.telverenPanel1.BackgroundImage = null;
            this.telverenPanel1.Border = false;
            this.telverenPanel1.BorderColor = Color.Black;
            this.telverenPanel1.BorderWidth = 0;
            this.telverenPanel1.ControlAlign = TelverenHorizontalAlign.Left;
            this.telverenPanel1.Controls.Add(this.localFiles);
            this.telverenPanel1.Controls.Add(this.telverenPanel6);
            this.telverenPanel1.Controls.Add(this.localHeader);
            this.telverenPanel1.Controls.Add(this.telverenPanel4);
            this.telverenPanel1.Dock = DockStyle.Left;
            this.telverenPanel1.DoubleBuffered = false;
            this.telverenPanel1.IgnoreClickEvent = false;
            this.telverenPanel1.ImagePath = null;
            this.telverenPanel1.IsVisible = true;
            this.telverenPanel1.Location = new Point(0, 0);
            this.telverenPanel1.Maximum = null;
            this.telverenPanel1.Minimum = null;
            this.telverenPanel1.Name = "telverenPanel1";
            this.telverenPanel1.ReadOnly = false;
            this.telverenPanel1.Size = new Size(400, 344);
            this.telverenPanel1.StyleClass = null;
            this.telverenPanel1.StyleId = null;
            this.telverenPanel1.TabIndex = 56;
            this.telverenPanel1.Transparent = false;
            // 
            // localFiles
            // 
            this.localFiles.Angle = 90;
            this.localFiles.AutoTranslate = false;
            this.localFiles.BackColor = Color.FromArgb(239, 239, 239);
            this.localFiles.BackColor2 = null;
            this.localFiles.BackgroundImage = null;
            this.localFiles.Border = false;
            this.localFiles.BorderColor = Color.Black;
            this.localFiles.BorderWidth = 0;
            this.localFiles.ControlAlign = TelverenHorizontalAlign.Left;
            this.localFiles.DisabledRefresh = false;
            this.localFiles.Dock = DockStyle.Fill;
            this.localFiles.DoubleBuffered = false;
            this.localFiles.IgnoreClickEvent = false;
            this.localFiles.ImagePath = null;
            this.localFiles.IsVisible = true;
            this.localFiles.Location = new Point(0, 46);
            this.localFiles.Maximum = null;
            this.localFiles.Minimum = null;
            this.localFiles.MinWidth = 0;
            this.localFiles.Name = "localFiles";
            this.localFiles.PerformClickEvent = true;
            this.localFiles.PersistentObject = null;
            this.localFiles.ReadOnly = false;
            this.localFiles.Scrollable = true;
            this.localFiles.SelectableItems = true;
            this.localFiles.SelectedItem = null;
            this.localFiles.SelectedItemsValue = null;
            this.localFiles.SelectedObject = null;
            this.localFiles.SelectedObject2 = null;
            this.localFiles.Size = new Size(400, 298);
            this.localFiles.SoftBorder = false;
            this.localFiles.StyleClass = null;
            this.localFiles.StyleId = null;
            this.localFiles.TabIndex = 61;
            this.localFiles.Text = "telverenList1";
            this.localFiles.Transparent = false;
            this.localFiles.SelectedItemChanged += new System.EventHandler(this.localFiles_SelectedItemChanged);
            this.localFiles.Click += new System.EventHandler(this.localFiles_Click);
            // 
            // telverenPanel6
            // 
            this.telverenPanel6.Angle = 90;
            this.telverenPanel6.AutoTranslate = false;
            this.telverenPanel6.BackColor = Color.Black;
            this.telverenPanel6.BackColor2 = null;
            this.telverenPanel6.BackgroundImage = null;
            this.telverenPanel6.Border = false;
            this.telverenPanel6.BorderColor = Color.Black;
            this.telverenPanel6.BorderWidth = 0;
            this.telverenPanel6.ControlAlign = TelverenHorizontalAlign.Left;
            this.telverenPanel6.Dock = DockStyle.Top;
            this.telverenPanel6.DoubleBuffered = false;
            this.telverenPanel6.IgnoreClickEvent = false;
            this.telverenPanel6.ImagePath = null;
            this.telverenPanel6.IsVisible = true;
            this.telverenPanel6.Location = new Point(0, 44);
            this.telverenPanel6.Maximum = null;
            this.telverenPanel6.Minimum = null;
            this.telverenPanel6.Name = "telverenPanel6";
            this.telverenPanel6.ReadOnly = false;
            this.telverenPanel6.Size = new Size(400, 2);
            this.telverenPanel6.StyleClass = null;
            this.telverenPanel6.StyleId = null;
            this.telverenPanel6.TabIndex = 60;
            this.telverenPanel6.Transparent = false;
            // 
            // localHeader
            // 
            this.localHeader.Angle = 90;
            this.localHeader.AutoTranslate = false;
            this.localHeader.BackColor = Color.FromArgb(239, 239, 239);
            this.localHeader.BackColor2 = null;
            this.localHeader.BackgroundImage = null;
            this.localHeader.Border = false;
            this.localHeader.BorderColor = Color.Black;
            this.localHeader.BorderWidth = 0;
            this.localHeader.ControlAlign = TelverenHorizontalAlign.Left;
            this.localHeader.DisabledRefresh = false;
            this.localHeader.Dock = DockStyle.Top;
            this.localHeader.DoubleBuffered = false;
            this.localHeader.IgnoreClickEvent = false;
            this.localHeader.ImagePath = null;
            this.localHeader.IsVisible = true;
            this.localHeader.Location = new Point(0, 2);
            this.localHeader.Maximum = null;
            this.localHeader.Minimum = null;
            this.localHeader.MinWidth = 0;
            this.localHeader.Name = "localHeader";
            this.localHeader.PerformClickEvent = true;
            this.localHeader.PersistentObject = null;
            this.localHeader.ReadOnly = false;
            this.localHeader.Scrollable = true;
            this.localHeader.SelectableItems = false;
            this.localHeader.SelectedItem = null;
            this.localHeader.SelectedItemsValue = null;
            this.localHeader.SelectedObject = null;
            this.localHeader.SelectedObject2 = null;
            this.localHeader.Size = new Size(400, 42);
            this.localHeader.SoftBorder = false;
            this.localHeader.StyleClass = null;
            this.localHeader.StyleId = null;
            this.localHeader.TabIndex = 59;
            this.localHeader.Text = "telverenList1";
            this.localHeader.Transparent = false;
            // 
            // telverenPanel4
            // 
            this.telverenPanel4.Angle = 90;
            this.telverenPanel4.AutoTranslate = false;
            this.telverenPanel4.BackColor = Color.Black;
            this.telverenPanel4.BackColor2 = null;
            this.telverenPanel4.BackgroundImage = null;
            this.telverenPanel4.Border = false;
            this.telverenPanel4.BorderColor = Color.Black;
            this.telverenPanel4.BorderWidth = 0;
            this.telverenPanel4.ControlAlign = TelverenHorizontalAlign.Left;
            this.telverenPanel4.Dock = DockStyle.Top;
            this.telverenPanel4.DoubleBuffered = false;
            this.telverenPanel4.IgnoreClickEvent = false;
            this.telverenPanel4.ImagePath = null;
            this.telverenPanel4.IsVisible = true;
            this.telverenPanel4.Location = new Point(0, 0);
            this.telverenPanel4.Maximum = null;
            this.telverenPanel4.Minimum = null;
            this.telverenPanel4.Name = "telverenPanel4";
            this.telverenPanel4.ReadOnly = false;
            this.telverenPanel4.Size = new Size(400, 2);
            this.telverenPanel4.StyleClass = null;
            this.telverenPanel4.StyleId = null;
            this.telverenPanel4.TabIndex = 58;
            this.telverenPanel4.Transparent = false;
            // 
            // telverenPanel3
            // 
            this.telverenPanel3.Angle = 90;
            this.telverenPanel3.AutoTranslate = false;
            this.telverenPanel3.BackColor = Color.Black;
            this.telverenPanel3.BackColor2 = null;
            this.telverenPanel3.BackgroundImage = null;
            this.telverenPanel3.Border = false;
            this.telverenPanel3.BorderColor = Color.Black;
            this.telverenPanel3.BorderWidth = 0;
            this.telverenPanel3.ControlAlign = TelverenHorizontalAlign.Left;
            this.telverenPanel3.Dock = DockStyle.Left;
            this.telverenPanel3.DoubleBuffered = false;
            this.telverenPanel3.IgnoreClickEvent = false;
            this.telverenPanel3.ImagePath = null;
            this.telverenPanel3.IsVisible = true;
            this.telverenPanel3.Location = new Point(400, 0);
            this.telverenPanel3.Maximum = null;
            this.telverenPanel3.Minimum = null;
            this.telverenPanel3.Name = "telverenPanel3";
            this.telverenPanel3.ReadOnly = false;
            this.telverenPanel3.Size = new Size(2, 344);
            this.telverenPanel3.StyleClass = null;
            this.telverenPanel3.StyleId = null;
            this.telverenPanel3.TabIndex = 58;
            this.telverenPanel3.Transparent = false;
            // 
            // telverenPanel2
            // 
            this.telverenPanel2.Angle = 90;
            this.telverenPanel2.AutoTranslate = false;
            this.telverenPanel2.BackColor = Color.White;
            this.telverenPanel2.BackColor2 = null;
            this.telverenPanel2.BackgroundImage = null;
            this.telverenPanel2.Border = false;
            this.telverenPanel2.BorderColor = Color.Black;
            this.telverenPanel2.BorderWidth = 0;
            this.telverenPanel2.ControlAlign = TelverenHorizontalAlign.Left;
            this.telverenPanel2.Controls.Add(this.btecFiles);
            this.telverenPanel2.Controls.Add(this.telverenPanel7);
            this.telverenPanel2.Controls.Add(this.btecHeader);
            this.telverenPanel2.Controls.Add(this.telverenPanel5);
            this.telverenPanel2.Dock = DockStyle.Left;
            this.telverenPanel2.DoubleBuffered = false;
            this.telverenPanel2.IgnoreClickEvent = false;
            this.telverenPanel2.ImagePath = null;
            this.telverenPanel2.IsVisible = true;
            this.telverenPanel2.Location = new Point(402, 0);
            this.telverenPanel2.Maximum = null;
            this.telverenPanel2.Minimum = null;
            this.telverenPanel2.Name = "telverenPanel2";
            this.telverenPanel2.ReadOnly = false;
            this.telverenPanel2.Size = new Size(398, 344);
            this.telverenPanel2.StyleClass = null;
            this.telverenPanel2.StyleId = null;
            this.telverenPanel2.TabIndex = 59;
            this.telverenPanel2.Transparent = false;
            // 
            // btecFiles
            // 
            this.btecFiles.Angle = 90;
            this.btecFiles.AutoTranslate = false;
            this.btecFiles.BackColor = Color.FromArgb(239, 239, 239);
            this.btecFiles.BackColor2 = null;
            this.btecFiles.BackgroundImage = null;
            this.btecFiles.Border = false;
            this.btecFiles.BorderColor = Color.Black;
            this.btecFiles.BorderWidth = 0;
            this.btecFiles.ControlAlign = TelverenHorizontalAlign.Left;
            this.btecFiles.DisabledRefresh = false;
            this.btecFiles.Dock = DockStyle.Fill;
            this.btecFiles.DoubleBuffered = false;
            this.btecFiles.IgnoreClickEvent = false;
            this.btecFiles.ImagePath = null;
            this.btecFiles.IsVisible = true;
            this.btecFiles.Location = new Point(0, 46);
            this.btecFiles.Maximum = null;
            this.btecFiles.Minimum = null;
            this.btecFiles.MinWidth = 0;
            this.btecFiles.Name = "btecFiles";
            this.btecFiles.PerformClickEvent = true;
            this.btecFiles.PersistentObject = null;
            this.btecFiles.ReadOnly = false;
            this.btecFiles.Scrollable = true;
            this.btecFiles.SelectableItems = true;
            this.btecFiles.SelectedItem = null;
            this.btecFiles.SelectedItemsValue = null;
            this.btecFiles.SelectedObject = null;
            this.btecFiles.SelectedObject2 = null;
            this.btecFiles.Size = new Size(398, 298);
            this.btecFiles.SoftBorder = false;
            this.btecFiles.StyleClass = null;
            this.btecFiles.StyleId = null;
            this.btecFiles.TabIndex = 61;
            this.btecFiles.Text = "telverenList1";
            this.btecFiles.Transparent = false;
            this.btecFiles.SelectedItemChanged += new System.EventHandler(this.btecFiles_SelectedItemChanged);
            this.btecFiles.Click += new System.EventHandler(this.btecFiles_Click);
            // 
            // telverenPanel7
            // 
            this.telverenPanel7.Angle = 90;
            this.telverenPanel7.AutoTranslate = false;
            this.telverenPanel7.BackColor = Color.Black;
            this.telverenPanel7.BackColor2 = null;
            this.telverenPanel7.BackgroundImage = null;
            this.telverenPanel7.Border = false;
            this.telverenPanel7.BorderColor = Color.Black;
            this.telverenPanel7.BorderWidth = 0;
            this.telverenPanel7.ControlAlign = TelverenHorizontalAlign.Left;
            this.telverenPanel7.Dock = DockStyle.Top;
            this.telverenPanel7.DoubleBuffered = false;
            this.telverenPanel7.IgnoreClickEvent = false;
            this.telverenPanel7.ImagePath = null;
            this.telverenPanel7.IsVisible = true;
            this.telverenPanel7.Location = new Point(0, 44);
            this.telverenPanel7.Maximum = null;
            this.telverenPanel7.Minimum = null;
            this.telverenPanel7.Name = "telverenPanel7";
            this.telverenPanel7.ReadOnly = false;
            this.telverenPanel7.Size = new Size(398, 2);
            this.telverenPanel7.StyleClass = null;
            this.telverenPanel7.StyleId = null;
            this.telverenPanel7.TabIndex = 60;
            this.telverenPanel7.Transparent = false;
            // 
            // btecHeader
            // 
            this.btecHeader.Angle = 90;
            this.btecHeader.AutoTranslate = false;
            this.btecHeader.BackColor = Color.FromArgb(239, 239, 239);
            this.btecHeader.BackColor2 = null;
            this.btecHeader.BackgroundImage = null;
            this.btecHeader.Border = false;
            this.btecHeader.BorderColor = Color.Black;
            this.btecHeader.BorderWidth = 0;
            this.btecHeader.ControlAlign = TelverenHorizontalAlign.Left;
            this.btecHeader.DisabledRefresh = false;
            this.btecHeader.Dock = DockStyle.Top;
            this.btecHeader.DoubleBuffered = false;
            this.btecHeader.IgnoreClickEvent = false;
            this.btecHeader.ImagePath = null;
            this.btecHeader.IsVisible = true;
            this.btecHeader.Location = new Point(0, 2);
            this.btecHeader.Maximum = null;
            this.btecHeader.Minimum = null;
            this.btecHeader.MinWidth = 0;
            this.btecHeader.Name = "btecHeader";
            this.btecHeader.PerformClickEvent = true;
            this.btecHeader.PersistentObject = null;
            this.btecHeader.ReadOnly = false;
            this.btecHeader.Scrollable = true;
            this.btecHeader.SelectableItems = false;
            this.btecHeader.SelectedItem = null;
            this.btecHeader.SelectedItemsValue = null;
            this.btecHeader.SelectedObject = null;
            this.btecHeader.SelectedObject2 = null;
            this.btecHeader.Size = new Size(398, 42);
            this.btecHeader.SoftBorder = false;
            this.btecHeader.StyleClass = null;
            this.btecHeader.StyleId = null;
            this.btecHeader.TabIndex = 59;
            this.btecHeader.Text = "telverenList1";
            this.btecHeader.Transparent = false;
            this.btecHeader.Click += new System.EventHandler(this.btecHeader_Click);
            // 
            // telverenPanel5
            // 
            this.telverenPanel5.Angle = 90;
            this.telverenPanel5.AutoTranslate = false;
            this.telverenPanel5.BackColor = Color.Black;
            this.telverenPanel5.BackColor2 = null;
            this.telverenPanel5.BackgroundImage = null;
            this.telverenPanel5.Border = false;
            this.telverenPanel5.BorderColor = Color.Black;
            this.telverenPanel5.BorderWidth = 0;
            this.telverenPanel5.ControlAlign = TelverenHorizontalAlign.Left;
            this.telverenPanel5.Dock = DockStyle.Top;
            this.telverenPanel5.DoubleBuffered = false;
            this.telverenPanel5.IgnoreClickEvent = false;
            this.telverenPanel5.ImagePath = null;
            this.telverenPanel5.IsVisible = true;
            this.telverenPanel5.Location = new Point(0, 0);
            this.telverenPanel5.Maximum = null;
            this.telverenPanel5.Minimum = null;
            this.telverenPanel5.Name = "telverenPanel5";
            this.telverenPanel5.ReadOnly = false;
            this.telverenPanel5.Size = new Size(398, 2);
            this.telverenPanel5.StyleClass = null;
            this.telverenPanel5.StyleId = null;
            this.telverenPanel5.TabIndex = 58;
            this.telverenPanel5.Transparent = false;
            // 
            // close
            // 
            this.close.AlignDivisor = 1.5F;
            this.close.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.close.Angle = 90;
            this.close.AutoTranslate = true;
            this.close.BackColor2 = null;
            this.close.BackgroundImage = (Image)resources.GetObject("close.BackgroundImage");
            this.close.Border = false;
            this.close.BorderColor = Color.Black;
            this.close.BorderWidth = 0;
            this.close.ButtonStyle = TelverenButtonStyle.Cancel;
            this.close.ControlAlign = TelverenHorizontalAlign.Left;
            this.close.DoubleBuffered = false;
            this.close.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
            this.close.ForeColor = Color.White;
            this.close.IgnoreClickEvent = false;
            this.close.Image = null;
            this.close.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.close.IsVisible = true;
            this.close.Location = new Point(484, 11);
            this.close.Name = "close";
            this.close.Size = new Size(74, 44);
            this.close.StyleClass = null;
            this.close.StyleId = "button";
            this.close.TabIndex = 29;
            this.close.Text = "Zurück";
            this.close.TextHAlign = TelverenHorizontalAlign.Center;
            this.close.TextVAlign = TelverenTextVerticalAlign.Middle;
            this.close.Transparent = false;
            this.close.Click += new System.EventHandler(this.smartMenuFooterButton2_Click);
            // 
            // actionButton
            // 
            this.actionButton.AlignDivisor = 1.5F;
            this.actionButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.actionButton.Angle = 90;
            this.actionButton.AutoTranslate = true;
            this.actionButton.BackColor2 = null;
            this.actionButton.BackgroundImage = (Image)resources.GetObject("actionButton.BackgroundImage");
            this.actionButton.Border = false;
            this.actionButton.BorderColor = Color.Black;
            this.actionButton.BorderWidth = 0;
            this.actionButton.ButtonStyle = TelverenButtonStyle.Accept;
            this.actionButton.ControlAlign = TelverenHorizontalAlign.Left;
            this.actionButton.DoubleBuffered = false;
            this.actionButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
            this.actionButton.ForeColor = Color.White;
            this.actionButton.IgnoreClickEvent = false;
            this.actionButton.Image = null;
            this.actionButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.actionButton.IsVisible = true;
            this.actionButton.Location = new Point(195, 11);
            this.actionButton.Name = "actionButton";
            this.actionButton.Size = new Size(83, 44);
            this.actionButton.StyleClass = null;
            this.actionButton.StyleId = "button";
            this.actionButton.TabIndex = 30;
            this.actionButton.Text = "Download";
            this.actionButton.TextHAlign = TelverenHorizontalAlign.Center;
            this.actionButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            this.actionButton.Transparent = false;
            this.actionButton.Click += new System.EventHandler(this.downloadButton_Click);
            // 
            // btecFileLabel
            // 
            this.btecFileLabel.Angle = 90;
            this.btecFileLabel.AutoSize = false;
            this.btecFileLabel.AutoTranslate = false;
            this.btecFileLabel.BackColor2 = null;
            this.btecFileLabel.BackgroundImage = null;
            this.btecFileLabel.Border = false;
            this.btecFileLabel.BorderColor = Color.Black;
            this.btecFileLabel.BorderWidth = 0;
            this.btecFileLabel.ControlAlign = TelverenHorizontalAlign.Left;
            this.btecFileLabel.DoubleBuffered = false;
            this.btecFileLabel.ForeColor = Color.White;
            this.btecFileLabel.HorizontalAlign = TelverenHorizontalAlign.Left;
            this.btecFileLabel.IgnoreClickEvent = false;
            this.btecFileLabel.ImagePath = null;
            this.btecFileLabel.IsVisible = true;
            this.btecFileLabel.Location = new Point(287, 8);
            this.btecFileLabel.Name = "btecFileLabel";
            this.btecFileLabel.Size = new Size(191, 49);
            this.btecFileLabel.StyleClass = null;
            this.btecFileLabel.StyleId = "label";
            this.btecFileLabel.TabIndex = 32;
            this.btecFileLabel.Text = "BTEC Datei:";
            this.btecFileLabel.Transparent = true;
            this.btecFileLabel.VerticalAlign = TelverenTextVerticalAlign.Middle;
            this.btecFileLabel.WordWrap = true;
            // 
            // overlay
            // 
            this.overlay.Angle = 90;
            this.overlay.AutoTranslate = false;
            this.overlay.BackColor = Color.Gray;
            this.overlay.BackColor2 = Color.Silver;
            this.overlay.BackgroundImage = null;
            this.overlay.Border = false;
            this.overlay.BorderColor = Color.Black;
            this.overlay.BorderWidth = 0;
            this.overlay.ControlAlign = TelverenHorizontalAlign.Left;
            this.overlay.Controls.Add(this.progress);
            this.overlay.Controls.Add(this.telverenLine3);
            this.overlay.DoubleBuffered = false;
            this.overlay.IgnoreClickEvent = false;
            this.overlay.ImagePath = null;
            this.overlay.IsVisible = true;
            this.overlay.Location = new Point(682, 8);
            this.overlay.Name = "overlay";
            this.overlay.Size = new Size(72, 53);
            this.overlay.StyleClass = null;
            this.overlay.StyleId = "line";
            this.overlay.TabIndex = 34;
            this.overlay.Text = "telverenLine1";
            this.overlay.Transparent = false;
            this.overlay.Visible = false;
            // 
            // progress
            // 
            this.progress.Angle = 90;
            this.progress.AutoTranslate = false;
            this.progress.BackColor = Color.FromArgb(128, 224, 255);
            this.progress.BackColor2 = Color.FromArgb(0, 0, 192);
            this.progress.BackgroundImage = null;
            this.progress.Border = false;
            this.progress.BorderColor = Color.Black;
            this.progress.BorderWidth = 0;
            this.progress.ControlAlign = TelverenHorizontalAlign.Left;
            this.progress.Controls.Add(this.telverenLine2);
            this.progress.DoubleBuffered = false;
            this.progress.IgnoreClickEvent = false;
            this.progress.ImagePath = null;
            this.progress.IsVisible = true;
            this.progress.Location = new Point(3, 6);
            this.progress.Name = "progress";
            this.progress.Size = new Size(53, 41);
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
            this.telverenLine2.BackColor = Color.FromArgb(128, 224, 255);
            this.telverenLine2.BackColor2 = Color.FromArgb(0, 0, 192);
            this.telverenLine2.BackgroundImage = null;
            this.telverenLine2.Border = false;
            this.telverenLine2.BorderColor = Color.Black;
            this.telverenLine2.BorderWidth = 0;
            this.telverenLine2.ControlAlign = TelverenHorizontalAlign.Left;
            this.telverenLine2.Dock = DockStyle.Left;
            this.telverenLine2.DoubleBuffered = false;
            this.telverenLine2.IgnoreClickEvent = false;
            this.telverenLine2.ImagePath = null;
            this.telverenLine2.IsVisible = true;
            this.telverenLine2.Location = new Point(0, 0);
            this.telverenLine2.Name = "telverenLine2";
            this.telverenLine2.Size = new Size(0, 41);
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
            this.telverenLine3.BackColor = Color.FromArgb(128, 224, 255);
            this.telverenLine3.BackColor2 = Color.FromArgb(0, 0, 192);
            this.telverenLine3.BackgroundImage = null;
            this.telverenLine3.Border = false;
            this.telverenLine3.BorderColor = Color.Black;
            this.telverenLine3.BorderWidth = 0;
            this.telverenLine3.ControlAlign = TelverenHorizontalAlign.Left;
            this.telverenLine3.Dock = DockStyle.Left;
            this.telverenLine3.DoubleBuffered = false;
            this.telverenLine3.IgnoreClickEvent = false;
            this.telverenLine3.ImagePath = null;
            this.telverenLine3.IsVisible = true;
            this.telverenLine3.Location = new Point(0, 0);
            this.telverenLine3.Name = "telverenLine3";
            this.telverenLine3.Size = new Size(0, 53);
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
            this.pageLabel.BorderColor = Color.Black;
            this.pageLabel.BorderWidth = 0;
            this.pageLabel.ControlAlign = TelverenHorizontalAlign.Left;
            this.pageLabel.DoubleBuffered = false;
            this.pageLabel.ForeColor = Color.White;
            this.pageLabel.HorizontalAlign = TelverenHorizontalAlign.Center;
            this.pageLabel.IgnoreClickEvent = false;
            this.pageLabel.ImagePath = null;
            this.pageLabel.IsVisible = true;
            this.pageLabel.Location = new Point(68, 11);
            this.pageLabel.Name = "pageLabel";
            this.pageLabel.Size = new Size(62, 44);
            this.pageLabel.StyleClass = null;
            this.pageLabel.StyleId = "label";
            this.pageLabel.TabIndex = 37;
            this.pageLabel.Text = "1 von 1";
            this.pageLabel.Transparent = true;
            this.pageLabel.VerticalAlign = TelverenTextVerticalAlign.Middle;
            this.pageLabel.WordWrap = true;
            // 
            // nextButton
            // 
            this.nextButton.AlignDivisor = 1.5F;
            this.nextButton.Angle = 90;
            this.nextButton.AutoTranslate = false;
            this.nextButton.BackColor2 = null;
            this.nextButton.BackgroundImage = (Image)resources.GetObject("nextButton.BackgroundImage");
            this.nextButton.Border = false;
            this.nextButton.BorderColor = Color.Black;
            this.nextButton.BorderWidth = 0;
            this.nextButton.ButtonStyle = TelverenButtonStyle.Default;
            this.nextButton.ControlAlign = TelverenHorizontalAlign.Left;
            this.nextButton.DoubleBuffered = false;
            this.nextButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
            this.nextButton.ForeColor = Color.White;
            this.nextButton.IgnoreClickEvent = false;
            this.nextButton.Image = null;
            this.nextButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.nextButton.IsVisible = true;
            this.nextButton.Location = new Point(136, 11);
            this.nextButton.Name = "nextButton";
            this.nextButton.Size = new Size(53, 44);
            this.nextButton.StyleClass = null;
            this.nextButton.StyleId = "button";
            this.nextButton.TabIndex = 36;
            this.nextButton.Text = ">>";
            this.nextButton.TextHAlign = TelverenHorizontalAlign.Center;
            this.nextButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            this.nextButton.Transparent = false;
            this.nextButton.Click += new System.EventHandler(this.nextButton_Click_1);
            // 
            // prevButton
            // 
            this.prevButton.AlignDivisor = 1.5F;
            this.prevButton.Angle = 90;
            this.prevButton.AutoTranslate = false;
            this.prevButton.BackColor2 = null;
            this.prevButton.BackgroundImage = (Image)resources.GetObject("prevButton.BackgroundImage");
            this.prevButton.Border = false;
            this.prevButton.BorderColor = Color.Black;
            this.prevButton.BorderWidth = 0;
            this.prevButton.ButtonStyle = TelverenButtonStyle.Default;
            this.prevButton.ControlAlign = TelverenHorizontalAlign.Left;
            this.prevButton.DoubleBuffered = false;
            this.prevButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
            this.prevButton.ForeColor = Color.White;
            this.prevButton.IgnoreClickEvent = false;
            this.prevButton.Image = null;
            this.prevButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.prevButton.IsVisible = true;
            this.prevButton.Location = new Point(9, 11);
            this.prevButton.Name = "prevButton";
            this.prevButton.Size = new Size(53, 44);
            this.prevButton.StyleClass = null;
            this.prevButton.StyleId = "button";
            this.prevButton.TabIndex = 35;
            this.prevButton.Text = "<<";
            this.prevButton.TextHAlign = TelverenHorizontalAlign.Center;
            this.prevButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            this.prevButton.Transparent = false;
            this.prevButton.Click += new System.EventHandler(this.prevButton_Click_1);
            // 
            // BtecDBForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(800, 460);
            this.HeaderSubImage = "Btec.png";
            this.Ident = "SelectDB";
            this.Name = "BtecDBForm";
            this.Text = "BTEC";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.telverenPanel1.ResumeLayout(false);
            this.telverenPanel2.ResumeLayout(false);
            this.overlay.ResumeLayout(false);
            this.progress.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
