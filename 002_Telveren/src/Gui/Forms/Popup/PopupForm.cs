using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telveren.Gui.Controls;

namespace Telveren.Gui.Forms.Popup
{
    /// <summary>
    /// The window of all popups: a title, a wrapped message and up to three buttons in a framed
    /// box over the current screen. Answer is the index of the pressed button (-1 when closed
    /// otherwise).
    /// </summary>
    internal class PopupForm : Form
    {
        private static readonly List<PopupForm> shown = new List<PopupForm>();

        internal readonly string Kind;
        internal readonly TelverenLabel TitleLabel;
        internal readonly TelverenLabel MessageLabel;
        internal readonly List<TelverenButton> Buttons = new List<TelverenButton>();
        internal int Answer = -1;

        internal PopupForm(string kind, string title, string message, params string[] buttonTexts)
        {
            Kind = kind;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            BackColor = Color.White;
            ClientSize = new Size(520, 250);
            Text = title ?? "";

            TitleLabel = new TelverenLabel();
            TitleLabel.AutoTranslate = false;
            TitleLabel.Font = new Font("Microsoft Sans Serif", 14F, FontStyle.Bold);
            TitleLabel.BackColor = Color.FromArgb(0, 64, 192);
            TitleLabel.ForeColor = Color.White;
            TitleLabel.VerticalAlign = TelverenTextVerticalAlign.Middle;
            TitleLabel.Location = new Point(2, 2);
            TitleLabel.Size = new Size(516, 44);
            TitleLabel.Text = title ?? "";
            TitleLabel.Visible = !string.IsNullOrEmpty(title);
            Controls.Add(TitleLabel);

            MessageLabel = new TelverenLabel();
            MessageLabel.AutoTranslate = false;
            MessageLabel.WordWrap = true;
            MessageLabel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular);
            MessageLabel.HorizontalAlign = TelverenHorizontalAlign.Center;
            MessageLabel.VerticalAlign = TelverenTextVerticalAlign.Middle;
            MessageLabel.Location = new Point(12, 52);
            MessageLabel.Size = new Size(496, buttonTexts.Length > 0 ? 130 : 186);
            MessageLabel.Text = message ?? "";
            Controls.Add(MessageLabel);

            int x = 520 - buttonTexts.Length * 135;
            for (int i = 0; i < buttonTexts.Length; i++)
            {
                int index = i;
                TelverenButtonSmallDark button = new TelverenButtonSmallDark();
                button.Text = buttonTexts[i];
                button.Name = "button" + i;
                button.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
                button.Location = new Point(x + i * 135, 192);
                button.Size = new Size(120, 44);
                button.Click += (sender, e) =>
                {
                    Answer = index;
                    Close();
                };
                Buttons.Add(button);
                Controls.Add(button);
            }
        }

        /// <summary>
        /// The message can change while the popup is open (wait popups).
        /// </summary>
        internal void SetMessage(string message)
        {
            MessageLabel.Text = message ?? "";
            MessageLabel.Invalidate();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Rectangle area = Owner != null ? Owner.Bounds : Screen.PrimaryScreen.WorkingArea;
            Location = new Point(area.Left + (area.Width - Width) / 2, area.Top + (area.Height - Height) / 2);
            lock (shown)
            {
                shown.Add(this);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            lock (shown)
            {
                shown.Remove(this);
            }
            base.OnFormClosed(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawRectangle(Pens.DimGray, 0, 0, Width - 1, Height - 1);
        }

        /// <summary>
        /// Shows the popup modally over the current screen and returns the pressed button.
        /// </summary>
        internal static int ShowModal(string kind, string title, string message, params string[] buttonTexts)
        {
            return UiThread.Run(() =>
            {
                using (PopupForm popup = new PopupForm(kind, title, message, buttonTexts))
                {
                    // Opened from a click, the clicked control holds the mouse until the click
                    // returns: every click would go back to it instead of to the popup's buttons.
                    foreach (Form form in new List<Form>(Application.OpenForms.Cast<Form>()))
                    {
                        ReleaseMouse(form);
                    }
                    // Waits like ShowDialog, but leaves the screens enabled: Mono repaints a form that
                    // is enabled again with Refresh(), which the screens override to rebuild their
                    // lists (a list's selection would be gone once the popup is answered).
                    Form owner = UiThread.Owner;
                    if (owner == null)
                    {
                        popup.ShowDialog();
                        return popup.Answer;
                    }
                    popup.Show(owner);
                    while (!popup.IsDisposed && popup.Visible)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(10);
                    }
                    return popup.Answer;
                }
            });
        }

        private static void ReleaseMouse(Control control)
        {
            if (control.Capture)
            {
                control.Capture = false;
            }
            foreach (Control child in control.Controls)
            {
                ReleaseMouse(child);
            }
        }

        /// <summary>
        /// Shows the popup over the current screen without waiting for it.
        /// </summary>
        internal static void ShowModeless(string kind, string title, string message, params string[] buttonTexts)
        {
            UiThread.Run(() =>
            {
                PopupForm popup = new PopupForm(kind, title, message, buttonTexts);
                popup.FormClosed += (sender, e) => popup.Dispose();
                Form owner = UiThread.Owner;
                if (owner != null)
                    popup.Show(owner);
                else
                    popup.Show();
            });
        }

        /// <summary>
        /// Closes every open popup of that kind, whichever thread shows it.
        /// </summary>
        internal static void CloseAll(string kind)
        {
            List<PopupForm> popups;
            lock (shown)
            {
                popups = shown.FindAll(p => p.Kind == kind);
            }
            foreach (PopupForm popup in popups)
            {
                try
                {
                    if (popup.InvokeRequired)
                        popup.Invoke((Action)popup.Close);
                    else
                        popup.Close();
                }
                catch (ObjectDisposedException)
                {
                }
                catch (InvalidOperationException)
                {
                }
            }
        }
    }
}
