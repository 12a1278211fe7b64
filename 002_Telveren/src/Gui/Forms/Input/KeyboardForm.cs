using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Telveren.Gui.Controls;
using Telveren.Tools;

namespace Telveren.Gui.Forms.Input
{
    /// <summary>
    /// On-screen keyboard. GetValue switches to it with a title and the current text; OK goes
    /// back to the calling screen and hands the edited text (or the chosen entry of choises) to
    /// the callback, Zurück hands it null.
    /// </summary>
    public class KeyboardForm : TelverenForm
    {
        private static readonly string[] RowsQwertz = { "1234567890ß", "qwertzuiopü", "asdfghjklöä", "<yxcvbnm,.-" };
        private static readonly string[] RowsQwerty = { "1234567890ß", "qwertyuiopü", "asdfghjklöä", "<zxcvbnm,.-" };

        private static KeyboardForm instance;

        private TextBox inputBox;
        private ListBox choicesList;
        private Panel keyPanel;
        private TelverenButtonSmallDark okButton;
        private TelverenButtonSmallDark backButton;
        private readonly List<Button> letterKeys = new List<Button>();
        private bool shift;
        private string layout;

        private List<object> choices = new List<object>();
        private string displayProperty;
        private string sortProperty;
        private object chosen;
        private Action<string, object> finish;

        public KeyboardForm()
        {
            Name = "KeyboardForm";
            Ident = "KeyboardForm";
            // Shown over the calling screen like a dialog: the caller is not left (its OnLeaveFrom
            // does not run, e.g. ThresholdForm keeps its save handlers) and not entered again.
            SilentSwitch = true;

            inputBox = new TextBox();
            inputBox.Font = new Font("Microsoft Sans Serif", 16F, FontStyle.Regular);
            inputBox.Location = new Point(10, 8);
            inputBox.Size = new Size(780, 36);
            inputBox.TextChanged += new EventHandler(inputBox_TextChanged);
            inputBox.KeyDown += new KeyEventHandler(inputBox_KeyDown);
            mainPanel.Controls.Add(inputBox);

            choicesList = new ListBox();
            choicesList.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular);
            choicesList.Location = new Point(10, 52);
            choicesList.Size = new Size(780, 60);
            choicesList.IntegralHeight = false;
            choicesList.Click += new EventHandler(choicesList_Click);
            mainPanel.Controls.Add(choicesList);

            keyPanel = new Panel();
            keyPanel.Location = new Point(10, 52);
            keyPanel.Size = new Size(780, 212);
            mainPanel.Controls.Add(keyPanel);

            okButton = new TelverenButtonSmallDark();
            okButton.Name = "okButton";
            okButton.Text = "OK";
            okButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
            okButton.Location = new Point(524, 10);
            okButton.Size = new Size(120, 44);
            okButton.Click += new EventHandler(okButton_Click);
            footerPanel.Controls.Add(okButton);

            backButton = new TelverenButtonSmallDark();
            backButton.Name = "backButton";
            backButton.Text = "Zurück";
            backButton.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Bold);
            backButton.Location = new Point(664, 10);
            backButton.Size = new Size(120, 44);
            backButton.Click += new EventHandler(backButton_Click);
            footerPanel.Controls.Add(backButton);
        }

        /// <summary>
        /// The edited text.
        /// </summary>
        public string Value
        {
            get { return inputBox.Text; }
            set
            {
                inputBox.Text = value ?? "";
                inputBox.SelectionStart = inputBox.Text.Length;
            }
        }

        /// <summary>
        /// Opens the keyboard over the current screen. title and value are shown, choises (a list,
        /// or a single text) offers entries that match the typed text, displayProperty names the
        /// member shown for an entry. sortProperty names a member that orders the entries as
        /// text, dates as yyyyMMdd (Device.SortOverDueStr): a typed date (Translator.DateFormat) then
        /// offers the entries due by that date, as the overdue list of the hub wants. For T other
        /// than string the callback gets the chosen entry. The other flags are accepted for the
        /// callers and do not change the keyboard.
        /// </summary>
        public static void GetValue<T>(Action<T> callback, object title = null, object value = null, object p3 = null, object mask = null, object choises = null, bool p6 = false, bool p7 = false, bool p8 = false, object displayProperty = null, bool p10 = false, Func<object, object, object> filter = null, object sortProperty = null, bool p13 = false, bool p14 = false, bool p15 = false, bool multiline = false)
        {
            UiThread.Run(() =>
            {
                if (instance == null || instance.IsDisposed)
                {
                    instance = new KeyboardForm();
                }
                IEnumerable items = choises is string ? (((string)choises).Length > 0 ? new string[] { (string)choises } : null) : choises as IEnumerable;
                instance.sortProperty = sortProperty as string;
                instance.Prepare(title == null ? "" : title.ToString(), value == null ? null : value.ToString(), items, displayProperty as string, multiline);
                instance.finish = (text, item) =>
                {
                    T result = default(T);
                    if (text != null)
                    {
                        if (typeof(T) == typeof(string) || typeof(T) == typeof(object))
                            result = (T)(object)text;
                        else if (item is T)
                            result = (T)item;
                    }
                    callback(result);
                };
                TelverenForm caller = Current;
                if (caller != null && caller != instance)
                {
                    caller.SwitchForm(instance, true);
                }
                else
                {
                    instance.ShowDialog();
                }
            });
        }

        private void Prepare(string title, string value, IEnumerable items, string property, bool multiline)
        {
            Text = title;
            displayProperty = property;
            choices = new List<object>();
            if (items != null)
            {
                foreach (object item in items)
                    choices.Add(item);
                if (sortProperty != null)
                    choices = choices.OrderBy(item => SortKey(item), StringComparer.Ordinal).ToList();
            }
            chosen = null;
            finish = null;

            inputBox.Multiline = multiline;
            inputBox.AcceptsReturn = multiline;
            inputBox.Height = multiline ? 80 : 36;
            choicesList.Visible = choices.Count > 0;
            choicesList.Top = inputBox.Bottom + 8;
            keyPanel.Top = (choices.Count > 0 ? choicesList.Bottom : inputBox.Bottom) + 8;
            BuildKeys(multiline);
            Value = value;
            FillChoices();
        }

        private void BuildKeys(bool multiline)
        {
            string wanted = (Globals.Translator != null ? Globals.Translator.DefaultKeyboardLayout : null) + (multiline ? "+" : "");
            if (wanted == layout)
                return;
            layout = wanted;
            keyPanel.Controls.Clear();
            letterKeys.Clear();
            string[] rows = wanted.StartsWith("QWERTY") ? RowsQwerty : RowsQwertz;
            const int w = 66, h = 38, gap = 5;
            for (int r = 0; r < rows.Length; r++)
            {
                for (int c = 0; c < rows[r].Length; c++)
                {
                    string key = rows[r][c].ToString();
                    Button button = AddKey(key, c * (w + gap), r * (h + gap), w, h);
                    if (char.IsLetter(key[0]))
                        letterKeys.Add(button);
                }
            }
            int y = rows.Length * (h + gap);
            AddKey("Shift", 0, y, 2 * w + gap, h).Tag = "Shift";
            AddKey(" ", 2 * (w + gap), y, 5 * w + 4 * gap, h).Tag = " ";
            AddKey("@", 7 * (w + gap), y, w, h);
            if (multiline)
                AddKey("Enter", 8 * (w + gap), y, w, h).Tag = "\r\n";
            AddKey("←", 9 * (w + gap), y, 2 * w + gap, h).Tag = "Back";
        }

        private Button AddKey(string text, int x, int y, int width, int height)
        {
            Button button = new Button();
            button.Text = text;
            button.Tag = text;
            button.FlatStyle = FlatStyle.Flat;
            button.BackColor = Color.FromArgb(64, 64, 64);
            button.ForeColor = Color.White;
            button.Font = new Font("Microsoft Sans Serif", 14F, FontStyle.Bold);
            button.Location = new Point(x, y);
            button.Size = new Size(width, height);
            button.TabStop = false;
            button.Click += new EventHandler(key_Click);
            keyPanel.Controls.Add(button);
            return button;
        }

        private void key_Click(object sender, EventArgs e)
        {
            string key = (string)((Button)sender).Tag;
            int start = inputBox.SelectionStart;
            string text = inputBox.Text;
            if (key == "Shift")
            {
                shift = !shift;
                foreach (Button letter in letterKeys)
                    letter.Text = shift ? letter.Text.ToUpper() : letter.Text.ToLower();
                return;
            }
            if (inputBox.SelectionLength > 0)
            {
                text = text.Remove(start, inputBox.SelectionLength);
            }
            else if (key == "Back")
            {
                if (start > 0)
                {
                    text = text.Remove(start - 1, 1);
                    start--;
                }
                key = null;
            }
            if (key != null && key != "Back")
            {
                if (shift && key.Length == 1)
                    key = key.ToUpper();
                text = text.Insert(start, key);
                start += key.Length;
            }
            inputBox.Text = text;
            inputBox.SelectionStart = start;
            inputBox.SelectionLength = 0;
        }

        private string SortKey(object item)
        {
            object key = ClassTools.Resolve(item, sortProperty);
            return key == null ? "" : key.ToString();
        }

        private string Display(object item)
        {
            object shown = displayProperty != null ? ClassTools.Resolve(item, displayProperty) : item;
            return shown == null ? "" : shown.ToString();
        }

        private void FillChoices()
        {
            if (choices.Count == 0)
                return;
            string typed = inputBox.Text.Trim().ToLower();
            DateTime date;
            string dueBy = sortProperty != null && Globals.Translator != null && DateTime.TryParseExact(typed, Globals.Translator.DateFormat,
                CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date.ToString("yyyyMMdd") : null;
            choicesList.BeginUpdate();
            choicesList.Items.Clear();
            foreach (object item in choices)
            {
                string shown = Display(item);
                if (typed.Length == 0 || shown.ToLower().Contains(typed) || (dueBy != null && string.CompareOrdinal(SortKey(item), dueBy) <= 0))
                    choicesList.Items.Add(new Choice(item, shown));
            }
            choicesList.EndUpdate();
        }

        private void inputBox_TextChanged(object sender, EventArgs e)
        {
            if (chosen != null && Display(chosen) != inputBox.Text)
                chosen = null;
            FillChoices();
        }

        private void inputBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && !inputBox.Multiline)
            {
                e.Handled = true;
                okButton_Click(sender, e);
            }
            else if (e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                backButton_Click(sender, e);
            }
        }

        private void choicesList_Click(object sender, EventArgs e)
        {
            Choice choice = choicesList.SelectedItem as Choice;
            if (choice == null)
                return;
            Value = choice.Shown;
            chosen = choice.Item;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            string text = inputBox.Text;
            object item = chosen;
            if (item == null)
            {
                foreach (object candidate in choices)
                {
                    if (string.Equals(Display(candidate), text, StringComparison.CurrentCultureIgnoreCase))
                    {
                        item = candidate;
                        break;
                    }
                }
            }
            Finish(text, item);
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            Finish(null, null);
        }

        /// <summary>
        /// Goes back to the calling screen first, then runs the callback there.
        /// </summary>
        private void Finish(string text, object item)
        {
            Action<string, object> done = finish;
            finish = null;
            if (done == null)
                return;
            if (Modal)
                Close();
            else
                Pop();
            try
            {
                done(text, item);
            }
            catch (Exception ex)
            {
                Globals.HandleException(ex);
            }
        }

        private class Choice
        {
            internal readonly object Item;
            internal readonly string Shown;

            internal Choice(object item, string shown)
            {
                Item = item;
                Shown = shown;
            }

            public override string ToString()
            {
                return Shown;
            }
        }
    }
}
