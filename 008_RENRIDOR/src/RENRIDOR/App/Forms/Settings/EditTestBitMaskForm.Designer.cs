namespace RENRIDOR.App.Forms.Settings
{
    partial class EditTestBitMaskForm
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        ///Der Konstruktor. Bitte verwenden Sie zum Initialisieren Ihrer Steuerelemente die Funktion InitializeComponent().
        /// </summary>
        public EditTestBitMaskForm() : base()
        {
            //Dieser Aufruf ist für den Designer erforderlich.
            InitializeComponent();
            Instance = this;
        }


        public static EditTestBitMaskForm Instance { get; set; } = null;


        /// <summary>
        ///Der Designer unterstützt diese Methode nicht. Ändern Sie keinesfalls den Inhalt dieser Methode mit dem Code-Editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditTestBitMaskForm));
            this.saveButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.backButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.telverenList = new Telveren.Gui.Controls.TelverenList();
            this.renameButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.thresholdButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.failureTestButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // mainPanel
            //
            this.mainPanel.Controls.Add(this.telverenList);
            this.mainPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            //
            // footerPanel
            //
            this.footerPanel.Controls.Add(this.failureTestButton);
            this.footerPanel.Controls.Add(this.thresholdButton);
            this.footerPanel.Controls.Add(this.renameButton);
            this.footerPanel.Controls.Add(this.saveButton);
            this.footerPanel.Controls.Add(this.backButton);
            this.footerPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
            //
            // burgerMenu
            //
            this.burgerMenu.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.burgerMenu.Location = new System.Drawing.Point(2607, 2);
            //
            // footerTelverenPanel
            //
            this.footerTelverenPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.footerTelverenPanel.Location = new System.Drawing.Point(0, 391);
            this.footerTelverenPanel.Size = new System.Drawing.Size(800, 64);
            //
            // saveButton
            //
            this.saveButton.AlignDivisor = 1.5F;
            this.saveButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.saveButton.Angle = 90;
            this.saveButton.AutoTranslate = true;
            this.saveButton.BackColor2 = null;
            this.saveButton.BackgroundImage = (System.Drawing.Image)(resources.GetObject("saveButton.BackgroundImage"));
            this.saveButton.Border = false;
            this.saveButton.BorderColor = System.Drawing.Color.Black;
            this.saveButton.BorderWidth = 0;
            this.saveButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Default;
            this.saveButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.saveButton.DoubleBuffered = false;
            this.saveButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.saveButton.ForeColor = System.Drawing.Color.White;
            this.saveButton.IgnoreClickEvent = false;
            this.saveButton.Image = null;
            this.saveButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.saveButton.IsVisible = true;
            this.saveButton.Location = new System.Drawing.Point(385, 6);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(120, 44);
            this.saveButton.StyleClass = null;
            this.saveButton.StyleId = "button";
            this.saveButton.TabIndex = 14;
            this.saveButton.Text = "Speichern";
            this.saveButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.saveButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Center;
            this.saveButton.Transparent = false;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            //
            // backButton
            //
            this.backButton.AlignDivisor = 1.5F;
            this.backButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.backButton.Angle = 90;
            this.backButton.AutoTranslate = true;
            this.backButton.BackColor2 = null;
            this.backButton.BackgroundImage = (System.Drawing.Image)(resources.GetObject("backButton.BackgroundImage"));
            this.backButton.Border = false;
            this.backButton.BorderColor = System.Drawing.Color.Black;
            this.backButton.BorderWidth = 0;
            this.backButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.CancelDark;
            this.backButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.backButton.DoubleBuffered = false;
            this.backButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.backButton.ForeColor = System.Drawing.Color.White;
            this.backButton.IgnoreClickEvent = false;
            this.backButton.Image = null;
            this.backButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundBack.png";
            this.backButton.IsVisible = true;
            this.backButton.Location = new System.Drawing.Point(511, 6);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(120, 44);
            this.backButton.StyleClass = null;
            this.backButton.StyleId = "button";
            this.backButton.TabIndex = 13;
            this.backButton.Text = "Zurück";
            this.backButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.backButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Center;
            this.backButton.Transparent = false;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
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
            this.telverenList.PerformClickEvent = true;
            this.telverenList.PersistentObject = null;
            this.telverenList.ReadOnly = false;
            this.telverenList.Scrollable = true;
            this.telverenList.SelectableItems = false;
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
            //
            // renameButton
            //
            this.renameButton.AlignDivisor = 1.5F;
            this.renameButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.renameButton.Angle = 90;
            this.renameButton.AutoTranslate = true;
            this.renameButton.BackColor2 = null;
            this.renameButton.BackgroundImage = (System.Drawing.Image)(resources.GetObject("renameButton.BackgroundImage"));
            this.renameButton.Border = false;
            this.renameButton.BorderColor = System.Drawing.Color.Black;
            this.renameButton.BorderWidth = 0;
            this.renameButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Default;
            this.renameButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.renameButton.DoubleBuffered = false;
            this.renameButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.renameButton.ForeColor = System.Drawing.Color.White;
            this.renameButton.IgnoreClickEvent = false;
            this.renameButton.Image = null;
            this.renameButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.renameButton.IsVisible = true;
            this.renameButton.Location = new System.Drawing.Point(133, 6);
            this.renameButton.Name = "renameButton";
            this.renameButton.Size = new System.Drawing.Size(120, 44);
            this.renameButton.StyleClass = null;
            this.renameButton.StyleId = "button";
            this.renameButton.TabIndex = 15;
            this.renameButton.Text = "Umbenennen";
            this.renameButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.renameButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Center;
            this.renameButton.Transparent = false;
            this.renameButton.Click += new System.EventHandler(this.renameButton_Click);
            //
            // thresholdButton
            //
            this.thresholdButton.AlignDivisor = 1.5F;
            this.thresholdButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.thresholdButton.Angle = 90;
            this.thresholdButton.AutoTranslate = true;
            this.thresholdButton.BackColor2 = null;
            this.thresholdButton.BackgroundImage = (System.Drawing.Image)(resources.GetObject("thresholdButton.BackgroundImage"));
            this.thresholdButton.Border = false;
            this.thresholdButton.BorderColor = System.Drawing.Color.Black;
            this.thresholdButton.BorderWidth = 0;
            this.thresholdButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Default;
            this.thresholdButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.thresholdButton.DoubleBuffered = false;
            this.thresholdButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.thresholdButton.ForeColor = System.Drawing.Color.White;
            this.thresholdButton.IgnoreClickEvent = false;
            this.thresholdButton.Image = null;
            this.thresholdButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.thresholdButton.IsVisible = true;
            this.thresholdButton.Location = new System.Drawing.Point(7, 6);
            this.thresholdButton.Name = "thresholdButton";
            this.thresholdButton.Size = new System.Drawing.Size(120, 44);
            this.thresholdButton.StyleClass = null;
            this.thresholdButton.StyleId = "button";
            this.thresholdButton.TabIndex = 16;
            this.thresholdButton.Text = "Grenzwerte";
            this.thresholdButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.thresholdButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Center;
            this.thresholdButton.Transparent = false;
            this.thresholdButton.Click += new System.EventHandler(this.thresholdButton_Click);
            //
            // failureTestButton
            //
            this.failureTestButton.AlignDivisor = 1.5F;
            this.failureTestButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.failureTestButton.Angle = 90;
            this.failureTestButton.AutoTranslate = true;
            this.failureTestButton.BackColor2 = null;
            this.failureTestButton.BackgroundImage = (System.Drawing.Image)(resources.GetObject("failureTestButton.BackgroundImage"));
            this.failureTestButton.Border = false;
            this.failureTestButton.BorderColor = System.Drawing.Color.Black;
            this.failureTestButton.BorderWidth = 0;
            this.failureTestButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Cancel;
            this.failureTestButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.failureTestButton.DoubleBuffered = false;
            this.failureTestButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.failureTestButton.ForeColor = System.Drawing.Color.White;
            this.failureTestButton.IgnoreClickEvent = false;
            this.failureTestButton.Image = null;
            this.failureTestButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.failureTestButton.IsVisible = true;
            this.failureTestButton.Location = new System.Drawing.Point(259, 6);
            this.failureTestButton.Name = "failureTestButton";
            this.failureTestButton.Size = new System.Drawing.Size(120, 44);
            this.failureTestButton.StyleClass = null;
            this.failureTestButton.StyleId = "button";
            this.failureTestButton.TabIndex = 20;
            this.failureTestButton.Text = "Fehlertests";
            this.failureTestButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.failureTestButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Center;
            this.failureTestButton.Transparent = false;
            this.failureTestButton.Click += new System.EventHandler(this.failureTestButton_Click);
            //
            // EditTestBitMaskForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.HeaderSubImage = "Database.png";
            this.Ident = "EditTestBitMaskForm";
            this.Name = "EditTestBitMaskForm";
            this.Text = "Prüfablauf";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private Telveren.Gui.Controls.TelverenButtonSmallDark saveButton;
        private Telveren.Gui.Controls.TelverenButtonSmallDark backButton;
        private Telveren.Gui.Controls.TelverenList telverenList;
        private Telveren.Gui.Controls.TelverenButtonSmallDark renameButton;
        private Telveren.Gui.Controls.TelverenButtonSmallDark thresholdButton;
        private Telveren.Gui.Controls.TelverenButtonSmallDark failureTestButton;
    }
}
