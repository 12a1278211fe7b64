/*
 * Builds key-value rows for a result list. The base row puts the key in a 250-pixel column at the
 * left and the value, right-aligned, in the next 250 pixels. When a click handler is given, an
 * arrow image is added at the right edge and the labels take its height. The entry variant adds a
 * threshold column and colours the value and threshold green or red from IsOk on each Refresh. The
 * device variant shows the device ID of the active sequence and, outside auto tests, opens the
 * SelectDevice form to swap the device.
 */
using System;
using Telveren;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using System.Drawing;

namespace RENRIDOR.App.Forms.Tests.ListItems
{
    /// <summary>
    /// Darstellung von Schlüssel-Wert-Paaren in einer TelverenList
    /// </summary>
    public class ResultListItem : TelverenListItem
    {
        /// <summary>
        /// Schlüssel
        /// </summary>
        public TelverenLabel KeyLabel { get; set; }

        /// <summary>
        /// Wert
        /// </summary>
        public TelverenLabel ValueLabel { get; set; }

        /// <summary>
        /// Bild, welches ggf den Wert anzeigt
        /// </summary>
        public TelverenImage Image { get; set; }

        /// <summary>
        /// Erzeuge neues <see cref="ResultListItem"/>
        /// </summary>
        public ResultListItem(TelverenList owner, string title, string value, EventHandler click = null)
            : base(owner, Program.ActiveSequence)
        {
            Image = new TelverenImage("linkArrow.png", "Resources");
            Image.AdaptImageSize();
            // The image is right-aligned using the item width at this point: a 600-pixel row with
            // a 40-pixel arrow puts it at x = 560. The image is created even without a click
            // handler, because subclasses read its height.
            Image.Location = new Point(Width - Image.Width, 0);

            KeyLabel = GenerateLabel(title, true, 16);
            ValueLabel = GenerateLabel(value, false, 16);
            KeyLabel.Location = new Point(0, 0);
            KeyLabel.VerticalAlign = TelverenTextVerticalAlign.Middle;
            KeyLabel.Width = 250;
            // With a handler, the labels take the arrow's height so their text lines up with it.
            if (click != null)
            {
                KeyLabel.Height = Image.Height;
            }
            ValueLabel.Location = new Point(KeyLabel.Width, 0);
            ValueLabel.Width = 250;
            ValueLabel.HorizontalAlign = TelverenHorizontalAlign.Right;
            if (click != null)
            {
                ValueLabel.Height = Image.Height;
            }

            if (click != null)
            {
                this.Controls.Add(Image);
            }
            this.Controls.Add(KeyLabel);
            this.Controls.Add(ValueLabel);

            if (click != null)
            {
                // Only the arrow and the value label forward clicks; the key label takes no click.
                Image.Click += click;
                ValueLabel.Click += click;
            }
        }
    }

    /// <summary>
    /// Darstellung von Schlüssel-Wert-Paaren in einer TelverenList, die eine Aussage über
    /// die Gültigkeit einer Messung trifft 
    /// </summary>
    public class ResultListEntry : ResultListItem
    {
        /// <summary>
        /// Schwellwert, an welchem der Wert gemessen wird
        /// </summary>
        public TelverenLabel ThresholdLabel { get; set; }

        /// <summary>
        /// Erzeuge neues <see cref="ResultListEntry"/>
        /// </summary>
        public ResultListEntry(TelverenList owner, string title, string value, string threshold, bool isOk, EventHandler click = null)
            : base(owner, title, value, click)
        {
            ThresholdLabel = GenerateLabel(threshold, false, 16);
            // The threshold fills the last 150 pixels of the row, so in a 600-pixel row it starts
            // at x = 450.
            ThresholdLabel.Location = new Point(Width - 150, 0);
            ThresholdLabel.VerticalAlign = TelverenTextVerticalAlign.Middle;
            ThresholdLabel.HorizontalAlign = TelverenHorizontalAlign.Right;
            ThresholdLabel.Width = 150;
            if (click != null)
            {
                ThresholdLabel.Height = Image.Height;
                ThresholdLabel.Click += click;
            }

            Controls.Add(ThresholdLabel);

            // IsOk must be set before Refresh, which reads it to pick the colours. A later change
            // to IsOk shows only once Refresh runs again.
            IsOk = isOk;

            AutoFit();
            Refresh();
        }

        /// <summary>
        /// Erzeuge neues <see cref="ResultListEntry"/>
        /// </summary>
        public ResultListEntry(TelverenList owner, string title, bool isOk, EventHandler click = null)
            : this(owner, title, Globals.Translator.Translate(isOk ? "gut" : "schlecht"), null, isOk, click)
        {
        }

        /// <summary>
        /// Gibt an, ob die Messung "ok" ist
        /// </summary>
        public bool IsOk { get; set; }

        /// <summary>
        /// Erzwinge Neuzeichnung des Elements
        /// </summary>
        public override void Refresh()
        {
            // The colours are applied again after the base refresh on every call.
            base.Refresh();
            if (IsOk)
            {
                ValueLabel.ForeColor = Color.Green;
                ThresholdLabel.ForeColor = Color.Green;
            }
            else
            {
                ValueLabel.ForeColor = Color.Red;
                ThresholdLabel.ForeColor = Color.Red;
            }
        }
    }

    /// <summary>
    /// Darstellung des geprüften Geräts
    /// </summary>
    public class ResultListDevice : ResultListItem
    {
        /// <summary>
        /// Link
        /// </summary>
        public TelverenLabel SelectLink { get; set; }

        /// <summary>
        /// Bild
        /// </summary>
        public new TelverenImage Image { get; set; }

        /// <summary>
        /// Erzeuge neues <see cref="ResultListDevice"/>
        /// </summary>
        public ResultListDevice(TelverenList owner) : base(owner, "Gerät", Program.ActiveSequence.Device.Geraete_ID)
        {
            // This property hides the base Image. The base constructor got no click handler, so
            // its own arrow was never added, and this one serves the link instead.
            Image = new TelverenImage("linkArrow.png", "Resources");
            Image.AdaptImageSize();
            Image.Location = new Point(Width - Image.Width, 0);

            SelectLink = GenerateLabel("Ändern", true, 16);
            SelectLink.Location = new Point(KeyLabel.Width + ValueLabel.Width, 0);
            SelectLink.Size = new Size(Width - (KeyLabel.Width + Image.Width), Image.Height);
            SelectLink.HorizontalAlign = TelverenHorizontalAlign.Right;
            SelectLink.ForeColor = Color.FromArgb(7, 112, 176);
            // The final width is what remains to the right of the key and value columns and to the
            // left of the arrow: 600 − 250 − 250 − 40 = 60 pixels.
            SelectLink.Width = Width - KeyLabel.Width - ValueLabel.Width- Image.Width;
            SelectLink.Height = Image.Height;

            // The heights are matched here in every case, because the base constructor was called
            // without a handler.
            ValueLabel.Height = Image.Height;
            KeyLabel.Height = Image.Height;

            // In an auto test the link and arrow are neither wired nor shown, so the device cannot
            // be changed from this row.
            if (!Program.ActiveSequence.IsAutoTest)
            {
                SelectLink.Click += ChangeDevice;
                Image.Click += ChangeDevice;
                Controls.Add(SelectLink);
                Controls.Add(Image);
            }
            AutoFit();
            Refresh();
        }

        /// <summary>
        /// Anzeigen der Geräteauswahl
        /// </summary>
        public void ChangeDevice(object sender, EventArgs e)
        {
            Input.SelectDeviceForm form = (Input.SelectDeviceForm) TelverenForm.RegisteredForms["SelectDevice"].Form;
            // Subscribing before switching lets the return from the selection form reach
            // form_OnPop.
            form.OnPop += form_OnPop;
            TelverenForm.Current.SwitchTo("SelectDevice", true, false);
        }

        /// <summary>
        /// Eventhandler beim Schließen der Geräteauswahl
        /// </summary>
        private void form_OnPop(object sender, EventArgs e)
        {
            Input.SelectDeviceForm form = (Input.SelectDeviceForm) TelverenForm.RegisteredForms["SelectDevice"].Form;
            // Unsubscribing on each pop keeps one subscription per ChangeDevice call, so repeated
            // changes don't run the handler several times.
            form.OnPop -= form_OnPop;
            var dev = form.Device;
            // Without a chosen device nothing is updated, but the owning form is refreshed either
            // way. A chosen device is written to both the sequence and the program-wide active
            // device, then shown in the value label.
            if (dev != null)
            {
                Program.ActiveSequence.Device = dev;
                Program.ActiveDevice = dev;
                ValueLabel.Text = dev.Geraete_ID;
            }
            ((TelverenControl)Owner).TelverenForm.Refresh();
        }
    }
}
