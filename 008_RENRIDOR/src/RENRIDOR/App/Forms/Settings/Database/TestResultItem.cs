/*
 * A list row for one test result, showing the test name, an optional value and a translated OK or
 * error verdict, laid out left to right in three labels. The key is fixed at 350 wide, and the
 * value label takes whatever the verdict label leaves.
 */
using Telveren.Tools;
using System.Windows.Forms;
using Telveren.Gui.Controls;

namespace RENRIDOR.App.Forms.Settings.Database
{
    public class TestResultItem : TelverenListItem
    {
        public string DisplayProperty { get; set; }
        public TelverenLabel KeyLabel { get; set; }
        public TelverenLabel ValueLabel { get; set; }
        public TelverenLabel SuccessLabel { get; set; }
		
        /// <summary>
        /// The base receives null because the row carries no item object.
        /// </summary>
        public TestResultItem(TelverenList owner, string key, string value, bool ok) : base(owner, null)
        {
			
            this.KeyLabel = GenerateLabel(key, true, 16, null);
			// With a value, the value gets a " | " separator and the verdict sits in its own
			// 100-wide label. Without one, the verdict moves into the value label and the third
			// label is given zero width.
			if(value != null)
			{
            this.ValueLabel = GenerateLabel(value+" | ", false, 16, null);
            this.SuccessLabel = GenerateLabel(Telveren.Globals.Translator.Translate(ok? "OK":"Fehler"), false, 16, null);
			this.SuccessLabel.Width = 100;
			}
			else
			{
            this.ValueLabel = GenerateLabel(Telveren.Globals.Translator.Translate(ok? "OK":"Fehler"), false, 16, null);
            this.SuccessLabel = GenerateLabel(" | TODO", false, 16, null);	
			this.SuccessLabel.Width = 0;			
			}
			
            this.KeyLabel.Location = new System.Drawing.Point(0, 0);
            this.KeyLabel.VerticalAlign = TelverenTextVerticalAlign.Center;
            this.KeyLabel.Width = 350;

            this.ValueLabel.Location = new System.Drawing.Point(this.KeyLabel.Width, 0);
            // With Width 600 and a value present, this gives 600 - 350 - 100 = 150.
            this.ValueLabel.Width = this.Width - this.KeyLabel.Width - this.SuccessLabel.Width;
            this.ValueLabel.HorizontalAlign = TelverenHorizontalAlign.Right;
			
            // The verdict label starts where the value label ends.
            this.SuccessLabel.Location = new System.Drawing.Point(this.KeyLabel.Width+this.ValueLabel.Width, 0);
            this.SuccessLabel.HorizontalAlign = TelverenHorizontalAlign.Right;

            this.Controls.Add(this.KeyLabel);
            this.Controls.Add(this.ValueLabel);
            this.Controls.Add(this.SuccessLabel);

            this.AutoFit();
            this.Refresh();
        }
    }
}
