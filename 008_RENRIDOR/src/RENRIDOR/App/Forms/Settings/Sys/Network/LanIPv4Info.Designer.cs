namespace RENRIDOR.App.Forms.Settings.Sys.Network
{
    partial class LanIPv4Info
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LanIPv4Info));
            this.backButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.itemList = new Telveren.Gui.Controls.TelverenList();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.itemList);
            this.mainPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            this.mainPanel.Controls.SetChildIndex(this.itemList, 0);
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
            this.backButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.ImageAndText;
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
            this.backButton.TabIndex = 13;
            this.backButton.Text = "Zurück";
            this.backButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.backButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.backButton.Transparent = false;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // itemList
            // 
            this.itemList.Angle = 90;
            this.itemList.AutoTranslate = false;
            this.itemList.BackColor2 = null;
            this.itemList.BackgroundImage = null;
            this.itemList.Border = false;
            this.itemList.BorderColor = System.Drawing.Color.Black;
            this.itemList.BorderWidth = 0;
            this.itemList.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.itemList.DisabledRefresh = false;
            this.itemList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.itemList.DoubleBuffered = false;
            this.itemList.IgnoreClickEvent = false;
            this.itemList.ImagePath = null;
            this.itemList.IsVisible = true;
            this.itemList.Location = new System.Drawing.Point(0, 0);
            this.itemList.Maximum = null;
            this.itemList.Minimum = null;
            this.itemList.MinWidth = 0;
            this.itemList.Name = "itemList";
            this.itemList.PerformClickEvent = true;
            this.itemList.PersistentObject = null;
            this.itemList.ReadOnly = false;
            this.itemList.Scrollable = true;
            this.itemList.SelectableItems = false;
            this.itemList.SelectedItem = null;
            this.itemList.SelectedItemsValue = null;
            this.itemList.SelectedObject = null;
            this.itemList.SelectedObject2 = null;
            this.itemList.Size = new System.Drawing.Size(800, 339);
            this.itemList.SoftBorder = false;
            this.itemList.StyleClass = null;
            this.itemList.StyleId = null;
            this.itemList.TabIndex = 2;
            this.itemList.Text = "telverenList1";
            this.itemList.Transparent = false;
            // 
            // LanIPv4Info
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.HeaderSubImage = "Settings.png";
            this.Ident = "LanIPv4Info";
            this.Name = "LanIPv4Info";
            this.Text = "LAN IPv4 Informationen";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private Telveren.Gui.Controls.TelverenButtonSmallDark backButton;
        private Telveren.Gui.Controls.TelverenList itemList;
    }
}
