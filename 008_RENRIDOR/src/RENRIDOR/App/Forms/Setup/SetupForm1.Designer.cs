using Telveren.Gui.Controls;
namespace RENRIDOR.App.Forms.Setup
{
    partial class SetupForm1
    {
        /// <summary>
        /// Designer variable used to keep track of non-visual components.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes resources used by the form.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupForm1));
            this.telverenList = new Telveren.Gui.Controls.TelverenList();
            this.nextButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.telverenLabel1 = new Telveren.Gui.Controls.TelverenLabel();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.telverenList);
            this.mainPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            this.mainPanel.Controls.SetChildIndex(this.telverenList, 0);
            // 
            // footerPanel
            // 
            this.footerPanel.Controls.Add(this.telverenLabel1);
            this.footerPanel.Controls.Add(this.nextButton);
            this.footerPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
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
            this.telverenList.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Default;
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
            this.telverenList.Text = "telverenList1";
            this.telverenList.Transparent = false;
            // 
            // nextButton
            // 
            this.nextButton.AlignDivisor = 1.5F;
            this.nextButton.Angle = 90;
            this.nextButton.AutoTranslate = true;
            this.nextButton.BackColor2 = null;
            this.nextButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("nextButton.BackgroundImage")));
            this.nextButton.Border = false;
            this.nextButton.BorderColor = System.Drawing.Color.Black;
            this.nextButton.BorderWidth = 0;
            this.nextButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Scale;
            this.nextButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Default;
            this.nextButton.DoubleBuffered = false;
            this.nextButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.nextButton.ForeColor = System.Drawing.Color.White;
            this.nextButton.IgnoreClickEvent = false;
            this.nextButton.Image = null;
            this.nextButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.nextButton.IsVisible = true;
            this.nextButton.Location = new System.Drawing.Point(505, 6);
            this.nextButton.Name = "nextButton";
            this.nextButton.Size = new System.Drawing.Size(120, 44);
            this.nextButton.StyleClass = null;
            this.nextButton.StyleId = "button";
            this.nextButton.TabIndex = 15;
            this.nextButton.Text = "Weiter";
            this.nextButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.nextButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Center;
            this.nextButton.Transparent = false;
            this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
            // 
            // telverenLabel1
            // 
            this.telverenLabel1.Angle = 90;
            this.telverenLabel1.AutoSize = false;
            this.telverenLabel1.AutoTranslate = true;
            this.telverenLabel1.BackColor2 = null;
            this.telverenLabel1.BackgroundImage = null;
            this.telverenLabel1.Border = false;
            this.telverenLabel1.BorderColor = System.Drawing.Color.Black;
            this.telverenLabel1.BorderWidth = 0;
            this.telverenLabel1.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Default;
            this.telverenLabel1.DoubleBuffered = false;
            this.telverenLabel1.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Regular);
            this.telverenLabel1.ForeColor = System.Drawing.Color.White;
            this.telverenLabel1.HorizontalAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Default;
            this.telverenLabel1.IgnoreClickEvent = false;
            this.telverenLabel1.ImagePath = null;
            this.telverenLabel1.IsVisible = true;
            this.telverenLabel1.Location = new System.Drawing.Point(16, 18);
            this.telverenLabel1.Name = "telverenLabel1";
            this.telverenLabel1.Size = new System.Drawing.Size(123, 32);
            this.telverenLabel1.StyleClass = null;
            this.telverenLabel1.StyleId = "label";
            this.telverenLabel1.TabIndex = 16;
            this.telverenLabel1.Text = global::Telveren.Globals.Translator.Translate("Seite ") + "1" + global::Telveren.Globals.Translator.Translate(" von ") + "3";
            this.telverenLabel1.Transparent = true;
            this.telverenLabel1.VerticalAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Top;
            this.telverenLabel1.WordWrap = true;
            // 
            // SetupForm1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.BatteryMode = Telveren.Gui.Forms.TelverenForm.MenuBarMode.Automatic;
            this.BluetoothMode = Telveren.Gui.Forms.TelverenForm.MenuBarMode.Automatic;
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.HeaderSubImage = "Login.png";
            this.Ident = "Login";
            this.Name = "SetupForm1";
            this.SdCardMode = Telveren.Gui.Forms.TelverenForm.MenuBarMode.Automatic;
            this.Text = "Inbetriebnahme";
            this.UsbMode = Telveren.Gui.Forms.TelverenForm.MenuBarMode.Automatic;
            this.WlanMode = Telveren.Gui.Forms.TelverenForm.MenuBarMode.Automatic;
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private TelverenList telverenList;
        private TelverenButtonSmallDark nextButton;
        private TelverenLabel telverenLabel1;

    }
}
