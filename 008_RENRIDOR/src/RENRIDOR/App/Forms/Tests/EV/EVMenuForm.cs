/*
 * Shows a menu of six EV test choices, two Mode 3 buttons sharing one image, and records the
 * choice on the active sequence's device. Each choice handler loads a TestProcedure by a fixed id
 * from DataManager and stores it as both Program.ActiveTest and the device's EvProcedure. It then
 * sets a flag in the device's EV_MODE_2 or EV_MODE_3 bitmask and opens "ProcedurePreviewForm".
 * Back clears the selection and pops one form; OK opens "Test completed" outside review mode.
 */
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static Telveren.Globals;
using RENRIDOR.Core.Model.Admin;

namespace RENRIDOR.App.Forms.Tests.EV
{
    public class EVMenuForm : ControlForm
    {
        private TelverenButtonMedium mode3_3Phase_Typ2_Typ2_Button;
        private TelverenButtonMedium mode2_3Phase_Typ2_Button;
        private TelverenButtonMedium mode3_1Phase_Typ2_Typ2_Button;
        private TelverenButtonMedium mode2_1Phase_Typ2_Button;
        private TelverenButtonMedium mode3_1Phase_Typ2_Typ1_Button;
        private TelverenButtonMedium mode2_1Phase_Typ1_Button;

        #region container

        private IContainer components = null;

        public EVMenuForm()
        {
            InitializeComponent();
        }

        #region methods

        private void mode2_1Phase_Typ1_Button_Click(object sender, EventArgs e)
        {
            Program.ActiveTest = DataManager.Get<TestProcedure>(36);
            // ActiveTest must be assigned first, since this line copies it, so both end up
            // referring to the same procedure.
            Program.ActiveSequence.Device.EvProcedure = Program.ActiveTest;

            //Setze ev mode 2
            Program.ActiveSequence.Device.BitMask.EV_MODE_2.Bit |= 0x10;
            // The Mode 2 handlers each set one of 0x10, 0x20 and 0x40 and clear the other two, so
            // only one Mode 2 choice stays flagged. For example, if 0x20 was set, this handler
            // yields 0x30 and then 0x10.
            Program.ActiveSequence.Device.BitMask.EV_MODE_2.Bit &= ~0x20;
            Program.ActiveSequence.Device.BitMask.EV_MODE_2.Bit &= ~0x40;
            //push form
            SwitchTo("ProcedurePreviewForm", true, false);
        }

        private void mode2_1Phase_Typ2_Button_Click(object sender, EventArgs e)
        {
            Program.ActiveTest = DataManager.Get<TestProcedure>(37);
            Program.ActiveSequence.Device.EvProcedure = Program.ActiveTest;

            //Setze ev mode 2
            Program.ActiveSequence.Device.BitMask.EV_MODE_2.Bit |= 0x20;
            Program.ActiveSequence.Device.BitMask.EV_MODE_2.Bit &= ~0x10;
            Program.ActiveSequence.Device.BitMask.EV_MODE_2.Bit &= ~0x40;
            //push form
            SwitchTo("ProcedurePreviewForm", true, false);
        }

        private void mode2_3Phase_Typ2_Button_Click(object sender, EventArgs e)
        {
            Program.ActiveTest = DataManager.Get<TestProcedure>(38);
            Program.ActiveSequence.Device.EvProcedure = Program.ActiveTest;

            //Setze ev mode 2
            Program.ActiveSequence.Device.BitMask.EV_MODE_2.Bit |= 0x40;
            Program.ActiveSequence.Device.BitMask.EV_MODE_2.Bit &= ~0x10;
            Program.ActiveSequence.Device.BitMask.EV_MODE_2.Bit &= ~0x20;
            //push form
            SwitchTo("ProcedurePreviewForm", true, false);
            
        }

        private void mode3_1Phase_Typ2_Typ1_Button_Click(object sender, EventArgs e)
        {
            Program.ActiveTest = DataManager.Get<TestProcedure>(39);
            Program.ActiveSequence.Device.EvProcedure = Program.ActiveTest;

            // The Mode 3 handlers only set their bit (0x80, 0x100 or 0x200) and clear none. A bit
            // from an earlier Mode 3 choice therefore stays set next to this one.
            Program.ActiveSequence.Device.BitMask.EV_MODE_3.Bit |= 0x80;
            //push form
            SwitchTo("ProcedurePreviewForm", true, false);
        }

        private void mode3_1Phase_Typ2_Typ2_Button_Click(object sender, EventArgs e)
        {
            Program.ActiveTest = DataManager.Get<TestProcedure>(40);
            Program.ActiveSequence.Device.EvProcedure = Program.ActiveTest;

            Program.ActiveSequence.Device.BitMask.EV_MODE_3.Bit |= 0x100;
            //push form
            SwitchTo("ProcedurePreviewForm", true, false);
        }

        private void mode3_3Phase_Typ2_Typ2_Button_Click(object sender, EventArgs e)
        {
            Program.ActiveTest = DataManager.Get<TestProcedure>(41);
            Program.ActiveSequence.Device.EvProcedure = Program.ActiveTest;

            Program.ActiveSequence.Device.BitMask.EV_MODE_3.Bit |= 0x200;
            //push form
            SwitchTo("ProcedurePreviewForm", true, false);
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            // Only EvProcedure is reset here; bits already set in the mode bitmasks and
            // Program.ActiveTest keep their values.
            Program.ActiveSequence.Device.EvProcedure = null;
            Pop(1);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The form registered as "Test completed" must be a TestCompletedForm, or this cast
            // throws InvalidCastException. IsReview is set before the switch so the form opens in
            // non-review mode.
            TestCompletedForm tcform = (TestCompletedForm)TelverenForm.RegisteredForms["Test completed"].Form;
            tcform.IsReview = false;
            SwitchTo("Test completed", true, false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region designer Code

        /// <summary>
        /// Suspending layout on the inherited panels defers relayout until the ResumeLayout calls
        /// at the end. The buttons form two rows at y 15 (Mode 2) and y 132 (Mode 3), in columns at
        /// x 47, 338 and 488.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EVMenuForm));
            this.mode2_1Phase_Typ1_Button = new TelverenButtonMedium();
            this.mode2_1Phase_Typ2_Button = new TelverenButtonMedium();
            this.mode2_3Phase_Typ2_Button = new TelverenButtonMedium();
            this.mode3_3Phase_Typ2_Typ2_Button = new TelverenButtonMedium();
            this.mode3_1Phase_Typ2_Typ2_Button = new TelverenButtonMedium();
            this.mode3_1Phase_Typ2_Typ1_Button = new TelverenButtonMedium();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("okButton.BackgroundImage")));
            this.okButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.okButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundBack.png";
            this.okButton.Text = "Fertig";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // backButton
            // 
            this.backButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.mode3_3Phase_Typ2_Typ2_Button);
            this.mainPanel.Controls.Add(this.mode2_3Phase_Typ2_Button);
            this.mainPanel.Controls.Add(this.mode3_1Phase_Typ2_Typ2_Button);
            this.mainPanel.Controls.Add(this.mode2_1Phase_Typ2_Button);
            this.mainPanel.Controls.Add(this.mode3_1Phase_Typ2_Typ1_Button);
            this.mainPanel.Controls.Add(this.mode2_1Phase_Typ1_Button);
            this.mainPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            // 
            // footerPanel
            // 
            this.footerPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // burgerMenu
            // 
            this.burgerMenu.Font = new System.Drawing.Font("Arial", 10F);
            this.burgerMenu.Location = new System.Drawing.Point(1000, 2);
            // 
            // footerTelverenPanel
            // 
            this.footerTelverenPanel.Font = new System.Drawing.Font("Arial", 10F);
            this.footerTelverenPanel.Location = new System.Drawing.Point(0, 391);
            this.footerTelverenPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // mode2_1Phase_Typ1_Button
            // 
            this.mode2_1Phase_Typ1_Button.AlignDivisor = 1.5F;
            this.mode2_1Phase_Typ1_Button.Angle = 90;
            this.mode2_1Phase_Typ1_Button.AutoTranslate = true;
            this.mode2_1Phase_Typ1_Button.BackColor2 = null;
            this.mode2_1Phase_Typ1_Button.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("mode2_1Phase_Typ1_Button.BackgroundImage")));
            this.mode2_1Phase_Typ1_Button.Border = false;
            this.mode2_1Phase_Typ1_Button.BorderColor = System.Drawing.Color.Black;
            this.mode2_1Phase_Typ1_Button.BorderWidth = 0;
            this.mode2_1Phase_Typ1_Button.ButtonStyle = 0;
            this.mode2_1Phase_Typ1_Button.ControlAlign = 0;
            this.mode2_1Phase_Typ1_Button.DoubleBuffered = false;
            this.mode2_1Phase_Typ1_Button.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.mode2_1Phase_Typ1_Button.ForeColor = System.Drawing.Color.White;
            this.mode2_1Phase_Typ1_Button.IgnoreClickEvent = false;
            this.mode2_1Phase_Typ1_Button.Image = null;
            this.mode2_1Phase_Typ1_Button.ImagePath = "Resources.Buttons.bigButtonMode2Typ1.png";
            this.mode2_1Phase_Typ1_Button.IsVisible = true;
            this.mode2_1Phase_Typ1_Button.Location = new System.Drawing.Point(47, 15);
            this.mode2_1Phase_Typ1_Button.Name = "mode2_1Phase_Typ1_Button";
            this.mode2_1Phase_Typ1_Button.Size = new System.Drawing.Size(120, 112);
            this.mode2_1Phase_Typ1_Button.StyleClass = null;
            this.mode2_1Phase_Typ1_Button.StyleId = "button";
            this.mode2_1Phase_Typ1_Button.TabIndex = 1;
            this.mode2_1Phase_Typ1_Button.Text = "Mode 2 1ph. Typ 1";
            this.mode2_1Phase_Typ1_Button.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Right;
            this.mode2_1Phase_Typ1_Button.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Top;
            this.mode2_1Phase_Typ1_Button.Transparent = false;
            this.mode2_1Phase_Typ1_Button.Click += new System.EventHandler(this.mode2_1Phase_Typ1_Button_Click);
            // 
            // mode2_1Phase_Typ2_Button
            // 
            this.mode2_1Phase_Typ2_Button.AlignDivisor = 1.5F;
            this.mode2_1Phase_Typ2_Button.Angle = 90;
            this.mode2_1Phase_Typ2_Button.AutoTranslate = true;
            this.mode2_1Phase_Typ2_Button.BackColor2 = null;
            this.mode2_1Phase_Typ2_Button.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("mode2_1Phase_Typ2_Button.BackgroundImage")));
            this.mode2_1Phase_Typ2_Button.Border = false;
            this.mode2_1Phase_Typ2_Button.BorderColor = System.Drawing.Color.Black;
            this.mode2_1Phase_Typ2_Button.BorderWidth = 0;
            this.mode2_1Phase_Typ2_Button.ButtonStyle = 0;
            this.mode2_1Phase_Typ2_Button.ControlAlign = 0;
            this.mode2_1Phase_Typ2_Button.DoubleBuffered = false;
            this.mode2_1Phase_Typ2_Button.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.mode2_1Phase_Typ2_Button.ForeColor = System.Drawing.Color.White;
            this.mode2_1Phase_Typ2_Button.IgnoreClickEvent = false;
            this.mode2_1Phase_Typ2_Button.Image = null;
            this.mode2_1Phase_Typ2_Button.ImagePath = "Resources.Buttons.bigButton1PMode2Typ2.png";
            this.mode2_1Phase_Typ2_Button.IsVisible = true;
            this.mode2_1Phase_Typ2_Button.Location = new System.Drawing.Point(338, 15);
            this.mode2_1Phase_Typ2_Button.Name = "mode2_1Phase_Typ2_Button";
            this.mode2_1Phase_Typ2_Button.Size = new System.Drawing.Size(120, 112);
            this.mode2_1Phase_Typ2_Button.StyleClass = null;
            this.mode2_1Phase_Typ2_Button.StyleId = "button";
            this.mode2_1Phase_Typ2_Button.TabIndex = 2;
            this.mode2_1Phase_Typ2_Button.Text = "Mode 2 1ph. Typ 2";
            this.mode2_1Phase_Typ2_Button.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Right;
            this.mode2_1Phase_Typ2_Button.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Top;
            this.mode2_1Phase_Typ2_Button.Transparent = false;
            this.mode2_1Phase_Typ2_Button.Click += new System.EventHandler(this.mode2_1Phase_Typ2_Button_Click);
            // 
            // mode2_3Phase_Typ2_Button
            // 
            this.mode2_3Phase_Typ2_Button.AlignDivisor = 1.5F;
            this.mode2_3Phase_Typ2_Button.Angle = 90;
            this.mode2_3Phase_Typ2_Button.AutoTranslate = true;
            this.mode2_3Phase_Typ2_Button.BackColor2 = null;
            this.mode2_3Phase_Typ2_Button.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("mode2_3Phase_Typ2_Button.BackgroundImage")));
            this.mode2_3Phase_Typ2_Button.Border = false;
            this.mode2_3Phase_Typ2_Button.BorderColor = System.Drawing.Color.Black;
            this.mode2_3Phase_Typ2_Button.BorderWidth = 0;
            this.mode2_3Phase_Typ2_Button.ButtonStyle = 0;
            this.mode2_3Phase_Typ2_Button.ControlAlign = 0;
            this.mode2_3Phase_Typ2_Button.DoubleBuffered = false;
            this.mode2_3Phase_Typ2_Button.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.mode2_3Phase_Typ2_Button.ForeColor = System.Drawing.Color.White;
            this.mode2_3Phase_Typ2_Button.IgnoreClickEvent = false;
            this.mode2_3Phase_Typ2_Button.Image = null;
            this.mode2_3Phase_Typ2_Button.ImagePath = "Resources.Buttons.bigButton3PMode2Typ2.png";
            this.mode2_3Phase_Typ2_Button.IsVisible = true;
            this.mode2_3Phase_Typ2_Button.Location = new System.Drawing.Point(488, 15);
            this.mode2_3Phase_Typ2_Button.Name = "mode2_3Phase_Typ2_Button";
            this.mode2_3Phase_Typ2_Button.Size = new System.Drawing.Size(120, 112);
            this.mode2_3Phase_Typ2_Button.StyleClass = null;
            this.mode2_3Phase_Typ2_Button.StyleId = "button";
            this.mode2_3Phase_Typ2_Button.TabIndex = 2;
            this.mode2_3Phase_Typ2_Button.Text = "Mode 2 3ph. Typ 2";
            this.mode2_3Phase_Typ2_Button.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Right;
            this.mode2_3Phase_Typ2_Button.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Top;
            this.mode2_3Phase_Typ2_Button.Transparent = false;
            this.mode2_3Phase_Typ2_Button.Click += new System.EventHandler(this.mode2_3Phase_Typ2_Button_Click);
            // 
            // mode3_3Phase_Typ2_Typ2_Button
            // 
            this.mode3_3Phase_Typ2_Typ2_Button.AlignDivisor = 1.5F;
            this.mode3_3Phase_Typ2_Typ2_Button.Angle = 90;
            this.mode3_3Phase_Typ2_Typ2_Button.AutoTranslate = true;
            this.mode3_3Phase_Typ2_Typ2_Button.BackColor2 = null;
            this.mode3_3Phase_Typ2_Typ2_Button.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("mode3_3Phase_Typ2_Typ2_Button.BackgroundImage")));
            this.mode3_3Phase_Typ2_Typ2_Button.Border = false;
            this.mode3_3Phase_Typ2_Typ2_Button.BorderColor = System.Drawing.Color.Black;
            this.mode3_3Phase_Typ2_Typ2_Button.BorderWidth = 0;
            this.mode3_3Phase_Typ2_Typ2_Button.ButtonStyle = 0;
            this.mode3_3Phase_Typ2_Typ2_Button.ControlAlign = 0;
            this.mode3_3Phase_Typ2_Typ2_Button.DoubleBuffered = false;
            this.mode3_3Phase_Typ2_Typ2_Button.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.mode3_3Phase_Typ2_Typ2_Button.ForeColor = System.Drawing.Color.White;
            this.mode3_3Phase_Typ2_Typ2_Button.IgnoreClickEvent = false;
            this.mode3_3Phase_Typ2_Typ2_Button.Image = null;
            this.mode3_3Phase_Typ2_Typ2_Button.ImagePath = "Resources.Buttons.bigButtonMode3Typ2.png";
            this.mode3_3Phase_Typ2_Typ2_Button.IsVisible = true;
            this.mode3_3Phase_Typ2_Typ2_Button.Location = new System.Drawing.Point(488, 132);
            this.mode3_3Phase_Typ2_Typ2_Button.Name = "mode3_3Phase_Typ2_Typ2_Button";
            this.mode3_3Phase_Typ2_Typ2_Button.Size = new System.Drawing.Size(120, 112);
            this.mode3_3Phase_Typ2_Typ2_Button.StyleClass = null;
            this.mode3_3Phase_Typ2_Typ2_Button.StyleId = "button";
            this.mode3_3Phase_Typ2_Typ2_Button.TabIndex = 5;
            this.mode3_3Phase_Typ2_Typ2_Button.Text = "Mode 3 3ph. Typ 2 auf Typ 2";
            this.mode3_3Phase_Typ2_Typ2_Button.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Right;
            this.mode3_3Phase_Typ2_Typ2_Button.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Top;
            this.mode3_3Phase_Typ2_Typ2_Button.Transparent = false;
            this.mode3_3Phase_Typ2_Typ2_Button.Click += new System.EventHandler(this.mode3_3Phase_Typ2_Typ2_Button_Click);
            // 
            // mode3_1Phase_Typ2_Typ2_Button
            // 
            this.mode3_1Phase_Typ2_Typ2_Button.AlignDivisor = 1.5F;
            this.mode3_1Phase_Typ2_Typ2_Button.Angle = 90;
            this.mode3_1Phase_Typ2_Typ2_Button.AutoTranslate = true;
            this.mode3_1Phase_Typ2_Typ2_Button.BackColor2 = null;
            this.mode3_1Phase_Typ2_Typ2_Button.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("mode3_1Phase_Typ2_Typ2_Button.BackgroundImage")));
            this.mode3_1Phase_Typ2_Typ2_Button.Border = false;
            this.mode3_1Phase_Typ2_Typ2_Button.BorderColor = System.Drawing.Color.Black;
            this.mode3_1Phase_Typ2_Typ2_Button.BorderWidth = 0;
            this.mode3_1Phase_Typ2_Typ2_Button.ButtonStyle = 0;
            this.mode3_1Phase_Typ2_Typ2_Button.ControlAlign = 0;
            this.mode3_1Phase_Typ2_Typ2_Button.DoubleBuffered = false;
            this.mode3_1Phase_Typ2_Typ2_Button.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.mode3_1Phase_Typ2_Typ2_Button.ForeColor = System.Drawing.Color.White;
            this.mode3_1Phase_Typ2_Typ2_Button.IgnoreClickEvent = false;
            this.mode3_1Phase_Typ2_Typ2_Button.Image = null;
            this.mode3_1Phase_Typ2_Typ2_Button.ImagePath = "Resources.Buttons.bigButtonMode3Typ2.png";
            this.mode3_1Phase_Typ2_Typ2_Button.IsVisible = true;
            this.mode3_1Phase_Typ2_Typ2_Button.Location = new System.Drawing.Point(338, 132);
            this.mode3_1Phase_Typ2_Typ2_Button.Name = "mode3_1Phase_Typ2_Typ2_Button";
            this.mode3_1Phase_Typ2_Typ2_Button.Size = new System.Drawing.Size(120, 112);
            this.mode3_1Phase_Typ2_Typ2_Button.StyleClass = null;
            this.mode3_1Phase_Typ2_Typ2_Button.StyleId = "button";
            this.mode3_1Phase_Typ2_Typ2_Button.TabIndex = 6;
            this.mode3_1Phase_Typ2_Typ2_Button.Text = "Mode 3 1ph. Typ 2 auf Typ 2";
            this.mode3_1Phase_Typ2_Typ2_Button.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Right;
            this.mode3_1Phase_Typ2_Typ2_Button.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Top;
            this.mode3_1Phase_Typ2_Typ2_Button.Transparent = false;
            this.mode3_1Phase_Typ2_Typ2_Button.Click += new System.EventHandler(this.mode3_1Phase_Typ2_Typ2_Button_Click);
            // 
            // mode3_1Phase_Typ2_Typ1_Button
            // 
            this.mode3_1Phase_Typ2_Typ1_Button.AlignDivisor = 1.5F;
            this.mode3_1Phase_Typ2_Typ1_Button.Angle = 90;
            this.mode3_1Phase_Typ2_Typ1_Button.AutoTranslate = true;
            this.mode3_1Phase_Typ2_Typ1_Button.BackColor2 = null;
            this.mode3_1Phase_Typ2_Typ1_Button.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("mode3_1Phase_Typ2_Typ1_Button.BackgroundImage")));
            this.mode3_1Phase_Typ2_Typ1_Button.Border = false;
            this.mode3_1Phase_Typ2_Typ1_Button.BorderColor = System.Drawing.Color.Black;
            this.mode3_1Phase_Typ2_Typ1_Button.BorderWidth = 0;
            this.mode3_1Phase_Typ2_Typ1_Button.ButtonStyle = 0;
            this.mode3_1Phase_Typ2_Typ1_Button.ControlAlign = 0;
            this.mode3_1Phase_Typ2_Typ1_Button.DoubleBuffered = false;
            this.mode3_1Phase_Typ2_Typ1_Button.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.mode3_1Phase_Typ2_Typ1_Button.ForeColor = System.Drawing.Color.White;
            this.mode3_1Phase_Typ2_Typ1_Button.IgnoreClickEvent = false;
            this.mode3_1Phase_Typ2_Typ1_Button.Image = null;
            this.mode3_1Phase_Typ2_Typ1_Button.ImagePath = "Resources.Buttons.bigButtonMode3Typ1.png";
            this.mode3_1Phase_Typ2_Typ1_Button.IsVisible = true;
            this.mode3_1Phase_Typ2_Typ1_Button.Location = new System.Drawing.Point(47, 132);
            this.mode3_1Phase_Typ2_Typ1_Button.Name = "mode3_1Phase_Typ2_Typ1_Button";
            this.mode3_1Phase_Typ2_Typ1_Button.Size = new System.Drawing.Size(120, 112);
            this.mode3_1Phase_Typ2_Typ1_Button.StyleClass = null;
            this.mode3_1Phase_Typ2_Typ1_Button.StyleId = "button";
            this.mode3_1Phase_Typ2_Typ1_Button.TabIndex = 3;
            this.mode3_1Phase_Typ2_Typ1_Button.Text = "Mode 3 1ph. Typ 2 auf Typ 1";
            this.mode3_1Phase_Typ2_Typ1_Button.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Right;
            this.mode3_1Phase_Typ2_Typ1_Button.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Top;
            this.mode3_1Phase_Typ2_Typ1_Button.Transparent = false;
            this.mode3_1Phase_Typ2_Typ1_Button.Click += new System.EventHandler(this.mode3_1Phase_Typ2_Typ1_Button_Click);
            // 
            // EVMenuForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.Ident = "EVMenu";
            this.Name = "EVMenuForm";
            this.Text = "EV-Prüfung";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
#endregion
