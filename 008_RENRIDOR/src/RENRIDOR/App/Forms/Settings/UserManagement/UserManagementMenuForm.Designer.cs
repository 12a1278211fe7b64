namespace RENRIDOR.App.Forms.Settings.UserManagement
{
    partial class UserManagementMenuForm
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserManagementMenuForm));
            this.telverenList = new Telveren.Gui.Controls.TelverenList();
            this.label1 = new System.Windows.Forms.Label();
            this.newButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.editButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.copyButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.deleteButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.backButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.telverenList.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.telverenList);
            this.mainPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            // 
            // footerPanel
            // 
            this.footerPanel.Controls.Add(this.backButton);
            this.footerPanel.Controls.Add(this.deleteButton);
            this.footerPanel.Controls.Add(this.copyButton);
            this.footerPanel.Controls.Add(this.editButton);
            this.footerPanel.Controls.Add(this.newButton);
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
            this.footerTelverenPanel.Location = new System.Drawing.Point(0, 391);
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
            this.telverenList.Controls.Add(this.label1);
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
            this.telverenList.Size = new System.Drawing.Size(800, 339);
            this.telverenList.SoftBorder = false;
            this.telverenList.StyleClass = null;
            this.telverenList.StyleId = null;
            this.telverenList.TabIndex = 1;
            this.telverenList.Text = "telverenList";
            this.telverenList.Transparent = true;
            this.telverenList.SelectedItemChanged += new System.EventHandler(this.telverenList_SelectedItemChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(222, 110);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(313, 29);
            this.label1.Text = "label1";
            // 
            // newButton
            // 
            this.newButton.AlignDivisor = 1.75F;
            this.newButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
            this.newButton.Angle = 90;
            this.newButton.AutoTranslate = true;
            this.newButton.BackColor2 = null;
            this.newButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("newButton.BackgroundImage")));
            this.newButton.Border = false;
            this.newButton.BorderColor = System.Drawing.Color.Black;
            this.newButton.BorderWidth = 0;
            this.newButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.ImageAndText;
            this.newButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.newButton.DoubleBuffered = false;
            this.newButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.newButton.ForeColor = System.Drawing.Color.White;
            this.newButton.IgnoreClickEvent = false;
            this.newButton.Image = null;
            this.newButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundNew.png";
            this.newButton.IsVisible = true;
            this.newButton.Location = new System.Drawing.Point(10, 8);
            this.newButton.Name = "newButton";
            this.newButton.Size = new System.Drawing.Size(120, 44);
            this.newButton.StyleClass = null;
            this.newButton.StyleId = "button";
            this.newButton.TabIndex = 0;
            this.newButton.Text = "Neu";
            this.newButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.newButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.newButton.Transparent = false;
            this.newButton.Click += new System.EventHandler(this.newButton_Click);
            // 
            // editButton
            // 
            this.editButton.AlignDivisor = 1.5F;
            this.editButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
            this.editButton.Angle = 90;
            this.editButton.AutoTranslate = true;
            this.editButton.BackColor2 = null;
            this.editButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("editButton.BackgroundImage")));
            this.editButton.Border = false;
            this.editButton.BorderColor = System.Drawing.Color.Black;
            this.editButton.BorderWidth = 0;
            this.editButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.ImageAndText;
            this.editButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.editButton.DoubleBuffered = false;
            this.editButton.Enabled = false;
            this.editButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.editButton.ForeColor = System.Drawing.Color.White;
            this.editButton.IgnoreClickEvent = false;
            this.editButton.Image = null;
            this.editButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundChange.png";
            this.editButton.IsVisible = true;
            this.editButton.Location = new System.Drawing.Point(136, 8);
            this.editButton.Name = "editButton";
            this.editButton.Size = new System.Drawing.Size(120, 44);
            this.editButton.StyleClass = null;
            this.editButton.StyleId = "button";
            this.editButton.TabIndex = 1;
            this.editButton.Text = "Ändern";
            this.editButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.editButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.editButton.Transparent = false;
            this.editButton.Click += new System.EventHandler(this.editButton_Click);
            // 
            // copyButton
            // 
            this.copyButton.AlignDivisor = 1.5F;
            this.copyButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
            this.copyButton.Angle = 90;
            this.copyButton.AutoTranslate = true;
            this.copyButton.BackColor2 = null;
            this.copyButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("copyButton.BackgroundImage")));
            this.copyButton.Border = false;
            this.copyButton.BorderColor = System.Drawing.Color.Black;
            this.copyButton.BorderWidth = 0;
            this.copyButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.ImageAndText;
            this.copyButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.copyButton.DoubleBuffered = false;
            this.copyButton.Enabled = false;
            this.copyButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.copyButton.ForeColor = System.Drawing.Color.White;
            this.copyButton.IgnoreClickEvent = false;
            this.copyButton.Image = null;
            this.copyButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundCopy.png";
            this.copyButton.IsVisible = true;
            this.copyButton.Location = new System.Drawing.Point(262, 8);
            this.copyButton.Name = "copyButton";
            this.copyButton.Size = new System.Drawing.Size(120, 44);
            this.copyButton.StyleClass = null;
            this.copyButton.StyleId = "button";
            this.copyButton.TabIndex = 2;
            this.copyButton.Text = "Kopier.";
            this.copyButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.copyButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.copyButton.Transparent = false;
            this.copyButton.Click += new System.EventHandler(this.copyButton_Click);
            // 
            // deleteButton
            // 
            this.deleteButton.AlignDivisor = 1.5F;
            this.deleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
            this.deleteButton.Angle = 90;
            this.deleteButton.AutoTranslate = true;
            this.deleteButton.BackColor2 = null;
            this.deleteButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("deleteButton.BackgroundImage")));
            this.deleteButton.Border = false;
            this.deleteButton.BorderColor = System.Drawing.Color.Black;
            this.deleteButton.BorderWidth = 0;
            this.deleteButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Default;
            this.deleteButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.deleteButton.DoubleBuffered = false;
            this.deleteButton.Enabled = false;
            this.deleteButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.deleteButton.ForeColor = System.Drawing.Color.White;
            this.deleteButton.IgnoreClickEvent = false;
            this.deleteButton.Image = null;
            this.deleteButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.deleteButton.IsVisible = true;
            this.deleteButton.Location = new System.Drawing.Point(388, 8);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(120, 44);
            this.deleteButton.StyleClass = null;
            this.deleteButton.StyleId = "button";
            this.deleteButton.TabIndex = 3;
            this.deleteButton.Text = "Löschen";
            this.deleteButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.deleteButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.deleteButton.Transparent = false;
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // backButton
            // 
            this.backButton.AlignDivisor = 1.5F;
            this.backButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)));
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
            this.backButton.Location = new System.Drawing.Point(514, 8);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(120, 44);
            this.backButton.StyleClass = null;
            this.backButton.StyleId = "button";
            this.backButton.TabIndex = 4;
            this.backButton.Text = "Zurück";
            this.backButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.backButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.backButton.Transparent = false;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // UserManagementMenuForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.HeaderSubImage = "Database.png";
            this.Ident = "UserManagementMenu";
            this.Name = "UserManagementMenuForm";
            this.Text = "Benutzerverwaltung";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.telverenList.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private Telveren.Gui.Controls.TelverenList telverenList;
        private Telveren.Gui.Controls.TelverenButtonSmallDark backButton;
        private Telveren.Gui.Controls.TelverenButtonSmallDark deleteButton;
        private Telveren.Gui.Controls.TelverenButtonSmallDark copyButton;
        private Telveren.Gui.Controls.TelverenButtonSmallDark editButton;
        private Telveren.Gui.Controls.TelverenButtonSmallDark newButton;
        private System.Windows.Forms.Label label1;
    }
}
