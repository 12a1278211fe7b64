using System;
using RENRIDOR.Core.Application;
using Telveren;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;

namespace RENRIDOR.App.Forms.Setup
{
    /// <summary>
    /// Inbetriebnahme, Seite 2 ("Setup2", von SetupForm1 "Weiter"): Seriennummer (12 Ziffern,
    /// SerialnumberMask) und Nennkapazität des Akkus. "Fertig" schreibt sie mit firstRun = false in
    /// die setup.ini und die Seriennummer in das Messsystem (SetupObject.Write); ist das Gerät damit
    /// eingerichtet, geht es zur Anmeldung.
    /// </summary>
    public class SetupForm2 : TelverenMenuForm
    {
        private readonly SetupObject SetupObject = SetupObject.Instance;
        private TelverenList telverenList;
        private TelverenButtonSmallDark saveButton;
        private TelverenButtonSmallDark backButton;
        private TelverenLabel pageLabel;

        public SetupForm2()
        {
            InitializeComponent();
            telverenList.PersistentObject = SetupObject;
            telverenList.MapTextBox("Seriennummer", "Seriennummer:", null, false, null, new SerialnumberMask());
            telverenList.AddSpacer(true);
            telverenList.MapTextBox("Nennkapazität", "Nennkapazität (mAh):");
            telverenList.AddSpacer(true);
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            SetupObject.FirstRun = "false";
            SetupObject.Write();
            if (SetupObject.Configured())
            {
                ClearFormStack();
                SwitchTo("Login", false, false);
            }
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            Pop();
        }

        private void InitializeComponent()
        {
            this.telverenList = new TelverenList();
            this.saveButton = new TelverenButtonSmallDark();
            this.backButton = new TelverenButtonSmallDark();
            this.pageLabel = new TelverenLabel();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.SuspendLayout();
            this.telverenList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.telverenList.Name = "telverenList";
            this.telverenList.Scrollable = true;
            this.mainPanel.Controls.Add(this.telverenList);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            this.saveButton.AutoTranslate = true;
            this.saveButton.ButtonStyle = TelverenButtonStyle.ImageAndText;
            this.saveButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.saveButton.ForeColor = System.Drawing.Color.White;
            this.saveButton.Location = new System.Drawing.Point(530, 8);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(120, 44);
            this.saveButton.Text = "Fertig";
            this.saveButton.TextHAlign = TelverenHorizontalAlign.Center;
            this.saveButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            this.saveButton.Click += new EventHandler(this.saveButton_Click);
            this.footerPanel.Controls.Add(this.saveButton);
            this.backButton.AutoTranslate = true;
            this.backButton.ButtonStyle = TelverenButtonStyle.ImageAndText;
            this.backButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.backButton.ForeColor = System.Drawing.Color.White;
            this.backButton.Location = new System.Drawing.Point(670, 8);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(120, 44);
            this.backButton.Text = "Zurück";
            this.backButton.TextHAlign = TelverenHorizontalAlign.Center;
            this.backButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            this.backButton.Click += new EventHandler(this.backButton_Click);
            this.footerPanel.Controls.Add(this.backButton);
            this.pageLabel.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Regular);
            this.pageLabel.ForeColor = System.Drawing.Color.White;
            this.pageLabel.Location = new System.Drawing.Point(16, 18);
            this.pageLabel.Name = "pageLabel";
            this.pageLabel.Size = new System.Drawing.Size(123, 32);
            this.pageLabel.Text = Globals.Translator.Translate("Seite ") + "2" + Globals.Translator.Translate(" von ") + "3";
            this.footerPanel.Controls.Add(this.pageLabel);
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.Ident = "Setup2";
            this.Name = "SetupForm2";
            this.Text = "Inbetriebnahme";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
