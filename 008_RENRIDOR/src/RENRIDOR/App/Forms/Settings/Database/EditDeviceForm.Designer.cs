using System.Drawing;
using System.Windows.Forms;
using Telveren.Gui.Controls;

namespace RENRIDOR.App.Forms.Settings.Database
{
	public partial class EditDeviceForm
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
			this.telverenList.Size = new Size(540, 339);
			this.telverenList.Scrollable = true;
			this.telverenList.SelectableItems = true;
			// telverenList_SelectedItemChanged is not wired to this list: it rebuilds the list and
			// selects its first row, so on the list's own selection it would call itself endlessly.
			this.mainPanel.Controls.Add(this.telverenList);
			// 
			// smart menu template slots (right of the list)
			// 
			this.smartMenuButton1 = CreateSmartMenuButton("smartMenuButton1", 545, 2, this.smartMenuButton1_Click);
			this.smartMenuButton2 = CreateSmartMenuButton("smartMenuButton2", 672, 2, this.smartMenuButton2_Click);
			this.smartMenuButton3 = CreateSmartMenuButton("smartMenuButton3", 545, 86, this.smartMenuButton3_Click);
			this.smartMenuButton4 = CreateSmartMenuButton("smartMenuButton4", 672, 86, this.smartMenuButton4_Click);
			this.smartMenuButton5 = CreateSmartMenuButton("smartMenuButton5", 545, 170, this.smartMenuButton5_Click);
			this.smartMenuButton6 = CreateSmartMenuButton("smartMenuButton6", 672, 170, this.smartMenuButton6_Click);
			this.smartMenuButton7 = CreateSmartMenuButton("smartMenuButton7", 545, 254, this.smartMenuButton7_Click);
			this.smartMenuButton8 = CreateSmartMenuButton("smartMenuButton8", 672, 254, this.smartMenuButton8_Click);
			this.smartMenuButtonAdd = CreateSmartMenuButton("smartMenuButtonAdd", 545, 2, this.smartMenuButtonAdd_Click);
			this.smartMenuButtonAdd.Size = new Size(252, 80);
			this.pictureBox = new TelverenPictureBox();
			this.pictureBox.Location = new Point(540, 0);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new Size(2, 339);
			this.mainPanel.Controls.Add(this.pictureBox);
			// 
			// footer
			// 
			this.backButton = CreateFooterButton<TelverenButtonSmallDark>("backButton", "Zurück", 4, this.backButton_Click);
			this.smartMenuFooterButton1 = CreateFooterButton<TelverenButtonSmall>("smartMenuFooterButton1", "", 112, this.smartMenuFooterButton1_Click);
			this.smartMenuFooterButton1.AutoTranslate = false;
			this.smartMenuFooterButton1.Visible = false;
			this.smartMenuFooterButton2 = CreateFooterButton<TelverenButtonSmall>("smartMenuFooterButton2", "", 220, this.smartMenuFooterButton2_Click);
			this.smartMenuFooterButton2.AutoTranslate = false;
			this.smartMenuFooterButton2.Visible = false;
			this.smartMenuButton = CreateFooterButton<TelverenButtonSmallDark>("smartMenuButton", "Taste zeigen", 112, this.smartMenuButton_Click);
			this.smartMenuButton.Visible = false;
			this.optionalDeviceRowsButton = CreateFooterButton<TelverenButtonSmallDark>("optionalDeviceRowsButton", "Erweitern", 220, this.optionalDeviceRowsButton_Click);
			this.editViewTestButton = CreateFooterButton<TelverenButtonSmallDark>("editViewTestButton", "Sichtprüfung", 364, this.editViewTestButton_Click);
			this.testRunButton = CreateFooterButton<TelverenButtonSmallDark>("testRunButton", "Prüfablauf", 472, this.testRunButton_Click);
			this.saveButton = CreateFooterButton<TelverenButtonSmallDark>("saveButton", "Speichern", 688, this.saveButton_Click);
			this.footerPanel.Size = new Size(800, 64);
			this.mainPanel.Size = new Size(800, 339);
			// 
			// EditDeviceForm
			// 
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new Size(800, 455);
			this.HeaderSubImage = "Database.png";
			this.Ident = "Edit device";
			this.Name = "EditDeviceForm";
			this.Text = "Prüfling";
			this.mainPanel.ResumeLayout(false);
			this.footerPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
