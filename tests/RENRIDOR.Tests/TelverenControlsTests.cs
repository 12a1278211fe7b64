using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Input;
using Xunit;

namespace RENRIDOR.Tests
{
    /// <summary>
    /// The TelverenMap* rows of a TelverenList on a shown screen: the user taps a row, edits the
    /// value in the keyboard, the selection list or the check box, and the row writes it into the
    /// property of the list's PersistentObject. Runs on the UI thread of TelverenFormsTests.
    /// </summary>
    public class TelverenControlsTests : IDisposable
    {
        public class Customer
        {
            public string Name { get; set; }
            public bool Privat { get; set; }
            public string Export { get; set; }
        }

        private readonly TelverenFormsTests screens = new TelverenFormsTests();
        private readonly Customer customer = new Customer { Name = "Alt", Export = "Keine" };
        private readonly TelverenList list;

        public TelverenControlsTests()
        {
            list = Run(() =>
            {
                if (!TelverenForm.RegisteredForms.ContainsKey("Map rows"))
                    new LazyForm(typeof(FirstTestForm), "Map rows");
                TelverenForm form = TelverenForm.RegisteredForms["Map rows"].Form.SwitchTo("Map rows", false);
                TelverenList l = new TelverenList { Size = new Size(800, 300) };
                form.mainPanel.Controls.Clear();
                form.mainPanel.Controls.Add(l);
                l.PersistentObject = customer;
                return l;
            });
        }

        public void Dispose()
        {
            screens.Dispose();
        }

        private static Control Ui
        {
            get { return (Control)typeof(TelverenFormsTests).GetField("ui", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
        }

        private static T Run<T>(Func<T> function)
        {
            T result = default(T);
            Exception error = null;
            Ui.Invoke((Action)(() =>
            {
                try { result = function(); }
                catch (Exception ex) { error = ex; }
            }));
            if (error != null)
                throw new Exception("on the UI thread", error);
            return result;
        }

        private static void Run(Action action)
        {
            Run<object>(() => { action(); return null; });
        }

        private static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { EventArgs.Empty });
        }

        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        [Fact]
        public void MapTextBoxWritesTheTypedText()
        {
            TelverenMapTextBox row = Run(() => list.MapTextBox("Name", "Name"));
            Assert.Equal("Alt", Run(() => row.ValueLabel.Text));

            Run(() => Click(row.ValueLabel));
            KeyboardForm keyboard = Assert.IsType<KeyboardForm>(TelverenForm.Current);
            Run(() =>
            {
                Assert.Equal("Alt", keyboard.Value);
                keyboard.Value = "Neu";
                Click(All(keyboard).OfType<TelverenButton>().Single(b => b.Text == "OK"));
            });

            Assert.Equal("Neu", customer.Name);
            Assert.Equal("Neu", Run(() => row.ValueLabel.Text));
        }

        [Fact]
        public void MapCheckBoxWritesTheTickedState()
        {
            TelverenMapCheckBox row = Run(() => list.MapCheckBox("Privat", "Privat"));
            int changes = 0;
            row.ValueChanged += (s, e) => changes++;

            Run(() => Click(All(row).OfType<TelverenCheckBox>().Single()));
            Assert.True(customer.Privat);
            Run(() => Click(All(row).OfType<TelverenCheckBox>().Single()));
            Assert.False(customer.Privat);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void MapComboBoxWritesTheChosenEntry()
        {
            TelverenMapComboBox<string> row = Run(() => list.MapComboBox<string>("Export", "Export", new List<string> { "Keine", "Alle" }));

            ManualResetEvent done = new ManualResetEvent(false);
            Ui.BeginInvoke((Action)(() =>
            {
                try { Click(row.ValueLabel); }
                finally { done.Set(); }
            }));
            TelverenComboBoxOptionsForm options = null;
            for (int i = 0; i < 100 && options == null; i++, Thread.Sleep(100))
                options = Run(() => Application.OpenForms.OfType<TelverenComboBoxOptionsForm>().FirstOrDefault(f => f.Visible));
            Assert.NotNull(options);
            Run(() =>
            {
                Assert.Equal(0, options.SelectedIndex);
                options.SelectedIndex = 1;
                Click(All(options).OfType<TelverenButton>().Single(b => b.Text == "OK"));
            });
            Assert.True(done.WaitOne(5000));

            Assert.Equal("Alle", customer.Export);
            Assert.Equal("Alle", Run(() => row.ValueLabel.Text));
        }
    }
}
