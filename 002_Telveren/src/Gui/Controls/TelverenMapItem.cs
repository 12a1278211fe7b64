using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Telveren.Gui.Forms.Input;

namespace Telveren.Gui.Controls
{
    /// <summary>
    /// Zeile einer TelverenList, die eine Eigenschaft (propertyName) des PersistentObject der Liste
    /// zeigt und bearbeitet: links der Titel, rechts der Wert und der Pfeil. Antippen ruft ItemClick.
    /// </summary>
    public class TelverenMapItem : TelverenListItem
    {
        public event EventHandler ValueChanged;

        public TelverenMapItem(TelverenList owner, string propertyName, string title, bool autoTranslate)
            : base(owner, null)
        {
            PropertyName = propertyName;
            Title = title;

            Image = new TelverenImage("linkArrow.png", "Resources");
            Image.AdaptImageSize();
            Image.Location = new Point(Width - Image.Width, 0);

            KeyLabel = GenerateLabel(title, autoTranslate);
            KeyLabel.Location = new Point(Padding, 0);
            KeyLabel.Size = new Size(250, Image.Height);

            ValueLabel = GenerateLabel("", false);
            ValueLabel.Location = new Point(KeyLabel.Right, 0);
            ValueLabel.Size = new Size(Width - (KeyLabel.Right + Image.Width), Image.Height);
            ValueLabel.HorizontalAlign = TelverenHorizontalAlign.Right;
            ValueLabel.ForeColor = Color.FromArgb(7, 112, 176);

            Controls.Add(Image);
            Controls.Add(KeyLabel);
            Controls.Add(ValueLabel);
            AutoFit();

            Click += ItemClickEvent;
            Image.Click += ItemClickEvent;
            KeyLabel.Click += ItemClickEvent;
            ValueLabel.Click += ItemClickEvent;
        }

        public string PropertyName { get; set; }
        public string Title { get; set; }
        public new TelverenImage Image { get; set; }
        public TelverenLabel KeyLabel { get; set; }
        public TelverenLabel ValueLabel { get; set; }

        /// <summary>
        /// Das bearbeitete Objekt: das PersistentObject der Liste.
        /// </summary>
        public override object PersistentObject
        {
            get { return Owner == null ? null : Owner.PersistentObject; }
            set
            {
                if (Owner != null)
                {
                    Owner.PersistentObject = value;
                }
            }
        }

        /// <summary>
        /// Wert der Eigenschaft PropertyName des Objekts. Beim Setzen wird in den Typ der Eigenschaft
        /// gewandelt, die Zeile neu gezeichnet und ValueChanged gemeldet.
        /// </summary>
        public override object Value
        {
            get
            {
                PropertyInfo p = Property;
                return p == null ? null : p.GetValue(PersistentObject, null);
            }
            set
            {
                PropertyInfo p = Property;
                if (p == null)
                {
                    return;
                }
                p.SetValue(PersistentObject, ConvertTo(value, p.PropertyType), null);
                // Schließt sich eine Auswahl, baut der Bildschirm die Liste neu auf, noch bevor der
                // Wert gesetzt ist: die Zeilen der Liste zeigen ihn dann erst nach diesem Neulesen
                // (das diese Zeile mit einschließt).
                if (Owner != null)
                {
                    Owner.FullRefresh();
                }
                else
                {
                    Refresh();
                }
                if (ValueChanged != null)
                {
                    ValueChanged(this, EventArgs.Empty);
                }
            }
        }

        private PropertyInfo Property
        {
            get
            {
                object o = PersistentObject;
                return o == null || string.IsNullOrEmpty(PropertyName) ? null
                    : o.GetType().GetProperty(PropertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            }
        }

        private static object ConvertTo(object value, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || target.IsInstanceOfType(value))
            {
                return value;
            }
            string s = value as string;
            if (s != null)
            {
                if (s.Trim().Length == 0 && (!type.IsValueType || target != type))
                {
                    return null;
                }
                if (target != typeof(string) && target != typeof(DateTime))
                {
                    return Convert.ChangeType(s.Trim().Replace(',', '.'), target, CultureInfo.InvariantCulture);
                }
            }
            return Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Text des Wertes für die Anzeige.
        /// </summary>
        protected virtual string FormatValue(object value)
        {
            return value == null ? "" : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Schreibt den Wert in die Zeile; Unterklassen mit eigener Anzeige (MapThreshold setzt
        /// den Text selbst vor base.Refresh) rufen es nicht.
        /// </summary>
        protected void ShowValue()
        {
            if (ValueLabel != null)
            {
                ValueLabel.Text = FormatValue(Value);
            }
        }

        private void ItemClickEvent(object sender, EventArgs e)
        {
            if (Owner != null && (Owner.ReadOnly || Owner.Dragged))
            {
                return;
            }
            if (!Enabled || PersistentObject == null)
            {
                return;
            }
            try
            {
                ItemClick();
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Bearbeitet den Wert nach einem Antippen.
        /// </summary>
        protected virtual void ItemClick()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Pen pen = new Pen(Color.FromArgb(220, 220, 220)))
            {
                e.Graphics.DrawLine(pen, 0, Height - 1, Width, Height - 1);
            }
        }
    }

    /// <summary>
    /// Textzeile: Antippen öffnet die Bildschirmtastatur mit dem aktuellen Wert (und Dictionary als
    /// Vorschläge); der eingegebene Text wird, sofern die Maske ihn annimmt, in die Eigenschaft
    /// geschrieben.
    /// </summary>
    public class TelverenMapTextBox : TelverenMapItem
    {
        public TelverenMapTextBox(TelverenList owner, string propertyName, string title, List<string> dictionary = null,
            bool autoTranslateValue = false, object defaultValue = null, IMask mask = null)
            : base(owner, propertyName, title, true)
        {
            Dictionary = dictionary;
            Mask = mask;
            ValueLabel.AutoTranslate = autoTranslateValue;
        }

        public List<string> Dictionary { get; set; }
        public IMask Mask { get; set; }

        public override void Refresh()
        {
            ShowValue();
            base.Refresh();
        }

        protected virtual bool MultiLine
        {
            get { return false; }
        }

        protected override void ItemClick()
        {
            object value = Value;
            KeyboardForm.GetValue<string>(Accept, Title, value == null ? null : Convert.ToString(value, CultureInfo.CurrentCulture), null, Mask, Dictionary,
                multiline: MultiLine);
        }

        /// <summary>
        /// Übernimmt den eingegebenen Text (null: abgebrochen, nichts ändert sich).
        /// </summary>
        protected void Accept(string text)
        {
            if (text == null)
            {
                return;
            }
            if (Mask != null)
            {
                if (!Mask.Match(text))
                {
                    return;
                }
                text = Mask.Sanitize(text);
            }
            Value = text;
        }
    }

    /// <summary>
    /// Mehrzeiliger Text; wie TelverenMapTextBox, ohne Maske.
    /// </summary>
    public class TelverenMapTextArea : TelverenMapTextBox
    {
        public TelverenMapTextArea(TelverenList owner, string propertyName, string title, bool autoTranslateValue = false, bool multiLine = true)
            : base(owner, propertyName, title, null, autoTranslateValue)
        {
            this.multiLine = multiLine;
        }

        private readonly bool multiLine;

        protected override bool MultiLine
        {
            get { return multiLine; }
        }

        protected override string FormatValue(object value)
        {
            return base.FormatValue(value).Replace("\r", " ").Replace("\n", " ");
        }
    }

    /// <summary>
    /// Ja/Nein-Zeile: das Ankreuzfeld (oder ein Antippen der Zeile) schaltet die bool-Eigenschaft um.
    /// </summary>
    public class TelverenMapCheckBox : TelverenMapItem
    {
        private bool refreshing;

        public TelverenMapCheckBox(TelverenList owner, string propertyName, string title, bool autoTranslate = true)
            : base(owner, propertyName, title, autoTranslate)
        {
            CheckBox = GenerateCheckBox();
            CheckBox.Location = new Point(Width - CheckBox.Width, (Height - CheckBox.Height) / 2);
            Image.Visible = false;
            ValueLabel.Visible = false;
            KeyLabel.Width = CheckBox.Left - KeyLabel.Left;
            Controls.Add(CheckBox);
            CheckBox.StateChanged += CheckBoxChanged;
        }

        private TelverenCheckBox CheckBox { get; set; }

        private void CheckBoxChanged(object sender, EventArgs e)
        {
            if (!refreshing)
            {
                Value = CheckBox.Checked;
            }
        }

        protected override void ItemClick()
        {
            CheckBox.Checked = !CheckBox.Checked;
        }

        public override void Refresh()
        {
            if (CheckBox != null)
            {
                refreshing = true;
                try
                {
                    object value = Value;
                    CheckBox.Checked = value is bool && (bool)value;
                }
                finally
                {
                    refreshing = false;
                }
            }
            base.Refresh();
        }
    }

    /// <summary>
    /// Auswahlzeile: Antippen öffnet die Auswahl aus Dictionary; der gewählte Eintrag wird in die
    /// Eigenschaft geschrieben.
    /// </summary>
    public class TelverenMapComboBox<T> : TelverenMapItem
    {
        public TelverenMapComboBox(TelverenList owner, string propertyName, string title, IEnumerable<T> dictionary,
            bool allowNull = false, bool autoTranslateValue = true)
            : base(owner, propertyName, title, true)
        {
            Dictionary = dictionary == null ? new List<T>() : dictionary.ToList();
            AllowNull = allowNull;
            ValueLabel.AutoTranslate = autoTranslateValue;
        }

        public List<T> Dictionary { get; set; }
        public bool AllowNull { get; set; }

        public override void Refresh()
        {
            ShowValue();
            base.Refresh();
        }

        protected override void ItemClick()
        {
            object current = Value;
            T selected = TelverenComboBoxOptionsForm.GetValue<T>(Title, Dictionary, current is T ? (T)current : default(T), ValueLabel.AutoTranslate);
            if (selected != null || AllowNull)
            {
                Value = selected;
            }
        }
    }

    /// <summary>
    /// Datumszeile (Anzeige des Datums der Eigenschaft).
    /// </summary>
    public class TelverenMapDateTime : TelverenMapItem
    {
        public TelverenMapDateTime(TelverenList owner, string propertyName, string title)
            : base(owner, propertyName, title, true)
        {
        }

        protected override string FormatValue(object value)
        {
            return value is DateTime ? ((DateTime)value).ToString("dd.MM.yyyy", CultureInfo.InvariantCulture) : base.FormatValue(value);
        }

        public override void Refresh()
        {
            ShowValue();
            base.Refresh();
        }
    }
}
