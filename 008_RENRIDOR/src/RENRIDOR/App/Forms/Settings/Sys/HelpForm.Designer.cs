using System;

namespace RENRIDOR.App.Forms.Settings.Sys
{
    partial class HelpForm
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Alle verwendeten Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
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
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HelpForm));
            this.backButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.searchButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.helpPictureButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.helpPicture = new Telveren.Gui.Controls.TelverenPictureBox();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.helpPicture);
            this.mainPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            this.mainPanel.Controls.SetChildIndex(this.helpPicture, 0);
            // 
            // footerPanel
            // 
            this.footerPanel.Controls.Add(this.helpPictureButton);
            this.footerPanel.Controls.Add(this.searchButton);
            this.footerPanel.Controls.Add(this.backButton);
            this.footerPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // footerTelverenPanel
            // 
            this.footerTelverenPanel.Font = new System.Drawing.Font("Arial", 10F);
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
            this.backButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Normal;
            this.backButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.backButton.DoubleBuffered = false;
            this.backButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.backButton.ForeColor = System.Drawing.Color.White;
            this.backButton.IgnoreClickEvent = false;
            this.backButton.Image = null;
            this.backButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundBack.png";
            this.backButton.IsVisible = true;
            this.backButton.Location = new System.Drawing.Point(502, 9);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(120, 44);
            this.backButton.StyleClass = null;
            this.backButton.StyleId = "button";
            this.backButton.TabIndex = 10;
            this.backButton.Text = "Zurück";
            this.backButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.backButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.backButton.Transparent = false;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // searchButton
            // 
            this.searchButton.AlignDivisor = 1.5F;
            this.searchButton.Angle = 90;
            this.searchButton.AutoTranslate = true;
            this.searchButton.BackColor2 = null;
            this.searchButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("searchButton.BackgroundImage")));
            this.searchButton.Border = false;
            this.searchButton.BorderColor = System.Drawing.Color.Black;
            this.searchButton.BorderWidth = 0;
            this.searchButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Normal;
            this.searchButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.searchButton.DoubleBuffered = false;
            this.searchButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.searchButton.ForeColor = System.Drawing.Color.White;
            this.searchButton.IgnoreClickEvent = false;
            this.searchButton.Image = null;
            this.searchButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundSearch.png";
            this.searchButton.IsVisible = true;
            this.searchButton.Location = new System.Drawing.Point(362, 9);
            this.searchButton.Name = "searchButton";
            this.searchButton.Size = new System.Drawing.Size(120, 44);
            this.searchButton.StyleClass = null;
            this.searchButton.StyleId = "button";
            this.searchButton.TabIndex = 11;
            this.searchButton.Text = "Suche";
            this.searchButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.searchButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.searchButton.Transparent = false;
            this.searchButton.Visible = false;
            // 
            // helpPictureButton
            // 
            this.helpPictureButton.AlignDivisor = 1.5F;
            this.helpPictureButton.Angle = 90;
            this.helpPictureButton.AutoTranslate = true;
            this.helpPictureButton.BackColor2 = null;
            this.helpPictureButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("helpPictureButton.BackgroundImage")));
            this.helpPictureButton.Border = false;
            this.helpPictureButton.BorderColor = System.Drawing.Color.Black;
            this.helpPictureButton.BorderWidth = 0;
            this.helpPictureButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Normal;
            this.helpPictureButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.helpPictureButton.DoubleBuffered = false;
            this.helpPictureButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.helpPictureButton.ForeColor = System.Drawing.Color.White;
            this.helpPictureButton.IgnoreClickEvent = false;
            this.helpPictureButton.Image = null;
            this.helpPictureButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundViewTestStart.png";
            this.helpPictureButton.IsVisible = true;
            this.helpPictureButton.Location = new System.Drawing.Point(13, 9);
            this.helpPictureButton.Name = "helpPictureButton";
            this.helpPictureButton.Size = new System.Drawing.Size(120, 44);
            this.helpPictureButton.StyleClass = null;
            this.helpPictureButton.StyleId = "button";
            this.helpPictureButton.TabIndex = 12;
            this.helpPictureButton.Text = "Bild";
            this.helpPictureButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.helpPictureButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.helpPictureButton.Transparent = false;
            this.helpPictureButton.Click += new System.EventHandler(this.helpPictureButton_Click);
            // 
            // helpPicture
            // 
            this.helpPicture.Angle = 90;
            this.helpPicture.AutoTranslate = false;
            this.helpPicture.BackColor2 = null;
            this.helpPicture.BackgroundImage = null;
            this.helpPicture.Border = false;
            this.helpPicture.BorderColor = System.Drawing.Color.Black;
            this.helpPicture.BorderWidth = 0;
            this.helpPicture.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.helpPicture.DoubleBuffered = false;
            this.helpPicture.IgnoreClickEvent = false;
            this.helpPicture.ImagePath = null;
            this.helpPicture.IsVisible = true;
            this.helpPicture.Location = new System.Drawing.Point(0, 0);
            this.helpPicture.Name = "helpPicture";
            this.helpPicture.Size = new System.Drawing.Size(640, 380);
            this.helpPicture.SizeMode = Telveren.Gui.Controls.TelverenPictureBox.PictureSizeMode.Normal;
            this.helpPicture.StyleClass = null;
            this.helpPicture.StyleId = null;
            this.helpPicture.TabIndex = 1;
            this.helpPicture.Text = "telverenPictureBox1";
            this.helpPicture.Transparent = true;
            this.helpPicture.TransparentColor = System.Drawing.Color.White;
            // 
            // HelpForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.HeaderSubImage = "Help.png";
            this.Ident = "Help";
            this.Name = "HelpForm";
            this.Text = "Hilfe";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private Telveren.Gui.Controls.TelverenButtonSmallDark backButton;
        private Telveren.Gui.Controls.TelverenButtonSmallDark searchButton;
        private Telveren.Gui.Controls.TelverenButtonSmallDark helpPictureButton;
        private Telveren.Gui.Controls.TelverenPictureBox helpPicture;
        #endregion
    }
}
