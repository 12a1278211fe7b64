namespace RENRIDOR.App.Forms.Settings.Database {
    partial class EditDeviceQuestionsForm {
        private System.ComponentModel.IContainer components = null;

        private Telveren.Gui.Controls.TelverenButtonSmall backButton;
        private Telveren.Gui.Controls.TelverenButtonSmall helpButton;
        private Telveren.Gui.Controls.TelverenList questionList;
        private Telveren.Gui.Controls.TelverenButtonSmallDark questionsButton;
        private Telveren.Gui.Controls.TelverenButtonSmall checkNoneButton;
        private Telveren.Gui.Controls.TelverenButtonSmall checkAllButon;

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditDeviceQuestionsForm));
            this.helpButton = new Telveren.Gui.Controls.TelverenButtonSmall();
            this.backButton = new Telveren.Gui.Controls.TelverenButtonSmall();
            this.questionList = new Telveren.Gui.Controls.TelverenList();
            this.questionsButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.checkNoneButton = new Telveren.Gui.Controls.TelverenButtonSmall();
            this.checkAllButon = new Telveren.Gui.Controls.TelverenButtonSmall();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.questionList);
            this.mainPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            this.mainPanel.Controls.SetChildIndex(this.questionList, 0);
            // 
            // footerPanel
            // 
            this.footerPanel.Controls.Add(this.checkNoneButton);
            this.footerPanel.Controls.Add(this.checkAllButon);
            this.footerPanel.Controls.Add(this.questionsButton);
            this.footerPanel.Controls.Add(this.backButton);
            this.footerPanel.Controls.Add(this.helpButton);
            this.footerPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // footerTelverenPanel
            // 
            this.footerTelverenPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.footerTelverenPanel.Location = new System.Drawing.Point(0, 391);
            this.footerTelverenPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // helpButton
            // 
            this.helpButton.AlignDivisor = 1.5F;
            this.helpButton.Angle = 90;
            this.helpButton.AutoTranslate = true;
            this.helpButton.BackColor2 = null;
            this.helpButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("helpButton.BackgroundImage")));
            this.helpButton.Border = false;
            this.helpButton.BorderColor = System.Drawing.Color.Black;
            this.helpButton.BorderWidth = 0;
            this.helpButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Icon;
            this.helpButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.helpButton.DoubleBuffered = false;
            this.helpButton.Enabled = true;
            this.helpButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.helpButton.ForeColor = System.Drawing.Color.White;
            this.helpButton.IgnoreClickEvent = false;
            this.helpButton.Image = null;
            this.helpButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundHelp.png";
            this.helpButton.IsVisible = true;
            this.helpButton.Location = new System.Drawing.Point(336, 6);
            this.helpButton.Name = "helpButton";
            this.helpButton.Size = new System.Drawing.Size(120, 44);
            this.helpButton.StyleClass = null;
            this.helpButton.StyleId = "button";
            this.helpButton.TabIndex = 2;
            this.helpButton.Text = "Hilfe";
            this.helpButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.helpButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.helpButton.Transparent = false;
            this.helpButton.Visible = false;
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
            this.backButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Icon;
            this.backButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.backButton.DoubleBuffered = false;
            this.backButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.backButton.ForeColor = System.Drawing.Color.White;
            this.backButton.IgnoreClickEvent = false;
            this.backButton.Image = null;
            this.backButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundStart.png";
            this.backButton.IsVisible = true;
            this.backButton.Location = new System.Drawing.Point(32, 6);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(120, 44);
            this.backButton.StyleClass = null;
            this.backButton.StyleId = "button";
            this.backButton.TabIndex = 3;
            this.backButton.Text = "OK";
            this.backButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.backButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.backButton.Transparent = false;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // questionList
            // 
            this.questionList.Angle = 90;
            this.questionList.AutoTranslate = false;
            this.questionList.BackColor2 = null;
            this.questionList.BackgroundImage = null;
            this.questionList.Border = false;
            this.questionList.BorderColor = System.Drawing.Color.Black;
            this.questionList.BorderWidth = 0;
            this.questionList.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.questionList.DisabledRefresh = false;
            this.questionList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.questionList.DoubleBuffered = false;
            this.questionList.IgnoreClickEvent = false;
            this.questionList.ImagePath = null;
            this.questionList.IsVisible = true;
            this.questionList.Location = new System.Drawing.Point(0, 0);
            this.questionList.Maximum = null;
            this.questionList.Minimum = null;
            this.questionList.MinWidth = 0;
            this.questionList.Name = "questionList";
            this.questionList.PerformClickEvent = true;
            this.questionList.PersistentObject = null;
            this.questionList.ReadOnly = false;
            this.questionList.Scrollable = true;
            this.questionList.SelectableItems = false;
            this.questionList.SelectedItem = null;
            this.questionList.SelectedItemsValue = null;
            this.questionList.SelectedObject = null;
            this.questionList.SelectedObject2 = null;
            this.questionList.Size = new System.Drawing.Size(800, 339);
            this.questionList.SoftBorder = false;
            this.questionList.StyleClass = null;
            this.questionList.StyleId = null;
            this.questionList.TabIndex = 2;
            this.questionList.Text = "telverenList1";
            this.questionList.Transparent = true;
            // 
            // questionsButton
            // 
            this.questionsButton.AlignDivisor = 1.5F;
            this.questionsButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.questionsButton.Angle = 90;
            this.questionsButton.AutoTranslate = true;
            this.questionsButton.BackColor2 = null;
            this.questionsButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("questionsButton.BackgroundImage")));
            this.questionsButton.Border = false;
            this.questionsButton.BorderColor = System.Drawing.Color.Black;
            this.questionsButton.BorderWidth = 0;
            this.questionsButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Icon;
            this.questionsButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.questionsButton.DoubleBuffered = false;
            this.questionsButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.questionsButton.ForeColor = System.Drawing.Color.White;
            this.questionsButton.IgnoreClickEvent = false;
            this.questionsButton.Image = null;
            this.questionsButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundChange.png";
            this.questionsButton.IsVisible = true;
            this.questionsButton.Location = new System.Drawing.Point(488, 6);
            this.questionsButton.Name = "questionsButton";
            this.questionsButton.Size = new System.Drawing.Size(120, 44);
            this.questionsButton.StyleClass = null;
            this.questionsButton.StyleId = "button";
            this.questionsButton.TabIndex = 7;
            this.questionsButton.Text = "Fragen";
            this.questionsButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.questionsButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.questionsButton.Transparent = false;
            this.questionsButton.Click += new System.EventHandler(this.questionsButton_Click);
            // 
            // checkNoneButton
            // 
            this.checkNoneButton.AlignDivisor = 1.5F;
            this.checkNoneButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
            this.checkNoneButton.Angle = 90;
            this.checkNoneButton.AutoTranslate = true;
            this.checkNoneButton.BackColor2 = null;
            this.checkNoneButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkNoneButton.BackgroundImage")));
            this.checkNoneButton.Border = false;
            this.checkNoneButton.BorderColor = System.Drawing.Color.Black;
            this.checkNoneButton.BorderWidth = 0;
            this.checkNoneButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Standard;
            this.checkNoneButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.checkNoneButton.DoubleBuffered = false;
            this.checkNoneButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.checkNoneButton.ForeColor = System.Drawing.Color.White;
            this.checkNoneButton.IgnoreClickEvent = false;
            this.checkNoneButton.Image = null;
            this.checkNoneButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.checkNoneButton.IsVisible = false;
            this.checkNoneButton.Location = new System.Drawing.Point(1400, 6);
            this.checkNoneButton.Name = "checkNoneButton";
            this.checkNoneButton.Size = new System.Drawing.Size(120, 44);
            this.checkNoneButton.StyleClass = null;
            this.checkNoneButton.StyleId = "button";
            this.checkNoneButton.TabIndex = 3;
            this.checkNoneButton.Text = "Alle inaktiv";
            this.checkNoneButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.checkNoneButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.checkNoneButton.Transparent = false;
            this.checkNoneButton.Visible = false;
            this.checkNoneButton.Click += new System.EventHandler(this.checkNoneButton_Click);
            // 
            // checkAllButon
            // 
            this.checkAllButon.AlignDivisor = 1.5F;
            this.checkAllButon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
            this.checkAllButon.Angle = 90;
            this.checkAllButon.AutoTranslate = true;
            this.checkAllButon.BackColor2 = null;
            this.checkAllButon.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkAllButon.BackgroundImage")));
            this.checkAllButon.Border = false;
            this.checkAllButon.BorderColor = System.Drawing.Color.Black;
            this.checkAllButon.BorderWidth = 0;
            this.checkAllButon.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Standard;
            this.checkAllButon.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.checkAllButon.DoubleBuffered = false;
            this.checkAllButon.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.checkAllButon.ForeColor = System.Drawing.Color.White;
            this.checkAllButon.IgnoreClickEvent = false;
            this.checkAllButon.Image = null;
            this.checkAllButon.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.checkAllButon.IsVisible = true;
            this.checkAllButon.Location = new System.Drawing.Point(1400, 6);
            this.checkAllButon.Name = "checkAllButon";
            this.checkAllButon.Size = new System.Drawing.Size(120, 44);
            this.checkAllButon.StyleClass = null;
            this.checkAllButon.StyleId = "button";
            this.checkAllButon.TabIndex = 2;
            this.checkAllButon.Text = "Alle aktiv";
            this.checkAllButon.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.checkAllButon.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.checkAllButon.Transparent = false;
            this.checkAllButon.Click += new System.EventHandler(this.checkAllButon_Click);
            // 
            // EditDeviceQuestionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.HeaderSubImage = "Database.png";
            this.Ident = "EditDeviceQuestionsForm";
            this.Name = "EditDeviceQuestionsForm";
            this.Text = Telveren.Globals.Translator._("Fragenkatalog");
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
