using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Telveren.Gui.Controls
{
    /// <summary>
    /// Liste von TelverenListItems, untereinander in Einfügereihenfolge angeordnet, mit Auswahl
    /// (Antippen) und senkrechtem Verschieben (Ziehen, Mausrad, ScrollToPosition).
    /// </summary>
    public class TelverenList : TelverenControl
    {
        private readonly TelverenControl content = new TelverenControl();
        private TelverenListItem selectedItem;
        private object persistentObject;
        private int drawingSuspended;
        private int dragStartMouseY, dragStartTop;
        private bool dragging;

        public event EventHandler SelectedItemChanged;

        public TelverenList()
        {
            Items = new List<TelverenListItem>();
            Scrollable = true;
            SelectableItems = true;
            PerformClickEvent = true;
            content.Transparent = true;
            content.Location = new Point(0, 0);
            Controls.Add(content);
            Hook(content);
        }

        public List<TelverenListItem> Items { get; set; }
        public bool DisabledRefresh { get; set; }
        public int MinWidth { get; set; }
        public bool PerformClickEvent { get; set; }
        public bool ReadOnly { get; set; }
        public bool Scrollable { get; set; }
        public bool SelectableItems { get; set; }
        public object SelectedItemsValue { get; set; }
        public object SelectedObject2 { get; set; }
        public bool SoftBorder { get; set; }
        public new int Margin { get; set; }

        /// <summary>
        /// Wahr, wenn seit dem letzten Drücken gezogen (verschoben) wurde; dann löst das Loslassen
        /// keine Aktion aus.
        /// </summary>
        internal bool Dragged
        {
            get { return dragging; }
        }

        /// <summary>
        /// Das Objekt, dessen Eigenschaften die TelverenMap*-Zeilen bearbeiten. Beim Setzen zeigen
        /// alle Zeilen die Werte des neuen Objekts.
        /// </summary>
        public override object PersistentObject
        {
            get { return persistentObject; }
            set
            {
                persistentObject = value;
                foreach (Control c in content.Controls)
                {
                    if (c is TelverenMapItem)
                    {
                        c.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Gesamthöhe der Einträge.
        /// </summary>
        public int ContentHeight { get; private set; }

        /// <summary>
        /// Breite, die ein neuer Eintrag erhält. Eine angedockte Liste erhält ihre Größe erst beim
        /// Layout ihres Containers; Einträge, die vorher entstehen, nehmen die Breite des Containers.
        /// </summary>
        internal int ItemWidth
        {
            get
            {
                int width = Width;
                if (Parent != null && (Dock == DockStyle.Fill || Dock == DockStyle.Top || Dock == DockStyle.Bottom))
                {
                    width = Parent.DisplayRectangle.Width;
                }
                return Math.Max(width, MinWidth);
            }
        }

        public TelverenListItem SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (selectedItem == value)
                {
                    return;
                }
                TelverenListItem old = selectedItem;
                selectedItem = value;
                if (old != null && !old.IsDisposed)
                {
                    old.Invalidate(true);
                }
                if (value != null && !value.IsDisposed)
                {
                    value.Invalidate(true);
                }
                if (SelectedItemChanged != null)
                {
                    SelectedItemChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Das Objekt des gewählten Eintrags; beim Setzen wird der Eintrag mit diesem Objekt gewählt.
        /// </summary>
        public object SelectedObject
        {
            get { return selectedItem == null ? null : selectedItem.Object; }
            set
            {
                TelverenListItem found = null;
                if (value != null)
                {
                    foreach (TelverenListItem item in Items)
                    {
                        if (item != null && Equals(item.Object, value))
                        {
                            found = item;
                            break;
                        }
                    }
                }
                SelectedItem = found;
            }
        }

        #region Einträge hinzufügen

        /// <summary>
        /// Zeigt item an; mit doRefresh liest es danach seine Werte neu (ohne: es behält, was der
        /// Aufrufer ihm schon gesetzt hat).
        /// </summary>
        public void AddItem(TelverenListItem item, bool doRefresh = false)
        {
            Items.Add(item);
            AddToContent(item, item.Object, doRefresh);
        }

        /// <summary>
        /// Zeigt item in der Liste an und ordnet ihm obj zu (ohne es in Items aufzunehmen).
        /// </summary>
        public void AddToContent(TelverenListItem item, object obj, bool doRefresh)
        {
            if (item.Owner == null)
            {
                item.Owner = this;
            }
            item.Object = obj;
            AddControl(obj, item);
            if (!doRefresh)
            {
                return;
            }
            item.Refresh();
        }

        /// <summary>
        /// Fügt ein beliebiges Steuerelement als Zeile an.
        /// </summary>
        public void AddControl(object obj, TelverenControl control)
        {
            content.Controls.Add(control);
            LayoutItems();
        }

        public void AddSpacer(bool doRefresh = true)
        {
            AddItem(new TelverenListSpacer(this), doRefresh);
        }

        public void AddTopSpacer(bool doRefresh = true)
        {
            AddItem(new TelverenListSpacer(this, (int)(TelverenListSpacer.DefaultHeight * 4)), doRefresh);
        }

        public TelverenListLabel AddLabel(string text, bool autoTranslate = true, int fontSize = 0, bool wordWrap = false,
            EventHandler click = null, bool doRefresh = true)
        {
            TelverenListLabel label = new TelverenListLabel(this, text, false, autoTranslate, fontSize == 0 ? 16 : fontSize);
            label.Label.WordWrap = wordWrap;
            if (click != null)
            {
                label.Click += click;
                label.Label.Click += click;
            }
            AddItem(label, doRefresh);
            return label;
        }

        /// <summary>
        /// Eintrag mit Text und Pfeil, der zu einer Auswahl führt.
        /// </summary>
        public TelverenListLabel AddLabelwithEntry(string text, bool autoTranslate = true, int fontSize = 16, bool doRefresh = true)
        {
            TelverenListLabel label = new TelverenListLabel(this, text, true, autoTranslate, fontSize);
            AddItem(label, doRefresh);
            return label;
        }

        /// <summary>
        /// Eintrag mit Text und einem Symbol für den BTEC-Zustand (btecState); btecclick reagiert auf
        /// das Antippen des Symbols.
        /// </summary>
        public TelverenListLabel AddBtecLabelwithEntry(string text, object btecState, EventHandler btecclick = null)
        {
            TelverenListLabel label = new TelverenListLabel(this, text, true);
            label.btecState = btecState;
            label.btecbutton = new TelverenPictureBox();
            label.btecbutton.Size = new Size(label.Height, label.Height);
            label.btecbutton.Location = new Point(label.Width - label.btecbutton.Width * 2, 0);
            label.btecbutton.SizeMode = TelverenPictureBox.PictureSizeMode.Fill;
            if (btecclick != null)
            {
                label.btecbutton.Click += btecclick;
            }
            label.Label.Width = label.btecbutton.Left;
            label.Controls.Add(label.btecbutton);
            AddItem(label, true);
            return label;
        }

        /// <summary>
        /// Eintrag, der obj als Text zeigt und beim Antippen click aufruft.
        /// </summary>
        public TelverenListLabel AddObject(object obj, bool autoTranslate, int fontSize, bool wordWrap, EventHandler click)
        {
            TelverenListLabel label = AddLabel(obj == null ? "" : obj.ToString(), autoTranslate, fontSize, wordWrap, click, true);
            label.Object = obj;
            return label;
        }

        public void AddCheckbox(object obj, bool autoTranslate, bool isChecked, EventHandler changed, bool doRefresh)
        {
            TelverenListCheckbox item = new TelverenListCheckbox(this, obj, autoTranslate);
            item.CheckBox.Checked = isChecked;
            if (changed != null)
            {
                item.CheckBox.StateChanged += new TelverenCheckBox.TelverenCheckBoxHandler(changed);
            }
            AddItem(item, doRefresh);
        }

        public TelverenListGridLabels AddGridLabels(params string[] texts)
        {
            TelverenListGridLabels item = new TelverenListGridLabels(this, texts);
            AddItem(item, true);
            return item;
        }

        public TelverenListGridLabels AddGridLabels(Color backColor, params string[] texts)
        {
            TelverenListGridLabels item = AddGridLabels(texts);
            item.BackColor = backColor;
            return item;
        }

        #endregion

        #region Map-Zeilen

        public TelverenMapTextBox MapTextBox(string propertyName, string title, List<string> dictionary = null,
            bool autoTranslateValue = false, object defaultValue = null, IMask mask = null)
        {
            return Map(new TelverenMapTextBox(this, propertyName, title, dictionary, autoTranslateValue, defaultValue, mask));
        }

        public TelverenMapTextArea MapTextArea(string propertyName, string title, bool autoTranslateValue = false, bool multiLine = true)
        {
            return Map(new TelverenMapTextArea(this, propertyName, title, autoTranslateValue, multiLine));
        }

        public TelverenMapCheckBox MapCheckBox(string propertyName, string title, bool autoTranslate = true)
        {
            return Map(new TelverenMapCheckBox(this, propertyName, title, autoTranslate));
        }

        public TelverenMapComboBox<T> MapComboBox<T>(string propertyName, string title, IEnumerable<T> dictionary,
            bool allowNull = false, bool autoTranslateValue = true)
        {
            return Map(new TelverenMapComboBox<T>(this, propertyName, title, dictionary, allowNull, autoTranslateValue));
        }

        public TelverenMapDateTime MapDateTime(string propertyName, string title)
        {
            return Map(new TelverenMapDateTime(this, propertyName, title));
        }

        private T Map<T>(T item) where T : TelverenMapItem
        {
            AddItem(item, true);
            return item;
        }

        #endregion

        /// <summary>
        /// Das Objekt des Eintrags, zu dem control gehört.
        /// </summary>
        public object GetObject(TelverenControl control)
        {
            for (Control c = control; c != null && c != this; c = c.Parent)
            {
                TelverenListItem item = c as TelverenListItem;
                if (item != null)
                {
                    return item.Object;
                }
            }
            return null;
        }

        public void RemoveItem(TelverenListItem item)
        {
            Items.Remove(item);
            content.Controls.Remove(item);
            if (selectedItem == item)
            {
                SelectedItem = null;
            }
            LayoutItems();
        }

        public void Clear()
        {
            SelectedItem = null;
            Items.Clear();
            while (content.Controls.Count > 0)
            {
                Control c = content.Controls[0];
                content.Controls.RemoveAt(0);
                c.Dispose();
            }
            LayoutItems();
            ScrollToPosition(0);
        }

        /// <summary>
        /// Aktualisiert alle Einträge (Werte neu lesen) und ordnet sie neu an.
        /// </summary>
        public void FullRefresh()
        {
            foreach (Control c in content.Controls)
            {
                c.Refresh();
            }
            LayoutItems();
            Refresh();
        }

        /// <summary>
        /// Save the object the map rows edit (PersistentObject).
        /// </summary>
        public void Save()
        {
            Telveren.Core.Data.PersistentObject po = PersistentObject as Telveren.Core.Data.PersistentObject;
            if (po != null)
            {
                po.Save();
            }
        }

        public void SuspendDrawing(bool refresh = true)
        {
            drawingSuspended++;
            SuspendLayout();
        }

        public void ResumeDrawing(bool refresh = true)
        {
            if (drawingSuspended > 0)
            {
                drawingSuspended--;
            }
            ResumeLayout(false);
            LayoutItems();
            if (refresh)
            {
                Refresh();
            }
        }

        #region Verschieben

        /// <summary>
        /// Verschiebt den Inhalt, sodass die Inhaltsposition -y oben steht (y ist 0 oder negativ).
        /// </summary>
        public void ScrollToPosition(int y)
        {
            int min = Math.Min(0, Height - ContentHeight);
            content.Top = Math.Max(min, Math.Min(0, y));
        }

        /// <summary>
        /// Verschiebt den Inhalt so, dass control bei der Listenposition offset steht.
        /// </summary>
        public void ScrollToControl(TelverenControl control, int offset, bool refresh)
        {
            if (control == null)
            {
                return;
            }
            ScrollToPosition(offset - control.Top);
            if (refresh)
            {
                Refresh();
            }
        }

        private void Hook(Control c)
        {
            c.MouseDown += ChildMouseDown;
            c.MouseMove += ChildMouseMove;
            c.MouseUp += ChildMouseUp;
            c.ControlAdded += ChildAdded;
            foreach (Control child in c.Controls)
            {
                Hook(child);
            }
        }

        private void ChildAdded(object sender, ControlEventArgs e)
        {
            Hook(e.Control);
        }

        private void ChildMouseDown(object sender, MouseEventArgs e)
        {
            dragStartMouseY = Control.MousePosition.Y;
            dragStartTop = content.Top;
            dragging = false;
            if (!SelectableItems)
            {
                return;
            }
            for (Control c = sender as Control; c != null && c != this; c = c.Parent)
            {
                TelverenListItem item = c as TelverenListItem;
                if (item != null && item.Parent == content)
                {
                    if (item.Selectable)
                    {
                        SelectedItem = item;
                    }
                    break;
                }
            }
        }

        private void ChildMouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || !Scrollable)
            {
                return;
            }
            int dy = Control.MousePosition.Y - dragStartMouseY;
            if (dragging || Math.Abs(dy) > 10)
            {
                dragging = true;
                ScrollToPosition(dragStartTop + dy);
            }
        }

        private void ChildMouseUp(object sender, MouseEventArgs e)
        {
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (Scrollable)
            {
                ScrollToPosition(content.Top + e.Delta / 3);
            }
        }

        #endregion

        /// <summary>
        /// Ordnet die Einträge untereinander an.
        /// </summary>
        internal void LayoutItems()
        {
            if (drawingSuspended > 0)
            {
                return;
            }
            int y = 0;
            foreach (Control c in content.Controls)
            {
                c.Location = new Point(0, y);
                y += c.Height;
            }
            ContentHeight = y;
            content.Size = new Size(ItemWidth, Math.Max(y, Height));
            ScrollToPosition(content.Top);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutItems();
        }
    }
}
