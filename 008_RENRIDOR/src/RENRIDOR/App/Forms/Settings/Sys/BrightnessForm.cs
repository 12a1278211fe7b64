/*
 * Lets the user set the display brightness by dragging or clicking a bar, or by typing a
 * percentage. A black background panel holds a yellow fill panel docked left, and the fill's width
 * as a share of the background's width is the percentage. Mouse handlers on both panels share
 * MousePressed, so mouse moves resize the bar only while a button is held. Each drag step, valid
 * typed value or reset sets SystemEnvironment.DisplayBrightnessPercent at once. Only the back
 * button stores a value in Config under "brightness".
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using static Telveren.Globals;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Popup;

using RENRIDOR.Core;
using RENRIDOR.Core.Application;

namespace RENRIDOR.App.Forms.Settings.Sys
{
	public partial class BrightnessForm : TelverenForm
	{
		/// <summary>
		/// Set on mouse down and cleared on mouse up over either panel; while false, mouse moves
		/// leave the bar unchanged.
		/// </summary>
		private bool MousePressed { get; set; }

		public BrightnessForm()
		{
			InitializeComponent();
		}

		private void backButton_Click(object sender, EventArgs e)
		{
			// Saves the entry when it is a number from 0 to 100, else the brightness last applied.
			int typed;
			Config.SetSetting ("brightness", int.TryParse(brightnessTextBox.Text, out typed) && typed >= 0 && typed <= 100 ? typed.ToString() : SystemEnvironment.DisplayBrightnessPercent.ToString());
			this.Pop(1);
		}

		public void brightnessBar_Click()
		{
			brightnessBar_Move();
		}

		public override void OnSwitchTo()
		{
			brightnessTextBox.Text = SystemEnvironment.DisplayBrightnessPercent.ToString();
			// Loads the current brightness into the bar; for example, 40 percent on the 545-pixel
			// background gives (int)(0.4 * 545) = 218 pixels.
			brightnessPanel.Width = (int)(SystemEnvironment.DisplayBrightnessPercent / 100f * backgroundPanel.Width);
			base.OnSwitchTo();
		}

		private void brightnessBar_Move()
		{
			// The fill width is the cursor's X in form client coordinates minus the background's
			// left edge; the checks below clamp it to 0 through the background width.
			brightnessPanel.Size = new Size(PointToClient(MousePosition).X - backgroundPanel.Location.X, backgroundPanel.Height);
			if (brightnessPanel.Width > backgroundPanel.Width)
			{
				brightnessPanel.Width = backgroundPanel.Width;
			}

			if (brightnessPanel.Width < 0)
			{
				brightnessPanel.Width = 0;
			}

			brightnessPanel.Refresh();
			
			// For example, a width of 218 out of 545 gives (int)40.0 = 40; the cast truncates, so
			// 99.9 becomes 99.
			brightnessTextBox.Text = ((int)(((float)(brightnessPanel.Width) / (float)(backgroundPanel.Width)) * 100f)).ToString();
			brightnessTextBox.Refresh();
			// Applied on every move, so the screen brightness follows the drag as it happens.
			SystemEnvironment.DisplayBrightnessPercent = (short)(((float)brightnessPanel.Width / (float)backgroundPanel.Width) * 100);
		}

		private void brightnessBar_MouseUp()
		{
			MousePressed = false;
		}

		private void brightnessBar_MouseDown()
		{
			MousePressed = true;
		}

		private void telverenPanel1_Click(object sender, EventArgs e)
		{
			brightnessBar_Click();
		}

		private void telverenPanel2_Click(object sender, EventArgs e)
		{
			brightnessBar_Click();
		}

		private void telverenPanel2_MouseMove(object sender, MouseEventArgs e)
		{
			if (MousePressed)
			{
				brightnessBar_Move();
			}
		}

		private void telverenPanel2_MouseDown(object sender, MouseEventArgs e)
		{
			brightnessBar_MouseDown();
		}

		private void telverenPanel2_MouseUp(object sender, MouseEventArgs e)
		{
			brightnessBar_MouseUp();
		}

		private void telverenPanel1_MouseMove(object sender, MouseEventArgs e)
		{
			if (MousePressed)
			{
				brightnessBar_Move();
			}
		}

		private void telverenPanel1_MouseDown(object sender, MouseEventArgs e)
		{
			brightnessBar_MouseDown();
		}

		private void telverenPanel1_MouseUp(object sender, MouseEventArgs e)
		{
			brightnessBar_MouseUp();
		}

		private void brightnessTextBox_TextChanged(object sender, EventArgs e)
		{
			brightnessTextBox.BackColor = Color.White;
			try
			{
				// Empty or non-numeric text throws here; the catch logs it and colours the box red
				// instead of showing a popup.
				var lvTempValue = int.Parse(brightnessTextBox.Text);
				if (lvTempValue >= 0 && lvTempValue <= 100)
				{
					brightnessTextBox.Text = lvTempValue.ToString();
					brightnessPanel.Width = (int)((lvTempValue / 100f) * backgroundPanel.Width);
					brightnessPanel.Refresh();
					SystemEnvironment.DisplayBrightnessPercent = (short)(((float)brightnessPanel.Width / (float)backgroundPanel.Width) * 100);
				}
				else
				{
					// Numbers out of range leave the bar and the brightness unchanged.
					InformationPopup.Show(Translator._("Die eingegebene Zahl befindet sich nicht zwischen 0 und 100"));
				}
			}
			catch (System.Exception ex)
			{
				try
				{
					Logger.LogException(ex);
					brightnessTextBox.BackColor = Color.Red;
				}
				catch (System.Exception ex2)
				{
					Logger.LogException(ex2);
				}
			}
		}

		/// <summary>
		/// resetBrightness
		/// Implementiert die Funktion des Reset-Buttons.
		/// Wird Reset gedrückt, dann wird die Brightness (Helligkeit) auf den Standardwert gesetzt (STxxxPLUS: 25%, sonst 100%).
		/// </summary>
		private void resetButton_Click(object sender, EventArgs e)
		{
            // STxxxPLUS_Series: 25, other: 100
            int brightness = SetupObject.Instance.isSTxxxPLUS_Series ? ((int)25) : ((int)100);

            // This goes straight to the system brightness; it reaches Config only when the back
            // button is pressed.
            SystemEnvironment.DisplayBrightnessPercent = brightness;
			brightnessPanel.Size = backgroundPanel.Size;
			brightnessTextBox.Text = brightness.ToString();
			brightnessPanel.Refresh();
		}
	}
}
