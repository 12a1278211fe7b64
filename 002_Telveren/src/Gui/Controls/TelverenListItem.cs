using System;
using System.Drawing;
using System.Windows.Forms;

namespace Telveren.Gui.Controls
{
    /// <summary>
    /// Eintrag einer TelverenList; trägt ein Objekt und wird beim Antippen gewählt (hervorgehoben).
    /// </summary>
    public class TelverenListItem : TelverenControl
    {
        private static readonly Color SelectedColor = Color.FromArgb(204, 228, 247);
        private int contentId;

        public TelverenListItem(TelverenList owner)
            : this(owner, null)
        {
        }

        public TelverenListItem(TelverenList owner, object obj)
        {
            Owner = owner;
            Object = obj;
            Selectable = true;
            Padding = 5;
            BackColor = Color.White;
            Size = new Size(owner == null ? 400 : owner.ItemWidth, 40);
        }

        public TelverenList Owner { get; set; }
        public object Object { get; set; }
        public bool Selectable { get; set; }
        public AutoScaleMode AutoScaleMode { get; set; }
        public new int Padding { get; set; }

        /// <summary>
        /// Angezeigter Wert des Eintrags; getrennt vom Objekt, das der Eintrag trägt.
        /// </summary>
        public virtual object Value { get; set; }

        public bool Selected
        {
            get { return Owner != null && Owner.SelectedItem == this; }
        }

        /// <summary>
        /// Zählt den Inhaltsstand hoch (der Eintrag wird neu gezeichnet).
        /// </summary>
        public void IncrementContentId()
        {
            contentId++;
            Invalidate(true);
        }

        /// <summary>
        /// Passt die Höhe an die Kind-Steuerelemente an; die Breite bleibt.
        /// </summary>
        public override void AutoFit()
        {
            Size fit = ChildBounds();
            if (fit.Height > 0)
            {
                Height = fit.Height;
            }
            if (Owner != null)
            {
                Owner.LayoutItems();
            }
        }

        protected TelverenLabel GenerateLabel(string text, bool autoTranslate = true, int fontSize = 16, Font font = null)
        {
            TelverenLabel label = new TelverenLabel();
            label.AutoTranslate = autoTranslate;
            string family = Telveren.Environment.StyleProvider == null ? null : Telveren.Environment.StyleProvider.FontName;
            label.Font = font ?? new Font(family ?? Font.FontFamily.Name, fontSize);
            label.Text = text;
            label.Transparent = true;
            label.VerticalAlign = TelverenTextVerticalAlign.Middle;
            label.Size = new Size(Width, Height);
            return label;
        }

        protected TelverenCheckBox GenerateCheckBox()
        {
            TelverenCheckBox checkBox = new TelverenCheckBox();
            checkBox.Transparent = true;
            return checkBox;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (Selected && Selectable)
            {
                using (SolidBrush brush = new SolidBrush(SelectedColor))
                {
                    e.Graphics.FillRectangle(brush, ClientRectangle);
                }
            }
        }
    }

    /// <summary>
    /// Abstand bzw. Trennlinie zwischen Einträgen.
    /// </summary>
    public class TelverenListSpacer : TelverenListItem
    {
        public static double DefaultHeight { get; set; }

        static TelverenListSpacer()
        {
            DefaultHeight = 2;
        }

        public TelverenListSpacer(TelverenList owner)
            : this(owner, (int)DefaultHeight)
        {
        }

        public TelverenListSpacer(TelverenList owner, int height)
            : base(owner)
        {
            Selectable = false;
            Height = height;
            BackColor = Color.FromArgb(236, 236, 236);
        }
    }

    /// <summary>
    /// Eintrag mit einem Text (Label); mit entry zusätzlich der Pfeil für "weiter".
    /// </summary>
    public class TelverenListLabel : TelverenListItem
    {
        public TelverenListLabel(TelverenList owner, string text, bool validation)
            : this(owner, text, validation, true, 16)
        {
        }

        internal TelverenListLabel(TelverenList owner, string text, bool entry, bool autoTranslate, int fontSize)
            : base(owner, null)
        {
            Label = GenerateLabel(text, autoTranslate, fontSize);
            Label.Location = new Point(Padding, 0);
            Label.Width = Width - Padding;
            if (entry)
            {
                TelverenImage arrow = new TelverenImage("linkArrow.png", "Resources");
                arrow.Location = new Point(Width - arrow.Width, 0);
                Label.Width = arrow.Left - Padding;
                Controls.Add(arrow);
            }
            Controls.Add(Label);
            Object = Value = text;
        }

        public TelverenLabel Label { get; set; }
        public object btecState { get; set; }
        public TelverenPictureBox btecbutton { get; set; }
    }

    /// <summary>
    /// Eintrag mit einem Ankreuzfeld für ein Objekt (Text: obj.ToString()).
    /// </summary>
    public class TelverenListCheckbox : TelverenListItem
    {
        public TelverenListCheckbox(TelverenList owner, object obj, bool autoTranslate)
            : base(owner, obj)
        {
            CheckBox = GenerateCheckBox();
            CheckBox.Location = new Point(Width - CheckBox.Width, 0);
            TelverenLabel label = GenerateLabel(obj == null ? "" : obj.ToString(), autoTranslate);
            label.Location = new Point(Padding, 0);
            label.Width = CheckBox.Left - Padding;
            label.WordWrap = true;
            label.Click += (s, e) => CheckBox.Checked = !CheckBox.Checked;
            Controls.Add(label);
            Controls.Add(CheckBox);
        }

        public TelverenCheckBox CheckBox { get; set; }
    }

    /// <summary>
    /// Zeile mit mehreren gleich breiten Textspalten.
    /// </summary>
    public class TelverenListGridLabels : TelverenListItem
    {
        public TelverenListGridLabels(TelverenList owner, string[] texts)
            : base(owner)
        {
            Labels = new System.Collections.Generic.List<TelverenLabel>();
            int columns = Math.Max(1, texts.Length);
            for (int i = 0; i < texts.Length; i++)
            {
                TelverenLabel label = GenerateLabel(texts[i], false);
                label.Location = new Point(Padding + i * (Width - Padding) / columns, 0);
                label.Width = (Width - Padding) / columns;
                Labels.Add(label);
                Controls.Add(label);
            }
        }

        public System.Collections.Generic.List<TelverenLabel> Labels { get; set; }
    }

    /// <summary>
    /// Eintrag, der ein Objekt vom Typ T mit seinem Text zeigt.
    /// </summary>
    public class TelverenListObject<T> : TelverenListItem
    {
        public TelverenListObject(TelverenList owner, T obj)
            : base(owner, obj)
        {
            TelverenLabel label = GenerateLabel(obj == null ? "" : obj.ToString(), false);
            label.Location = new Point(Padding, 0);
            label.Width = Width - Padding;
            Controls.Add(label);
        }
    }
}
