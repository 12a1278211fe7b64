/*
 * Builds a form whose docked, scrollable list is filled with 99 numbered text rows when the form
 * is created.
 */
using Telveren.Gui.Forms;
using Telveren.Gui.Controls;

namespace RENRIDOR.App.Forms.Login
{
    public class CheckListForm : TelverenForm
    {
        private System.Windows.Forms.MainMenu mainMenu1;
        private TelverenList telverenList;
        private System.ComponentModel.IContainer components = null;

        public CheckListForm()
        {
            InitializeComponent();

            // The loop must run after InitializeComponent, which creates telverenList; i runs 0
            // through 98, giving 99 rows.
            for (int i = 0; i < 99; i++)
            {
                var label = this.telverenList.AddLabel($"Nummer {i} - Dies ist eine Zeile zum Testen!");
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only a non-null container is disposed before the base form releases its own
            // resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.telverenList = new Telveren.Gui.Controls.TelverenList();
            this.mainPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.telverenList);
            this.mainPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            this.mainPanel.Controls.SetChildIndex(this.telverenList, 0);
            // 
            // footerPanel
            // 
            this.footerPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // footerTelverenPanel
            // 
            this.footerTelverenPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.footerTelverenPanel.Location = new System.Drawing.Point(0, 391);
            this.footerTelverenPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // telverenList
            // 
            this.telverenList.Angle = 90;
            this.telverenList.AutoTranslate = false;
            this.telverenList.BackColor2 = null;
            this.telverenList.BackgroundImage = null;
            this.telverenList.Border = false;
            this.telverenList.BorderColor = System.Drawing.Color.Black;
            this.telverenList.BorderWidth = 0;
            this.telverenList.ControlAlign = Telveren.Gui.Controls.TelverenHorizontalAlign.Left;
            this.telverenList.DisabledRefresh = false;
            this.telverenList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.telverenList.DoubleBuffered = false;
            this.telverenList.IgnoreClickEvent = false;
            this.telverenList.ImagePath = null;
            this.telverenList.IsVisible = true;
            this.telverenList.Location = new System.Drawing.Point(0, 0);
            this.telverenList.Maximum = null;
            this.telverenList.Minimum = null;
            this.telverenList.MinWidth = 0;
            this.telverenList.Name = "telverenList";
            this.telverenList.PerformClickEvent = true;
            this.telverenList.PersistentObject = null;
            this.telverenList.ReadOnly = false;
            this.telverenList.Scrollable = true;
            this.telverenList.SelectableItems = false;
            this.telverenList.SelectedItem = null;
            this.telverenList.SelectedItemsValue = null;
            this.telverenList.SelectedObject = null;
            this.telverenList.SelectedObject2 = null;
            this.telverenList.Size = new System.Drawing.Size(800, 339);
            this.telverenList.SoftBorder = false;
            this.telverenList.StyleClass = null;
            this.telverenList.StyleId = null;
            this.telverenList.TabIndex = 1;
            this.telverenList.Text = "telverenList1";
            this.telverenList.Transparent = true;
            // 
            // CheckListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(800, 460);
            this.HeaderSubImage = "Settings.png";
            this.Menu = this.mainMenu1;
            this.Name = "CheckListForm";
            this.Text = "CheckListForm";
            this.mainPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
