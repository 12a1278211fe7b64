using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RENRIDOR.Core.Model.Admin;
using Telveren;

namespace RENRIDOR.App.Forms {
    /// <summary>
    /// Startbildschirm: zeigt den Fortschritt des Programmstarts (Step von Max) und die
    /// Prüfnormen des Geräts, sobald die Sprache geladen ist.
    /// </summary>
    public class SplashScreen : Form {
        private Label titleLabel;
        private Label normsLabel;
        private ProgressBar progressBar;
        private int _Step = 0;

        public SplashScreen() {
            InitializeComponent();
        }

        public int Max {
            get { return progressBar.Maximum; }
            set { progressBar.Maximum = value; }
        }

        /// <summary>
        /// Jeder Schritt des Starts erhöht den Wert um 1; die Anzeige wird sofort neu gezeichnet.
        /// </summary>
        public int Step {
            get { return _Step; }
            set {
                _Step = value;
                progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(value, progressBar.Maximum));
                progressBar.Refresh();
            }
        }

        /// <summary>
        /// Zeigt die Prüfnormen (RuleSets der Admin-Datenbank) in der Sprache, die gerade geladen wurde.
        /// </summary>
        public void updateNorms() {
            try {
                normsLabel.Text = Globals.Translator._("Prüfnormen") + ": " + String.Join(", ", RuleSet.All.Select(r => Globals.Translator._(r.Name)).ToArray());
                normsLabel.Refresh();
            } catch (Exception ex) {
                Globals.Logger.LogException(ex);
            }
        }

        private void InitializeComponent() {
            this.titleLabel = new Label();
            this.normsLabel = new Label();
            this.progressBar = new ProgressBar();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Font = new Font("Arial", 28F, FontStyle.Bold);
            this.titleLabel.ForeColor = Color.White;
            this.titleLabel.Location = new Point(0, 140);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new Size(800, 60);
            this.titleLabel.Text = "RENRIDOR";
            this.titleLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // normsLabel
            // 
            this.normsLabel.Font = new Font("Arial", 12F, FontStyle.Regular);
            this.normsLabel.ForeColor = Color.White;
            this.normsLabel.Location = new Point(40, 220);
            this.normsLabel.Name = "normsLabel";
            this.normsLabel.Size = new Size(720, 60);
            this.normsLabel.Text = "";
            this.normsLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // progressBar
            // 
            this.progressBar.Location = new Point(100, 380);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(600, 20);
            this.progressBar.Minimum = 0;
            this.progressBar.Maximum = 100;
            // 
            // SplashScreen
            // 
            this.BackColor = Color.FromArgb(0, 61, 121);
            this.ClientSize = new Size(800, 480);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.normsLabel);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "SplashScreen";
            this.StartPosition = FormStartPosition.Manual;
            this.Location = new Point(0, 0);
            this.Text = "RENRIDOR";
            this.ResumeLayout(false);
        }
    }
}
