using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Telveren.Gui.Controls;

namespace RENRIDOR.App.Forms.Settings.Sys
{
	partial class BrightnessForm
	{
		private TelverenButtonSmallDark backButton;
		private TelverenButtonSmallDark resetButton;
		private TelverenPanel backgroundPanel;
		private TelverenPanel brightnessPanel;
		private TelverenTextBox brightnessTextBox;
		private TelverenLabel telverenLabel1;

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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(BrightnessForm));
			this.resetButton = new TelverenButtonSmallDark();
			this.backButton = new TelverenButtonSmallDark();
			this.backgroundPanel = new TelverenPanel();
			this.brightnessPanel = new TelverenPanel();
			this.brightnessTextBox = new TelverenTextBox();
			this.telverenLabel1 = new TelverenLabel();
			this.mainPanel.SuspendLayout();
			this.footerPanel.SuspendLayout();
			this.footerTelverenPanel.SuspendLayout();
			this.backgroundPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainPanel
			// 
			this.mainPanel.Controls.Add(this.telverenLabel1);
			this.mainPanel.Controls.Add(this.brightnessTextBox);
			this.mainPanel.Controls.Add(this.backgroundPanel);
			this.mainPanel.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular);
			this.mainPanel.Size = new Size(800, 339);
			this.mainPanel.Controls.SetChildIndex(this.backgroundPanel, 0);
			this.mainPanel.Controls.SetChildIndex(this.brightnessTextBox, 0);
			this.mainPanel.Controls.SetChildIndex(this.telverenLabel1, 0);
			// 
			// footerPanel
			// 
			this.footerPanel.Controls.Add(this.backButton);
			this.footerPanel.Controls.Add(this.resetButton);
			this.footerPanel.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular);
			this.footerPanel.Size = new Size(800, 64);
			// 
			// footerTelverenPanel
			// 
			this.footerTelverenPanel.Font = new Font("Arial", 10F, FontStyle.Regular);
			this.footerTelverenPanel.Location = new Point(0, 391);
			this.footerTelverenPanel.Size = new Size(800, 64);
			// 
			// resetButton
			// 
			this.resetButton.AlignDivisor = 1.5F;
			this.resetButton.Angle = 90;
			this.resetButton.AutoTranslate = true;
			this.resetButton.BackColor2 = null;
			this.resetButton.BackgroundImage = ((Image)(resources.GetObject("resetButton.BackgroundImage")));
			this.resetButton.Border = true;
			this.resetButton.BorderColor = Color.Black;
			this.resetButton.BorderWidth = 0;
			this.resetButton.ButtonStyle = TelverenButtonStyle.Default;
			this.resetButton.ControlAlign = TelverenHorizontalAlign.Left;
			this.resetButton.DoubleBuffered = false;
			this.resetButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
			this.resetButton.ForeColor = Color.White;
			this.resetButton.IgnoreClickEvent = false;
			this.resetButton.Image = null;
			this.resetButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
			this.resetButton.IsVisible = true;
			this.resetButton.Location = new Point(336, 6);
			this.resetButton.Name = "resetButton";
			this.resetButton.Size = new Size(120, 44);
			this.resetButton.StyleClass = null;
			this.resetButton.StyleId = "button";
			this.resetButton.TabIndex = 0;
			this.resetButton.Text = "Reset";
			this.resetButton.TextHAlign = TelverenHorizontalAlign.Center;
			this.resetButton.TextVAlign = TelverenTextVerticalAlign.Middle;
			this.resetButton.Transparent = false;
			this.resetButton.Click += new EventHandler(this.resetButton_Click);
			// 
			// backButton
			// 
			this.backButton.AlignDivisor = 1.5F;
			this.backButton.Angle = 90;
			this.backButton.AutoTranslate = true;
			this.backButton.BackColor2 = null;
			this.backButton.BackgroundImage = ((Image)(resources.GetObject("backButton.BackgroundImage")));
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
			this.backButton.TabIndex = 1;
			this.backButton.Text = "Zurück";
			this.backButton.TextHAlign = TelverenHorizontalAlign.Center;
			this.backButton.TextVAlign = TelverenTextVerticalAlign.Middle;
			this.backButton.Transparent = false;
			this.backButton.Click += new EventHandler(this.backButton_Click);
			// 
			// backgroundPanel
			// 
			this.backgroundPanel.Angle = 90;
			this.backgroundPanel.AutoTranslate = false;
			this.backgroundPanel.BackColor = Color.Black;
			this.backgroundPanel.BackColor2 = null;
			this.backgroundPanel.BackgroundImage = null;
			this.backgroundPanel.Border = true;
			this.backgroundPanel.BorderColor = Color.Black;
			this.backgroundPanel.BorderWidth = 0;
			this.backgroundPanel.ControlAlign = TelverenHorizontalAlign.Left;
			this.backgroundPanel.Controls.Add(this.brightnessPanel);
			this.backgroundPanel.DoubleBuffered = false;
			this.backgroundPanel.IgnoreClickEvent = false;
			this.backgroundPanel.ImagePath = null;
			this.backgroundPanel.IsVisible = true;
			this.backgroundPanel.Location = new Point(47, 121);
			this.backgroundPanel.Maximum = null;
			this.backgroundPanel.Minimum = null;
			this.backgroundPanel.Name = "backgroundPanel";
			this.backgroundPanel.ReadOnly = false;
			this.backgroundPanel.Size = new Size(545, 94);
			this.backgroundPanel.StyleClass = null;
			this.backgroundPanel.StyleId = null;
			this.backgroundPanel.TabIndex = 2;
			this.backgroundPanel.Text = "telverenPanel1";
			this.backgroundPanel.Transparent = false;
			this.backgroundPanel.Click += new EventHandler(this.telverenPanel1_Click);
			this.backgroundPanel.MouseDown += new MouseEventHandler(this.telverenPanel1_MouseDown);
			this.backgroundPanel.MouseMove += new MouseEventHandler(this.telverenPanel1_MouseMove);
			this.backgroundPanel.MouseUp += new MouseEventHandler(this.telverenPanel1_MouseUp);
			// 
			// brightnessPanel
			// 
			this.brightnessPanel.Angle = 45;
			this.brightnessPanel.AutoTranslate = false;
			this.brightnessPanel.BackColor = Color.Yellow;
			this.brightnessPanel.BackColor2 = Color.LightYellow;
			this.brightnessPanel.BackgroundImage = null;
			this.brightnessPanel.Border = true;
			this.brightnessPanel.BorderColor = Color.Black;
			this.brightnessPanel.BorderWidth = 2;
			this.brightnessPanel.ControlAlign = TelverenHorizontalAlign.Left;
			this.brightnessPanel.Dock = DockStyle.Left;
			this.brightnessPanel.DoubleBuffered = false;
			this.brightnessPanel.IgnoreClickEvent = false;
			this.brightnessPanel.ImagePath = null;
			this.brightnessPanel.IsVisible = true;
			this.brightnessPanel.Location = new Point(0, 0);
			this.brightnessPanel.Maximum = null;
			this.brightnessPanel.Minimum = null;
			this.brightnessPanel.Name = "brightnessPanel";
			this.brightnessPanel.ReadOnly = false;
			this.brightnessPanel.Size = new Size(545, 94);
			this.brightnessPanel.StyleClass = null;
			this.brightnessPanel.StyleId = null;
			this.brightnessPanel.TabIndex = 0;
			this.brightnessPanel.Text = "telverenPanel2";
			this.brightnessPanel.Transparent = false;
			this.brightnessPanel.Click += new EventHandler(this.telverenPanel2_Click);
			this.brightnessPanel.MouseDown += new MouseEventHandler(this.telverenPanel2_MouseDown);
			this.brightnessPanel.MouseMove += new MouseEventHandler(this.telverenPanel2_MouseMove);
			this.brightnessPanel.MouseUp += new MouseEventHandler(this.telverenPanel2_MouseUp);
			// 
			// brightnessTextBox
			// 
			this.brightnessTextBox.BackColor2 = null;
			this.brightnessTextBox.ControlAlign = TelverenHorizontalAlign.Left;
			this.brightnessTextBox.DisplayName = "Helligkeit in Prozent";
			this.brightnessTextBox.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
			this.brightnessTextBox.Location = new Point(270, 69);
			this.brightnessTextBox.Name = "brightnessTextBox";
			this.brightnessTextBox.NullIfEmpty = false;
			this.brightnessTextBox.PropertyName = null;
			this.brightnessTextBox.Size = new Size(100, 23);
			this.brightnessTextBox.StyleClass = null;
			this.brightnessTextBox.TabIndex = 3;
			this.brightnessTextBox.TextChanged += new EventHandler(this.brightnessTextBox_TextChanged);
			// 
			// telverenLabel1
			// 
			this.telverenLabel1.Angle = 90;
			this.telverenLabel1.AutoSize = false;
			this.telverenLabel1.AutoTranslate = true;
			this.telverenLabel1.BackColor2 = null;
			this.telverenLabel1.BackgroundImage = null;
			this.telverenLabel1.Border = false;
			this.telverenLabel1.BorderColor = Color.Black;
			this.telverenLabel1.BorderWidth = 0;
			this.telverenLabel1.ControlAlign = TelverenHorizontalAlign.Left;
			this.telverenLabel1.DoubleBuffered = false;
			this.telverenLabel1.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Regular);
			this.telverenLabel1.HorizontalAlign = TelverenHorizontalAlign.Left;
			this.telverenLabel1.IgnoreClickEvent = false;
			this.telverenLabel1.ImagePath = null;
			this.telverenLabel1.IsVisible = true;
			this.telverenLabel1.Location = new Point(47, 29);
			this.telverenLabel1.Name = "telverenLabel1";
			this.telverenLabel1.Size = new Size(577, 34);
			this.telverenLabel1.StyleClass = null;
			this.telverenLabel1.StyleId = "label";
			this.telverenLabel1.TabIndex = 4;
			this.telverenLabel1.Text = "Schieben Sie den Balken solange, bis die gewünschte Helligkeit erreicht ist.";
			this.telverenLabel1.Transparent = true;
			this.telverenLabel1.VerticalAlign = TelverenTextVerticalAlign.Top;
			this.telverenLabel1.WordWrap = true;
			// 
			// BrightnessForm
			// 
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new Size(800, 455);
			this.HeaderSubImage = "Settings.png";
			this.Ident = "Brightness";
			this.Name = "BrightnessForm";
			this.Text = "Bildschirmhelligkeit";
			this.mainPanel.ResumeLayout(false);
			this.footerPanel.ResumeLayout(false);
			this.footerTelverenPanel.ResumeLayout(false);
			this.backgroundPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
