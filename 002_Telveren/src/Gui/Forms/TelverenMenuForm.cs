using System;
using System.Drawing;
using Telveren.Gui.Controls;

namespace Telveren.Gui.Forms
{
    /// <summary>
    /// Base of the menu and edit screens: a TelverenForm whose footer holds the screen's buttons
    /// and which opens further screens by ident (SwitchTo).
    /// </summary>
    public class TelverenMenuForm : TelverenForm
    {
        public TelverenMenuForm()
        {
        }

        /// <summary>A button of the footer at x, with its text and click handler.</summary>
        protected TelverenButtonSmallDark CreateFooterButton(string name, string text, int x, EventHandler click, int width = 120)
        {
            TelverenButtonSmallDark button = new TelverenButtonSmallDark();
            button.AutoTranslate = true;
            button.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
            button.Location = new Point(x, 8);
            button.Name = name;
            button.Size = new Size(width, 44);
            button.Text = text;
            button.Click += click;
            this.footerPanel.Controls.Add(button);
            return button;
        }
    }
}
