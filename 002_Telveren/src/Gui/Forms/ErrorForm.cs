using System;
using System.Drawing;
using System.Windows.Forms;
using Telveren.Gui.Controls;

namespace Telveren.Gui.Forms
{
    /// <summary>
    /// Full-screen error message for faults outside the normal screens (e.g. while types are
    /// prepared); ShowError logs the exception and waits for OK.
    /// </summary>
    public class ErrorForm : TelverenForm
    {
        private TelverenLabel messageLabel;
        private TelverenButtonSmallDark okButton;

        public ErrorForm()
        {
            Name = "ErrorForm";
            Text = "Fehler";

            messageLabel = new TelverenLabel();
            messageLabel.AutoTranslate = false;
            messageLabel.WordWrap = true;
            messageLabel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular);
            messageLabel.Location = new Point(20, 20);
            messageLabel.Size = new Size(760, 290);
            mainPanel.Controls.Add(messageLabel);

            okButton = new TelverenButtonSmallDark();
            okButton.Text = "OK";
            okButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
            okButton.Location = new Point(664, 10);
            okButton.Size = new Size(120, 44);
            okButton.Click += new EventHandler(okButton_Click);
            footerPanel.Controls.Add(okButton);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        public static void ShowError(string message, Exception e)
        {
            Globals.Logger.Error(message);
            Globals.Logger.LogException(e);
            UiThread.Run(() =>
            {
                using (ErrorForm form = new ErrorForm())
                {
                    form.messageLabel.Text = message + (e != null ? System.Environment.NewLine + System.Environment.NewLine + e.Message : "");
                    Form owner = UiThread.Owner;
                    if (owner != null)
                        form.ShowDialog(owner);
                    else
                        form.ShowDialog();
                }
            });
        }
    }
}
