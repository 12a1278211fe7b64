using System;
using System.Drawing;
using System.Windows.Forms;

namespace RENRIDOR.Updater.Forms
{
    /// <summary>
    /// Full-screen notice shown while the installer runs; the update thread keeps it in front.
    /// </summary>
    public class OnUpdateForm : Form
    {
        private Label infoLabel;

        public OnUpdateForm()
        {
            this.infoLabel = new Label();
            this.SuspendLayout();
            this.infoLabel.Dock = DockStyle.Fill;
            this.infoLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.infoLabel.Font = new Font(FontFamily.GenericSansSerif, 20F, FontStyle.Bold);
            this.infoLabel.Text = "Software-Update wird installiert.\nBitte Gerät nicht ausschalten!";
            this.ClientSize = new Size(800, 480);
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.Manual;
            this.Location = Point.Empty;
            this.Controls.Add(this.infoLabel);
            this.Text = "Update";
            this.ResumeLayout(false);
            // The handle is made on the constructing thread, so GetFocus can marshal to it from
            // the update thread before Application.Run shows the form.
            IntPtr handle = this.Handle;
        }

        /// <summary>
        /// Brings the form to the front; callable from any thread.
        /// </summary>
        public void GetFocus()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(GetFocus));
                return;
            }
            this.TopMost = true;
            this.BringToFront();
            this.Activate();
            this.Focus();
        }
    }
}
