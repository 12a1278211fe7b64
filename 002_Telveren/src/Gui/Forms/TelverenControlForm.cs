/*
 * A menu form that adds an OK button and a Back button to the inherited footer panel. The buttons
 * are protected, so derived forms can attach their own handlers. The designer-style setup also
 * resizes the inherited panels and the client area to 638 by 455.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using Telveren.Core;
using Telveren.Tools;
using Telveren.Gui;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms.Input;
/*using Telveren.Gui.Forms.Info;*/
/*using Telveren.Tools.Cloning;*/

namespace Telveren.Gui.Forms
{
    /// <summary>
    /// Control-Form mit Next- und BackButtons.
    /// </summary>
    public class ControlForm : TelverenMenuForm
    {
        //Attribute

        /// <summary>
        /// OK-Button
        /// </summary>
        protected TelverenButtonSmall okButton;
        /// <summary>
        /// Back-Button
        /// </summary>
        protected TelverenButtonSmallDark backButton;
        /// <summary>
        /// Containerelement.
        /// </summary>
        private IContainer components = null;

        //Methoden

        /// <summary>
        /// Initialisiert ein TelverenControlForm.
        /// </summary>
        public ControlForm()
        {
            // Creates both buttons, so they are null until this call returns. The 120-wide buttons
            // sit at x = 336 and x = 488, leaving a 32 px gap and a 30 px right margin in the
            // 638-wide footer.
            this.InitializeComponent();
        }

        /// <summary>
        /// Gibt verwendete Ressourcen frei.
        /// </summary>
        /// <param name="disposing">true bei verwalteter Ressource freigeben, sonst false.</param>
        protected override void Dispose(Boolean disposing)
        {
            // InitializeComponent never assigns components, so this branch is skipped and only the
            // base disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code
        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlForm));
            this.okButton = new Telveren.Gui.Controls.TelverenButtonSmall();
            this.backButton = new Telveren.Gui.Controls.TelverenButtonSmallDark();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.mainPanel.Size = new System.Drawing.Size(638, 339);
            // 
            // footerPanel
            // 
            this.footerPanel.Controls.Add(this.okButton);
            this.footerPanel.Controls.Add(this.backButton);
            this.footerPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.footerPanel.Size = new System.Drawing.Size(638, 64);
            // 
            // footerTelverenPanel
            // 
            this.footerTelverenPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.footerTelverenPanel.Location = new System.Drawing.Point(0, 391);
            this.footerTelverenPanel.Size = new System.Drawing.Size(638, 64);
            // 
            // okButton
            // 
            this.okButton.AlignDivisor = 1.75F;
            this.okButton.Angle = 90;
            this.okButton.AutoTranslate = true;
            this.okButton.BackColor2 = null;
            this.okButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("okButton.BackgroundImage")));
            this.okButton.Border = false;
            this.okButton.BorderColor = System.Drawing.Color.Black;
            this.okButton.BorderWidth = 0;
            this.okButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.ImageAndText;
            this.okButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.okButton.DoubleBuffered = false;
            this.okButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.okButton.ForeColor = System.Drawing.Color.White;
            this.okButton.IgnoreClickEvent = false;
            this.okButton.Image = null;
            this.okButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundStart.png";
            this.okButton.IsVisible = true;
            this.okButton.Location = new System.Drawing.Point(336, 6);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(120, 44);
            this.okButton.StyleClass = null;
            this.okButton.StyleId = "button";
            this.okButton.TabIndex = 19;
            this.okButton.Text = "OK";
            this.okButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.okButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.okButton.Transparent = false;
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
            this.backButton.TabIndex = 18;
            this.backButton.Text = " Zurück";
            this.backButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.backButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.backButton.Transparent = false;
            // 
            // TelverenControlForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.Name = "TelverenControlForm";
            this.Text = "TelverenControlForm";
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
