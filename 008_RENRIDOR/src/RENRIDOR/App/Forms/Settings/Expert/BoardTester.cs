/*
 * A settings form with three big buttons and a footer back button, each of which runs one action
 * directly on its click handler. Reset sends Procedure.SystemReset up to three times and reports a
 * failure once all attempts fail. Test reloads all thresholds and checks that three RPE values are
 * set, reporting a bad result through a popup queued onto the current form. Back leaves this form,
 * and the end button closes the whole application. No state is shared between the handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;

using Telveren;
using Telveren.Gui;
using Telveren.Api;
using Telveren.Utils;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Types;
using Telveren.Gui.Forms.Popup;
using Telveren.Gui.Forms.Keyboard;
using Telveren.Gui.Forms.Keyboard.Pads;
using Telveren.Gui.Forms.Keyboard.Keys;
using Telveren.Gui.Forms.FilterListControl;
using Telveren.Gui.Forms.ProgressForm;

using TelverenUtilities;

using RENRIDOR.Core;
using RENRIDOR.Core.DataPackage;
using RENRIDOR.App.Forms;
using RENRIDOR.App.Forms.Log;
using RENRIDOR.Core.Application.GaugeMessage;
using RENRIDOR.App.Forms.Reports;
using RENRIDOR.Core.Api;
using RENRIDOR.Core.Application.Signal;
using RENRIDOR.Core.Application.Procedure;

namespace RENRIDOR.App.Forms.Settings.Expert
{
    public class BoardTester : TelverenMenuForm
    {
        private TelverenLabel resultLabel;
        private TelverenButtonSmall backButton;
        private TelverenButtonSmall testButton;
        private TelverenButtonSmall resetButton;
        private TelverenButtonSmall endButton;

        private static Action sc = null;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        /// <summary>
        /// InitializeComponent builds the controls and attaches the click handlers, so none of the
        /// buttons react until it has run.
        /// </summary>
        public BoardTester()
			: base()
		{
			//
			// Windows Form Designer-Unterstützung
			//
			InitializeComponent();
		}

        private void resetButton_Click(object sender, EventArgs e)
        {
            // Counts failed send attempts; it stays below 3 only if a send succeeded.
            int senderCount = 0;
            // The loop body is just the if/else, so the loop ends on the first successful send or
            // after the third failure.
            while (senderCount < 3)
                if (Procedure.SystemReset.SyncSend(1000, true))
                {
                    break;
                }
                else
                {
                    // The event is never set, so WaitOne(10) always times out and acts as a 10 ms
                    // pause before the next attempt.
                    System.Threading.ManualResetEvent ms = new System.Threading.ManualResetEvent(false);
                    ms.WaitOne(10);
                    senderCount++;

                }
            // senderCount reaches 3 only when all three attempts failed; the failure is then
            // logged and reported without leaving the click handler.
            if (senderCount == 3)
            {
                // Guarded so that a failure while logging or showing the popup is only logged and
                // does not escape the click handler.
                try
                {
                    Telveren.Globals.Logger.LogException(new System.Exception("Konnte nicht senden."));
                    InformationPopup.ShowError(Telveren.Globals.Translator._("Konnte nicht senden."));
                }
                catch (System.Exception x)
                {
                    Telveren.Globals.Logger.LogException(x);
                }
            }
  
        }

        private void testButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Thresholds are reloaded first, so the checks below read freshly initialised
                // values rather than older ones.
                Core.Application.GaugeMessage.AllThresholds.Instance.InitialThresholds();
                // Any of the three values below 0.0001 counts as unset; for example 0.00005 or 0
                // throws, while exactly 0.0001 passes. The first failing check skips the rest.
                if (Core.Application.GaugeMessage.RPEThreshold.Instance.RSL_gw_rsl_544 < 0.0001) throw new Exception("Falscher RPE Wert");
                if (Core.Application.GaugeMessage.RPEThreshold.Instance.RSL_gw_rsl_701 < 0.0001) throw new Exception("Falscher RPE Wert");
                if (Core.Application.GaugeMessage.RPEThreshold.Instance.RSL_gw_rsl_751 < 0.0001) throw new Exception("Falscher RPE Wert");
            }
            catch (System.Exception ex)
            {
                try
                {
                    Telveren.Globals.Logger.LogException(ex);
                    // BeginInvoke queues the popup on the current form's UI thread and returns at
                    // once, so the handler does not wait for the popup.
                    TelverenForm.Current.BeginInvoke(new Action(delegate()
                    {
                        try
                        {
                            InformationPopup.ShowError(Telveren.Globals.Translator._("Grenzwerte sind fehlerhaft"));
                        }
                        catch (System.Exception innerr)
                        {
                            // Errors from the popup are caught inside the queued delegate, since
                            // the outer try has already finished when the delegate runs.
                            Telveren.Globals.Logger.LogException(innerr);
                        }
                    }));
                }
                catch (System.Exception x)
                {
                    Telveren.Globals.Logger.LogException(x);
                }
            }
        }
        
		private void backButton_Click(object sender, EventArgs e)
		{
            this.Pop(1);
		}


        public void endButton_Click(object sender, System.EventArgs e)
        {
            // Application.Exit closes every form and stops the message loops, ending the program
            // rather than only this form.
            System.Windows.Forms.Application.Exit();
        }

		#region Windows Form Designer generated code

		/// <summary>
		/// Bereinigen der verwendeten Ressourcen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on explicit disposal; base.Dispose runs in both
			// cases.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BoardTester));
            this.resultLabel = new Telveren.Gui.Controls.TelverenLabel();
            this.backButton = new Telveren.Gui.Controls.TelverenButtonSmall();
            this.resetButton = new Telveren.Gui.Controls.TelverenButtonSmall();
            this.testButton = new Telveren.Gui.Controls.TelverenButtonSmall();
            this.endButton = new Telveren.Gui.Controls.TelverenButtonSmall();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.endButton);
            this.mainPanel.Controls.Add(this.testButton);
            this.mainPanel.Controls.Add(this.resetButton);
            this.mainPanel.Controls.Add(this.resultLabel);
            this.mainPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            this.mainPanel.Controls.SetChildIndex(this.resultLabel, 0);
            this.mainPanel.Controls.SetChildIndex(this.resetButton, 0);
            this.mainPanel.Controls.SetChildIndex(this.testButton, 0);
            this.mainPanel.Controls.SetChildIndex(this.endButton, 0);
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
            // resultLabel
            // 
            this.resultLabel.Angle = 90;
            this.resultLabel.AutoSize = false;
            this.resultLabel.AutoTranslate = true;
            this.resultLabel.BackColor2 = null;
            this.resultLabel.BackgroundImage = null;
            this.resultLabel.Border = false;
            this.resultLabel.BorderColor = System.Drawing.Color.Black;
            this.resultLabel.BorderWidth = 0;
            this.resultLabel.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.resultLabel.DoubleBuffered = false;
            this.resultLabel.HorizontalAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.resultLabel.IgnoreClickEvent = false;
            this.resultLabel.ImagePath = null;
            this.resultLabel.IsVisible = true;
            this.resultLabel.Location = new System.Drawing.Point(0, 257);
            this.resultLabel.Name = "resultLabel";
            this.resultLabel.Size = new System.Drawing.Size(638, 82);
            this.resultLabel.StyleClass = null;
            this.resultLabel.StyleId = "label";
            this.resultLabel.TabIndex = 3;
            this.resultLabel.Text = "telverenLabel1";
            this.resultLabel.Transparent = false;
            this.resultLabel.VerticalAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Top;
            this.resultLabel.WordWrap = true;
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
            this.backButton.ForeColor = System.Drawing.Color.White;
            this.backButton.IgnoreClickEvent = false;
            this.backButton.Image = null;
            this.backButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.backButton.IsVisible = true;
            this.backButton.Location = new System.Drawing.Point(488, 6);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(120, 44);
            this.backButton.StyleClass = null;
            this.backButton.StyleId = "button";
            this.backButton.TabIndex = 0;
            this.backButton.Text = "Zurück";
            this.backButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.backButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.backButton.Transparent = false;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // resetButton
            // 
            this.resetButton.AlignDivisor = 1.5F;
            this.resetButton.Angle = 90;
            this.resetButton.AutoTranslate = true;
            this.resetButton.BackColor2 = null;
            this.resetButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("resetButton.BackgroundImage")));
            this.resetButton.Border = false;
            this.resetButton.BorderColor = System.Drawing.Color.Black;
            this.resetButton.BorderWidth = 0;
            this.resetButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Normal;
            this.resetButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.resetButton.DoubleBuffered = false;
            this.resetButton.ForeColor = System.Drawing.Color.White;
            this.resetButton.IgnoreClickEvent = false;
            this.resetButton.Image = null;
            this.resetButton.ImagePath = "Resources.Buttons.bigButton.png";
            this.resetButton.IsVisible = true;
            this.resetButton.Location = new System.Drawing.Point(335, 182);
            this.resetButton.Name = "resetButton";
            this.resetButton.Size = new System.Drawing.Size(147, 69);
            this.resetButton.StyleClass = null;
            this.resetButton.StyleId = "button";
            this.resetButton.TabIndex = 5;
            this.resetButton.Text = "Reset";
            this.resetButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.resetButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.resetButton.Transparent = false;
            this.resetButton.Click += new System.EventHandler(this.resetButton_Click);
            // 
            // testButton
            // 
            this.testButton.AlignDivisor = 1.5F;
            this.testButton.Angle = 90;
            this.testButton.AutoTranslate = true;
            this.testButton.BackColor2 = null;
            this.testButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("testButton.BackgroundImage")));
            this.testButton.Border = false;
            this.testButton.BorderColor = System.Drawing.Color.Black;
            this.testButton.BorderWidth = 0;
            this.testButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Normal;
            this.testButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.testButton.DoubleBuffered = false;
            this.testButton.ForeColor = System.Drawing.Color.White;
            this.testButton.IgnoreClickEvent = false;
            this.testButton.Image = null;
            this.testButton.ImagePath = "Resources.Buttons.bigButton.png";
            this.testButton.IsVisible = true;
            this.testButton.Location = new System.Drawing.Point(488, 182);
            this.testButton.Name = "testButton";
            this.testButton.Size = new System.Drawing.Size(147, 69);
            this.testButton.StyleClass = null;
            this.testButton.StyleId = "button";
            this.testButton.TabIndex = 6;
            this.testButton.Text = "Testen";
            this.testButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.testButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.testButton.Transparent = false;
            this.testButton.Click += new System.EventHandler(this.testButton_Click);
            // 
            // endButton
            // 
            this.endButton.AlignDivisor = 1.5F;
            this.endButton.Angle = 90;
            this.endButton.AutoTranslate = true;
            this.endButton.BackColor2 = null;
            this.endButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("endButton.BackgroundImage")));
            this.endButton.Border = false;
            this.endButton.BorderColor = System.Drawing.Color.Black;
            this.endButton.BorderWidth = 0;
            this.endButton.ButtonStyle = Telveren.Gui.Controls.TelverenButtonStyle.Normal;
            this.endButton.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.endButton.DoubleBuffered = false;
            this.endButton.ForeColor = System.Drawing.Color.White;
            this.endButton.IgnoreClickEvent = false;
            this.endButton.Image = null;
            this.endButton.ImagePath = "Resources.Buttons.bigButton.png";
            this.endButton.IsVisible = true;
            this.endButton.Location = new System.Drawing.Point(488, 6);
            this.endButton.Name = "endButton";
            this.endButton.Size = new System.Drawing.Size(147, 69);
            this.endButton.StyleClass = null;
            this.endButton.StyleId = "button";
            this.endButton.TabIndex = 8;
            this.endButton.Text = "Programm beenden";
            this.endButton.TextHAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Center;
            this.endButton.TextVAlign = Telveren.Gui.Controls.TelverenTextVerticalAlign.Middle;
            this.endButton.Transparent = false;
            this.endButton.Click += new System.EventHandler(this.endButton_Click);
            // 
            // BoardTester
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.Ident = "BoardTester";
            this.Name = "BoardTester";
            this.Text = "BoardTester";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion        
    }
}
