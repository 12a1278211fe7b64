using Telveren.Gui.Controls;

namespace RENRIDOR.App.Forms.Tests
{
    partial class ProcedureResultForm
    {
        private TelverenList resultList;
        private TelverenList titleList;
        private TelverenButtonSmallDark backButton;
        private TelverenButtonSmallDark startButton;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcedureResultForm));
            this.resultList = new TelverenList();
            this.titleList = new TelverenList();
            this.backButton = new TelverenButtonSmallDark();
            this.startButton = new TelverenButtonSmallDark();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.resultList);
            this.mainPanel.Controls.Add(this.titleList);
            this.mainPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            this.mainPanel.Controls.SetChildIndex(this.titleList, 0);
            this.mainPanel.Controls.SetChildIndex(this.resultList, 0);
            // 
            // footerPanel
            // 
            this.footerPanel.Controls.Add(this.backButton);
            this.footerPanel.Controls.Add(this.startButton);
            this.footerPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // footerTelverenPanel
            // 
            this.footerTelverenPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.footerTelverenPanel.Location = new System.Drawing.Point(0, 391);
            this.footerTelverenPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // resultList
            // 
            this.resultList.Angle = 90;
            this.resultList.AutoTranslate = false;
            this.resultList.BackColor2 = null;
            this.resultList.BackgroundImage = null;
            this.resultList.Border = false;
            this.resultList.BorderColor = System.Drawing.Color.Black;
            this.resultList.BorderWidth = 0;
            this.resultList.ControlAlign = TelverenHorizontalAlign.Center;
            this.resultList.DisabledRefresh = false;
            this.resultList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.resultList.DoubleBuffered = false;
            this.resultList.IgnoreClickEvent = false;
            this.resultList.ImagePath = null;
            this.resultList.IsVisible = true;
            this.resultList.Location = new System.Drawing.Point(0, 21);
            this.resultList.Maximum = null;
            this.resultList.Minimum = null;
            this.resultList.MinWidth = 0;
            this.resultList.Name = "resultList";
            this.resultList.PerformClickEvent = false;
            this.resultList.PersistentObject = null;
            this.resultList.ReadOnly = false;
            this.resultList.Scrollable = true;
            this.resultList.SelectableItems = false;
            this.resultList.SelectedItem = null;
            this.resultList.SelectedItemsValue = null;
            this.resultList.SelectedObject = null;
            this.resultList.SelectedObject2 = null;
            this.resultList.Size = new System.Drawing.Size(800, 318);
            this.resultList.SoftBorder = false;
            this.resultList.StyleClass = null;
            this.resultList.StyleId = null;
            this.resultList.TabIndex = 2;
            this.resultList.Transparent = true;
            // 
            // titleList
            // 
            this.titleList.Angle = 90;
            this.titleList.AutoTranslate = false;
            this.titleList.BackColor2 = null;
            this.titleList.BackgroundImage = null;
            this.titleList.Border = false;
            this.titleList.BorderColor = System.Drawing.Color.Black;
            this.titleList.BorderWidth = 0;
            this.titleList.ControlAlign = TelverenHorizontalAlign.Center;
            this.titleList.DisabledRefresh = false;
            this.titleList.Dock = System.Windows.Forms.DockStyle.Top;
            this.titleList.DoubleBuffered = false;
            this.titleList.IgnoreClickEvent = false;
            this.titleList.ImagePath = null;
            this.titleList.IsVisible = true;
            this.titleList.Location = new System.Drawing.Point(0, 0);
            this.titleList.Maximum = null;
            this.titleList.Minimum = null;
            this.titleList.MinWidth = 0;
            this.titleList.Name = "titleList";
            this.titleList.PerformClickEvent = false;
            this.titleList.PersistentObject = null;
            this.titleList.ReadOnly = false;
            this.titleList.Scrollable = true;
            this.titleList.SelectableItems = false;
            this.titleList.SelectedItem = null;
            this.titleList.SelectedItemsValue = null;
            this.titleList.SelectedObject = null;
            this.titleList.SelectedObject2 = null;
            this.titleList.Size = new System.Drawing.Size(800, 21);
            this.titleList.SoftBorder = false;
            this.titleList.StyleClass = null;
            this.titleList.StyleId = null;
            this.titleList.TabIndex = 3;
            this.titleList.Text = "telverenList1";
            this.titleList.Transparent = false;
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
            this.backButton.ButtonStyle = TelverenButtonStyle.Image;
            this.backButton.ControlAlign = TelverenHorizontalAlign.Center;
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
            this.backButton.TabIndex = 11;
            this.backButton.Text = "Zurück";
            this.backButton.TextHAlign = TelverenHorizontalAlign.Stretch;
            this.backButton.TextVAlign = TelverenTextVerticalAlign.Center;
            this.backButton.Transparent = false;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // startButton
            // 
            this.startButton.AlignDivisor = 1.5F;
            this.startButton.Angle = 90;
            this.startButton.AutoTranslate = true;
            this.startButton.BackColor2 = null;
            this.startButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("startButton.BackgroundImage")));
            this.startButton.Border = false;
            this.startButton.BorderColor = System.Drawing.Color.Black;
            this.startButton.BorderWidth = 0;
            this.startButton.ButtonStyle = TelverenButtonStyle.Image;
            this.startButton.ControlAlign = TelverenHorizontalAlign.Center;
            this.startButton.DoubleBuffered = false;
            this.startButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.startButton.ForeColor = System.Drawing.Color.White;
            this.startButton.IgnoreClickEvent = false;
            this.startButton.Image = null;
            this.startButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundStart.png";
            this.startButton.IsVisible = true;
            this.startButton.Location = new System.Drawing.Point(32, 6);
            this.startButton.Name = "startButton";
            this.startButton.Size = new System.Drawing.Size(120, 44);
            this.startButton.StyleClass = null;
            this.startButton.StyleId = "button";
            this.startButton.TabIndex = 10;
            this.startButton.Text = "Start";
            this.startButton.TextHAlign = TelverenHorizontalAlign.Stretch;
            this.startButton.TextVAlign = TelverenTextVerticalAlign.Center;
            this.startButton.Transparent = false;
            this.startButton.Click += new System.EventHandler(this.startButton_Click);
            // 
            // ProcedureResultForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.Ident = "ProcedureResult";
            this.Name = "ProcedureResultForm";
            this.Text = "ProcedureResultForm";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
