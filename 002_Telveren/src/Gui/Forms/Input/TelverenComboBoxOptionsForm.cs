using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Telveren.Gui.Controls;

namespace Telveren.Gui.Forms.Input
{
    /// <summary>
    /// Selection list over the current screen: tapping an entry (or OK on the marked one) returns
    /// it, Zurück returns nothing.
    /// </summary>
    public class TelverenComboBoxOptionsForm : TelverenForm
    {
        private ListBox optionsList;
        private TelverenButtonSmallDark okButton;
        private TelverenButtonSmallDark backButton;
        private readonly List<object> options = new List<object>();
        private bool chosen;

        public TelverenComboBoxOptionsForm()
        {
            Name = "TelverenComboBoxOptionsForm";

            optionsList = new ListBox();
            optionsList.Font = new Font("Microsoft Sans Serif", 16F, FontStyle.Regular);
            optionsList.Location = new Point(10, 10);
            optionsList.Size = new Size(780, 319);
            optionsList.IntegralHeight = false;
            optionsList.MouseUp += new MouseEventHandler(optionsList_MouseUp);
            mainPanel.Controls.Add(optionsList);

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
        /// The entries; null shows as an empty line.
        /// </summary>
        public List<object> Options
        {
            get { return options; }
        }

        public int SelectedIndex
        {
            get { return optionsList.SelectedIndex; }
            set { optionsList.SelectedIndex = value; }
        }

        private void optionsList_MouseUp(object sender, MouseEventArgs e)
        {
            if (optionsList.IndexFromPoint(e.Location) >= 0)
                okButton_Click(sender, e);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            chosen = optionsList.SelectedIndex >= 0;
            Close();
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            chosen = false;
            Close();
        }

        /// <summary>
        /// Shows the entries with selectedItem marked and waits; returns the chosen entry, or
        /// default(T1) when the user goes back. With translate the entries are shown translated.
        /// </summary>
        public static T1 GetValue<T1>(string title, IEnumerable<T1> enumerable, T1 selectedItem = default(T1), bool translate = false)
        {
            object value = Choose(title, enumerable, selectedItem, translate);
            return value is T1 ? (T1)value : default(T1);
        }

        /// <summary>
        /// Like GetValue, but the result is null when nothing was chosen, also for value types.
        /// </summary>
        public static object GetValueWithFeedback<T1>(string title, IEnumerable<T1> enumerable, T1 selectedItem)
        {
            return Choose(title, enumerable, selectedItem, false);
        }

        private static object Choose<T1>(string title, IEnumerable<T1> enumerable, T1 selectedItem, bool translate)
        {
            return UiThread.Run(() =>
            {
                using (TelverenComboBoxOptionsForm form = new TelverenComboBoxOptionsForm())
                {
                    form.Text = title;
                    if (enumerable != null)
                    {
                        foreach (T1 item in enumerable)
                        {
                            form.options.Add(item);
                            string shown = item == null ? "" : item.ToString();
                            form.optionsList.Items.Add(translate ? Globals.Translator._(shown) : shown);
                            if (Equals(item, selectedItem) && selectedItem != null)
                                form.optionsList.SelectedIndex = form.options.Count - 1;
                        }
                    }
                    Form owner = UiThread.Owner;
                    if (owner != null)
                        form.ShowDialog(owner);
                    else
                        form.ShowDialog();
                    return form.chosen ? form.options[form.optionsList.SelectedIndex] : null;
                }
            });
        }
    }
}
