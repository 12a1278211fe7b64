/*
 * A list row that shows a measured value's short name beside an OK button and a failed button,
 * which work as a radio pair. Each button has an unchecked and a checked image stacked at the same
 * spot. Refresh picks which image of each pair is visible from MeasuredValue.Ok. Clicks write
 * through the Ok setter, which marks Changed, stores the value and refreshes. The constructor also
 * links the MeasuredValue back to this row through its Control property.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Telveren.Gui.Controls;
using Telveren;
using Telveren.Tools;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Application.Procedure;

namespace RENRIDOR.Core.Gui.Controls {
    public class TelverenListCheckboxValue : TelverenListItem, IMeasureControl {
		public TelverenLabel NameLabel { get; set; }

        public TelverenImage ImageOK { get; set; }
        public TelverenImage ImageOKChecked { get; set; }
        public TelverenImage ImageFailed { get; set; }
        public TelverenImage ImageFailedChecked { get; set; }

        public MeasuredValue MeasuredValue { get; set; }
        public bool Changed { get; set; }

        /// <summary>
        /// MeasuredValue.Ok is nullable and is read through .Value, so it must hold a value
        /// whenever the row is built or refreshed.
        /// </summary>
        private bool Ok {
            get {
                return MeasuredValue.Ok.Value;
            }

            set {
				// Any assignment marks Changed, even one that stores the same value.
				Changed = true;
                MeasuredValue.Ok = value;
                Refresh();
            }
        }

        public TelverenListCheckboxValue(TelverenList owner, MeasuredValue measValue, Procedure proc, bool? forceMayEdit = null)
            : base(owner, measValue) {

            bool mayEdit = false;
            int col2Start = 0, col2Width = 0, col3Width = 0;
            // Integer column maths: with Width 300 in ThreeCols, the label is 100 wide, OK ends at
            // 200 and failed ends at 300. With Width 400 otherwise, the label is 200 wide, OK ends
            // at 300 and failed ends at 400.
            if (proc.ViewMode == ProcViewMode.ThreeCols) {
				col3Width = Width / 3;
				col2Width = Width/3*2;
				col2Start = Width/3*3;
			}
			else {
				col3Width = Width/4*2;
				col2Width = Width/4*3;
				col2Start = Width/4*4;
			}

            MeasuredValue = measValue;
            MeasuredValue.Control = this;


			// A non-null forceMayEdit overrides the value's own MayEdit.
			mayEdit = forceMayEdit == null ? MeasuredValue.MayEdit : forceMayEdit.Value;
            

			int imgBtnWidth = 109;
			ImageFailed = new TelverenImage("wideButtonFailed.png", "Resources.Radio");
			ImageFailed.Size = new Size(imgBtnWidth, TelverenListMeasureValue.DefaultHeight);
			ImageFailed.Location = new Point(col2Start - imgBtnWidth, 0);
            ImageFailed.ScaleImage();

			ImageFailedChecked = new TelverenImage("wideButtonFailedChecked.png", "Resources.Radio");
			ImageFailedChecked.Size = new Size(imgBtnWidth, TelverenListMeasureValue.DefaultHeight);
			ImageFailedChecked.Location = new Point(col2Start - imgBtnWidth, 0);
            ImageFailedChecked.ScaleImage();

			ImageOK = new TelverenImage("wideButtonOk.png", "Resources.Radio");
			ImageOK.Size = new Size(imgBtnWidth, TelverenListMeasureValue.DefaultHeight);
			ImageOK.Location = new Point(col2Width - imgBtnWidth, 0);
            ImageOK.ScaleImage();

            ImageOKChecked = new TelverenImage("wideButtonOkChecked.png", "Resources.Radio");
			ImageOKChecked.Size = new Size(imgBtnWidth, TelverenListMeasureValue.DefaultHeight);
			ImageOKChecked.Location = new Point(col2Width - imgBtnWidth, 0);
            ImageOKChecked.ScaleImage();


            // Only the unchecked images get handlers, because Refresh shows an unchecked image
            // only for the state not yet chosen.
            if (mayEdit) {
                ImageFailed.Click += new EventHandler(ImageFailed_Click);
                ImageOK.Click += new EventHandler(ImageOK_Click);
            }

            NameLabel = GenerateLabel(measValue.ShortName, true, 16);
			NameLabel.Size = new Size(col3Width, TelverenListMeasureValue.DefaultHeight);
            NameLabel.Location = new Point(0, 0);

			Controls.Add(NameLabel);
			Controls.Add(ImageOK);
			Controls.Add(ImageOKChecked);
			Controls.Add(ImageFailed);
			Controls.Add(ImageFailedChecked);

			// Assigning Ok to itself runs the setter, which performs the first Refresh of the
			// image visibility.
			Ok = MeasuredValue.Ok.Value;
            AutoFit();
            Refresh();

		}

        void ImageOK_Click(object sender, EventArgs e) {
            Ok = true;
            // Edited is set only by user clicks, not by the constructor's assignment.
            MeasuredValue.Edited = true;
        }

        void ImageFailed_Click(object sender, EventArgs e) {
            Ok = false;
            MeasuredValue.Edited = true;
        }

        public override void Refresh() {
            base.Refresh();

            // When Ok is true, checked OK and unchecked failed are shown, and the reverse when it
            // is false, so exactly one image of each pair is visible.
            ImageOKChecked.Visible = Ok;
            ImageFailed.Visible = Ok;

            ImageOK.Visible = !Ok;
            ImageFailedChecked.Visible = !Ok;
        }

        
    }
}
