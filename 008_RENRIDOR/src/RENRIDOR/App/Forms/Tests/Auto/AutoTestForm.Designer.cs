using System.Drawing;
using System.Windows.Forms;
using Telveren.Gui.Controls;

namespace RENRIDOR.App.Forms.Tests.Auto
{
    public partial class AutoTestForm
    {
        private TelverenButtonBig CreateSmartMenuButton(string name, int x, int y, System.EventHandler click)
        {
            TelverenButtonBig button = new TelverenButtonBig();
            button.AutoTranslate = false;
            button.ButtonStyle = TelverenButtonStyle.ImageAndText;
            button.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold);
            button.ForeColor = Color.White;
            button.Location = new Point(x, y);
            button.Name = name;
            button.Size = new Size(125, 80);
            button.StyleId = "button";
            button.TextHAlign = TelverenHorizontalAlign.Center;
            button.TextVAlign = TelverenTextVerticalAlign.Middle;
            button.Visible = false;
            button.Click += click;
            this.mainPanel.Controls.Add(button);
            return button;
        }

        private T CreateFooterButton<T>(string name, string text, int x, System.EventHandler click) where T : TelverenButton, new()
        {
            T button = new T();
            button.AutoTranslate = true;
            button.ButtonStyle = TelverenButtonStyle.ImageAndText;
            button.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
            button.ForeColor = Color.White;
            button.Location = new Point(x, 8);
            button.Name = name;
            button.Size = new Size(104, 44);
            button.StyleId = "button";
            button.Text = text;
            button.TextHAlign = TelverenHorizontalAlign.Center;
            button.TextVAlign = TelverenTextVerticalAlign.Middle;
            if (click != null)
                button.Click += click;
            this.footerPanel.Controls.Add(button);
            return button;
        }

        private void InitializeComponent()
        {
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // telverenList
            // 
            this.telverenList = new TelverenList();
            this.telverenList.Location = new Point(0, 0);
            this.telverenList.Name = "telverenList";
            this.telverenList.Size = new Size(545, 339);
            this.telverenList.Scrollable = true;
            this.telverenList.SelectableItems = true;
            this.telverenList.SelectedItemChanged += new System.EventHandler(this.telverenList_SelectedItemChanged);
            this.mainPanel.Controls.Add(this.telverenList);
            // 
            // smart menu (right of the list)
            // 
            this.smartMenuButton1 = CreateSmartMenuButton("smartMenuButton1", 545, 2, this.smartMenuButton1_Click);
            this.smartMenuButton2 = CreateSmartMenuButton("smartMenuButton2", 672, 2, this.smartMenuButton2_Click);
            this.smartMenuButton3 = CreateSmartMenuButton("smartMenuButton3", 545, 86, this.smartMenuButton3_Click);
            this.smartMenuButton4 = CreateSmartMenuButton("smartMenuButton4", 672, 86, this.smartMenuButton4_Click);
            this.smartMenuButton5 = CreateSmartMenuButton("smartMenuButton5", 545, 170, this.smartMenuButton5_Click);
            this.smartMenuButton6 = CreateSmartMenuButton("smartMenuButton6", 672, 170, this.smartMenuButton6_Click);
            this.smartMenuButton7 = CreateSmartMenuButton("smartMenuButton7", 545, 254, this.smartMenuButton7_Click);
            this.smartMenuButton8 = CreateSmartMenuButton("smartMenuButton8", 672, 254, this.smartMenuButton8_Click);
            // 
            // pictureBox, lines (upload progress over the list)
            // 
            this.pictureBox = new TelverenPictureBox();
            this.pictureBox.Location = new Point(540, 0);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new Size(2, 339);
            this.mainPanel.Controls.Add(this.pictureBox);
            this.overlay = new TelverenLine();
            this.overlay.Name = "overlay";
            this.overlay.Visible = false;
            this.progress = new TelverenLine();
            this.progress.Name = "progress";
            this.progress.Width = 0;
            this.overlay.Controls.Add(this.progress);
            this.mainPanel.Controls.Add(this.overlay);
            this.telverenLine2 = new TelverenLine();
            this.telverenLine2.Location = new Point(0, 0);
            this.telverenLine2.Name = "telverenLine2";
            this.telverenLine2.Size = new Size(800, 1);
            this.footerPanel.Controls.Add(this.telverenLine2);
            this.telverenLine3 = new TelverenLine();
            this.telverenLine3.Location = new Point(0, 63);
            this.telverenLine3.Name = "telverenLine3";
            this.telverenLine3.Size = new Size(800, 1);
            this.footerPanel.Controls.Add(this.telverenLine3);
            // 
            // footer
            // 
            this.backButton = CreateFooterButton<TelverenButtonSmallDark>("backButton", "Zurück", 4, this.backButton_Click);
            this.smartMenuFooterButton1 = CreateFooterButton<TelverenButtonSmall>("smartMenuFooterButton1", "", 112, this.smartMenuFooterButton1_Click);
            this.smartMenuFooterButton1.AutoTranslate = false;
            this.smartMenuFooterButton2 = CreateFooterButton<TelverenButtonSmall>("smartMenuFooterButton2", "", 220, this.smartMenuFooterButton2_Click);
            this.smartMenuFooterButton2.AutoTranslate = false;
            this.copyButton = CreateFooterButton<TelverenButtonSmall>("copyButton", "Kopier.", 364, this.copyButton_Click);
            this.newButton = CreateFooterButton<TelverenButtonSmallDark>("newButton", "Neu", 472, this.newButton_Click);
            this.editButton = CreateFooterButton<TelverenButtonSmallDark>("editButton", "Ändern", 580, this.editTelveren_Click);
            this.startButton = CreateFooterButton<TelverenButtonSmallDark>("startButton", "Start", 688, this.startButton_Click);
            this.footerPanel.Size = new Size(800, 64);
            this.mainPanel.Size = new Size(800, 339);
            // 
            // AutoTestForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(800, 455);
            this.Ident = "Auto test";
            this.Name = "AutoTestForm";
            this.Text = "Automatischer Test";
            this.KeyPreview = true;
            this.KeyPress += new KeyPressEventHandler(this.AutoTestForm_KeyPress);
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
