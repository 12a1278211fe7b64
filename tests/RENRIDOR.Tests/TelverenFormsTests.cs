using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Telveren;
using Telveren.Core.Logging;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Input;
using Telveren.Gui.Forms.Popup;
using Xunit;

namespace RENRIDOR.Tests
{
    public class FirstTestForm : TelverenMenuForm { }

    public class SecondTestForm : TelverenMenuForm { }

    public class LockedTestForm : TelverenMenuForm
    {
        public override bool HasAccessRights { get { return false; } }
    }

    /// <summary>
    /// Screens, keyboard and popups of the Telveren framework on one UI thread (under Xvfb). A
    /// blocking dialog is started on the UI thread while the test thread finds it and presses its
    /// button.
    /// </summary>
    public class TelverenFormsTests : IDisposable
    {
        private static Control ui;

        private class RecordingLogger : ILogger
        {
            public readonly List<string> Lines = new List<string>();
            public void Debug(string message) { }
            public void Info(string message) { }
            public void Warn(string message) { }
            public void User(string message) { }
            public void Error(string message) { lock (Lines) Lines.Add(message); }
            public void LogException(Exception ex) { lock (Lines) Lines.Add(ex.ToString()); }
        }

        private readonly RecordingLogger logger = new RecordingLogger();
        private readonly ILogger previousLogger = Globals.Logger;
        private readonly SystemEnvironment previousEnvironment = Globals.SystemEnvironment;
        private readonly bool previousTestMode = TelverenForm.DEBUG_AUTOMATIC_TEST_MODE;

        public TelverenFormsTests()
        {
            if (ui == null)
            {
                ManualResetEvent ready = new ManualResetEvent(false);
                Thread thread = new Thread(() =>
                {
                    ui = new Control();
                    ui.CreateControl();
                    ready.Set();
                    Application.Run();
                }) { IsBackground = true, Name = "UI" };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                ready.WaitOne();
            }
            Globals.Logger = logger;
            Globals.SystemEnvironment = new SystemEnvironment();
            TelverenForm.DEBUG_AUTOMATIC_TEST_MODE = false;
            Run(() => TelverenForm.formStack.Clear());
        }

        public void Dispose()
        {
            Run(() =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    form.Hide();
                TelverenForm.formStack.Clear();
                TelverenForm.Current = null;
            });
            Globals.Logger = previousLogger;
            Globals.SystemEnvironment = previousEnvironment;
            TelverenForm.DEBUG_AUTOMATIC_TEST_MODE = previousTestMode;
        }

        private static T Run<T>(Func<T> function)
        {
            T result = default(T);
            Exception error = null;
            ui.Invoke((Action)(() =>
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

        /// <summary>
        /// Starts a call that blocks on the UI thread; the returned event is set when it is back.
        /// </summary>
        private static ManualResetEvent Start(Action action)
        {
            ManualResetEvent done = new ManualResetEvent(false);
            ui.BeginInvoke((Action)(() =>
            {
                try { action(); }
                finally { done.Set(); }
            }));
            return done;
        }

        private static void Click(Control control)
        {
            control.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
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

        /// <summary>
        /// Waits for the open popup, returns its texts and presses the button with that text.
        /// </summary>
        private static List<string> Answer(string buttonText)
        {
            for (int i = 0; i < 100; i++)
            {
                List<string> texts = Run(() =>
                {
                    Form popup = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "PopupForm" && f.Visible);
                    if (popup == null)
                        return null;
                    List<string> shown = All(popup).OfType<TelverenLabel>().Select(l => l.Text).ToList();
                    Click(All(popup).OfType<TelverenButton>().Single(b => b.Text == buttonText));
                    return shown;
                });
                if (texts != null)
                    return texts;
                Thread.Sleep(100);
            }
            throw new TimeoutException("no popup");
        }

        private static TelverenForm ShowFirst(string ident)
        {
            new LazyForm(typeof(FirstTestForm), ident);
            return Run(() => TelverenForm.RegisteredForms[ident].Form.SwitchTo(ident, false));
        }

        [Fact]
        public void SwitchToAnotherScreenAndPopComesBack()
        {
            TelverenForm first = ShowFirst("Test first");
            new LazyForm(typeof(SecondTestForm), "Test second");

            TelverenForm second = Run(() => first.SwitchTo("Test second"));
            Assert.IsType<SecondTestForm>(second);
            Assert.Same(second, TelverenForm.Current);
            Assert.Equal(new[] { first }, TelverenForm.formStack);
            Assert.True(Run(() => second.Visible && !first.Visible));

            TelverenForm back = Run(() => second.Pop());
            Assert.Same(first, back);
            Assert.Same(first, TelverenForm.Current);
            Assert.Empty(TelverenForm.formStack);
            Assert.True(Run(() => first.Visible && !second.Visible));
            Assert.Same(second, Run(() => first.SwitchTo("Test second")));
        }

        [Fact]
        public void KeyboardReturnsTypedTextAndNullOnCancel()
        {
            TelverenForm first = ShowFirst("Keyboard caller");
            string result = "unset";

            Run(() => KeyboardForm.GetValue<string>(value => result = value, "Name", "ab"));
            KeyboardForm keyboard = Assert.IsType<KeyboardForm>(TelverenForm.Current);
            Assert.Equal("Name", Run(() => keyboard.Text));
            Run(() =>
            {
                Click(All(keyboard).OfType<Button>().First(b => b.Text == "c"));
                Click(All(keyboard).OfType<TelverenButton>().Single(b => b.Text == "OK"));
            });
            Assert.Equal("abc", result);
            Assert.Same(first, TelverenForm.Current);
            Assert.Empty(TelverenForm.formStack);

            Run(() => KeyboardForm.GetValue<string>(value => result = value, "Name", "ab"));
            Run(() => Click(All(TelverenForm.Current).OfType<TelverenButton>().Single(b => b.Text == "Zurück")));
            Assert.Null(result);
            Assert.Same(first, TelverenForm.Current);
        }

        [Fact]
        public void QuestionPopupReturnsThePressedAnswer()
        {
            ShowFirst("Question caller");
            bool answer = false;

            ManualResetEvent done = Start(() => answer = QuestionPopup.ShowDialog("Frage", "Weiter?", "Ja", "", "Nein"));
            Assert.Equal(new[] { "Frage", "Weiter?" }, Answer("Ja"));
            Assert.True(done.WaitOne(5000));
            Assert.True(answer);

            done = Start(() => answer = QuestionPopup.ShowDialog("Frage", "Weiter?", "Ja", "", "Nein"));
            Answer("Nein");
            Assert.True(done.WaitOne(5000));
            Assert.False(answer);
        }

        [Fact]
        public void SwitchWithoutAccessRightsStaysAndReportsTheError()
        {
            TelverenForm first = ShowFirst("Rights caller");
            new LazyForm(typeof(LockedTestForm), "Locked");

            ManualResetEvent done = Start(() => first.SwitchTo("Locked"));
            List<string> shown = Answer("OK");
            Assert.True(done.WaitOne(5000));

            Assert.Contains("Der aktuelle Benutzer hat diese Berechtigung nicht.", shown);
            Assert.Contains(logger.Lines, line => line.Contains("MissingAccessRightsExeception"));
            Assert.Same(first, TelverenForm.Current);
            Assert.Empty(TelverenForm.formStack);
            Assert.True(Run(() => first.Visible));
        }
    }
}
