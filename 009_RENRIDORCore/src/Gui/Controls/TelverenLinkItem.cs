/*
 * A list row shows a title on the left, the current value of a named property of a bound object on
 * the right, and an arrow image at the far edge. Value reads and writes that property through
 * Resolve and SetProperty, and raises ValueChanged after a write. Refresh copies the value into
 * the value label. Clicks on the image or the value label call the overridable ItemClick, but only
 * when the owner allows clicks and the pointer lies past the non-click area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Tools;

namespace RENRIDOR.Core.Gui.Controls
{
	public class TelverenLinkItem : TelverenListItem
	{
		public EventHandler ValueChanged;

		private string title;
		private string propertyName;
		private object instance;

		private TelverenLabel keyLabel;
		private TelverenLabel valueLabel;
		private TelverenImage image;

		public string Title { get { return title; } set { title = value; } }
		public string PropertyName { get { return propertyName; } set { propertyName = value; } }
		public object Instance { get { return instance; } set { instance = value; } }

		public TelverenLabel KeyLabel { get { return keyLabel; } set { keyLabel = value; } }
		public TelverenLabel ValueLabel { get { return valueLabel; } set { valueLabel = value; } }
		public TelverenImage Image { get { return image; } set { image = value; } }

		public TelverenLinkItem(object instance, TelverenList owner, string propertyName, string title, bool autoTranslateValue=true)
			: base(owner, null)
		{
			this.Instance = instance;
			this.PropertyName = propertyName;
			this.Title = title;

			this.MouseDown += new MouseEventHandler(this.OnMouseDown);

			// Initialization of Controls
			this.Image = new TelverenImage("linkArrow.png", "Resources");
			this.Image.AdaptImageSize();
			// The arrow is right-aligned using the row's width at construction time.
			this.Image.Location = new Point(this.Width - this.Image.Width, 0);
			this.Image.MouseDown += new MouseEventHandler(this.OnMouseDown);

			this.KeyLabel = GenerateLabel(title);
			this.ValueLabel = GenerateLabel("", autoTranslateValue);

			this.KeyLabel.Location = new Point(0, 0);
			this.KeyLabel.Height = this.Image.Height;
			this.KeyLabel.Width = 250;
			this.KeyLabel.VerticalAlign = TelverenTextVerticalAlign.Middle;
			this.KeyLabel.MouseDown += new MouseEventHandler(this.OnMouseDown);

			this.ValueLabel.Location = new Point(this.KeyLabel.Width, 0);
			// The value label fills the gap between the 250-pixel key label and the arrow, so a
			// 400-wide row with a 30-wide image gives 120 pixels.
			this.ValueLabel.Size = new Size(this.Width - (this.KeyLabel.Width + this.Image.Width), this.Image.Height);
			this.ValueLabel.HorizontalAlign = TelverenHorizontalAlign.Right;
			this.ValueLabel.ForeColor = Color.FromArgb(7, 112, 176);
			this.ValueLabel.MouseDown += new MouseEventHandler(this.OnMouseDown);

			this.Controls.Add(this.Image);
			this.Controls.Add(this.KeyLabel);
			this.Controls.Add(this.ValueLabel);

			this.AutoFit();

			this.Image.Click += new EventHandler(this.ItemClickEvent);
			this.ValueLabel.Click += new EventHandler(this.ItemClickEvent);
		}

		public override void Refresh()
		{
			// A null value shows as empty text rather than throwing.
			this.ValueLabel.Text = (this.Value == null) ? "" : this.Value.ToString();
			base.Refresh();
		}

		public override object Value
		{
			get
			{
				return this.Instance == null ? null : this.Instance.Resolve(this.PropertyName);
			}
			set
			{
				// With no instance, a set is ignored and ValueChanged does not fire.
				if (this.Instance != null)
				{
					this.Instance.SetProperty(this.PropertyName, value);

					if (ValueChanged != null)
						ValueChanged(this, new EventArgs());
				}
			}
		}

		private int LastXPos { get; set; }
		private void OnMouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				Control ctrl = (Control)sender;
				// This converts the press position to row coordinates: for a child, its X offset
				// is added, so a press at 5 in the value label at X 250 gives 255.
				if ((object)this == (object)ctrl)
					LastXPos = e.X;
				else
					LastXPos = ctrl.Location.X + e.X;
			}
			catch (Exception ex)
			{
				Telveren.Globals.Logger.LogException(ex);
			}
		}

		private void ItemClickEvent(object sender, EventArgs e)
		{
			try
			{
				// The pointer's X minus the row's X must reach a percentage of the width; with 20
				// percent and a 400-wide row, the difference must be at least 80.
				if (this.Owner.PerformClickEvent && (Control.MousePosition.X - this.Location.X) >= Telveren.Globals.NonClickAreaPercent * this.Width / 100)
					ItemClick();
			}
			catch (Exception ex)
			{
				Telveren.Globals.Logger.LogException(ex);
			}
		}

		/// <summary>
		/// This is an empty hook that subclasses override to act on an accepted click.
		/// </summary>
		protected virtual void ItemClick()
		{ }
	}
}
