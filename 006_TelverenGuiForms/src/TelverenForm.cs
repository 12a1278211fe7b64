/*using Telveren.Gui.TelverenReading.CustomThreads;*/
/*using Telveren.Gui.TelverenReading.Forms;*/
/*using Telveren.Gui.TelverenReading.Util;*/
/*using Telveren.Gui.TelverenReading.Values;*/
using Telveren.Gui.Controls;
/*using Telveren.Gui.Controls.Dialog;*/
/*using Telveren.Gui.Data;*/
/*using Telveren.Gui.Enums;*/
/*using Telveren.Gui.Exceptions;*/
using Telveren.Gui.Forms;
/*using Telveren.Gui.Logs.Entries;*/
/*using Telveren.Gui.Shutdown;*/
/*using Telveren.Gui.Update;*/
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Telveren.Gui.Forms
{
    public partial class TelverenForm : Form, IInitializable
    {
        #region Attributes
        private List<bool> statusIcons;

        /// <summary>
        /// Fills the space between header and footer. SwitchForm gives it focus on the target
        /// screen before that screen is shown.
        /// </summary>
        public TelverenPanel mainPanel;
        /// <summary>
        /// Top strip, 52 pixels high, that holds the title, the sub image and the status icons.
        /// HeaderMode shows or hides it as a whole.
        /// </summary>
        private TelverenPanel headerTelverenPanel;
        public TelverenPanel footerPanel;
        private TelverenLabel titleLabel;
        /// <summary>
        /// Each status icon is made visible by UpdateHeader only when this form's matching mode is
        /// not Hidden and the matching static flag is true.
        /// </summary>
        private TelverenPictureBox sdCardPictureBox;
        private TelverenPictureBox usbPictureBox;
        private TelverenPictureBox bluetoothPictureBox;
        private TelverenPictureBox batteryPictureBox;
        private TelverenPictureBox wlanPictureBox;
        /// <summary>
        /// UpdateBattery writes this label, and SwitchForm empties it on every screen it switches
        /// to.
        /// </summary>
        private TelverenLabel batteryLabel;
        public TelverenPictureBox burgerMenu;
        /// <summary>
        /// Sits left of the title. HeaderSubImage loads it and shifts the title right by its width.
        /// </summary>
        private TelverenImage subImage;
        public TelverenPanel footerTelverenPanel;

        /// <summary>
        /// Automatic and Optional are aliases of Default (0), and Invisible is an alias of Hidden
        /// (1). Code in this class only ever compares against Hidden, so Default and Visible behave
        /// the same in UpdateHeader and HeaderMode.
        /// </summary>
        public enum MenuBarMode { Default = 0, Hidden = 1, Visible = 2, Automatic = Default, Optional = Default, Invisible = Hidden }

        /// <summary>
        /// This exception can be thrown, if a form is switched without valid rights of the user.
        /// </summary>
        public class MissingAccessRightsExeception : Exception
        {
            /// <summary>
            /// SwitchForm throws this itself when the target refuses access and catches it in its
            /// own handler. That handler passes true to Globals.HandleException, while every other
            /// exception gets false.
            /// </summary>
            public MissingAccessRightsExeception()
            {
            }

            public MissingAccessRightsExeception(string message)
              : base(message)
            {
            }

            public MissingAccessRightsExeception(string message, Exception innerException)
              : base(message, innerException)
            {
            }
        }

        /// <summary>
        /// When true, each SwitchForm call ends after its try/catch by starting a new thread that
        /// runs DEBUG_AUTOMATIK_MODUS, which presses buttons on the current screen by reflection.
        /// </summary>
        public static bool DEBUG_AUTOMATIC_TEST_MODE = true;
        /// <summary>
        /// Step index for DEBUG_AUTOMATIK_AutoTestForm. It only advances through
        /// DEBUG_WaitForFinishSavingAndStart, and any value outside 0 to 11 is set back to 0.
        /// </summary>
        public static int DEBUG_AUTOMATIC_TEST_STEP_Counter = 0;
        /// <summary>
        /// Raised each time the automation presses save on a screen named TestCompletedForm.
        /// </summary>
        public static int DEBUG_AUTOMATIC_TEST_Complete_Counter = 0;

        /// <summary>
        /// Subclasses override this to refuse entry. SwitchForm checks it on the target first, so
        /// false stops the switch before the current screen is left or this form is pushed.
        /// </summary>
        public virtual bool HasAccessRights
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Device flag shared by all screens, with its own lock object so a background thread can
        /// set it while the UI thread reads it in UpdateHeader. Setting it redraws nothing; the
        /// icon only changes at the next UpdateHeader call.
        /// </summary>
        private static bool hasUsb = false;
        private static readonly object hasUsbSyncObject = new object();
        public static bool HasUsb
        {
            get
            {
                bool hasUsb = false;
                lock (hasUsbSyncObject)
                {
                    hasUsb = TelverenForm.hasUsb;
                }
                return hasUsb;
            }
            set
            {
                lock (hasUsbSyncObject)
                {
                    TelverenForm.hasUsb = value;
                }
            }
        }

        /// <summary>
        /// Same locked pattern as HasUsb, read by UpdateHeader for the WLAN icon.
        /// </summary>
        private static bool hasWlan = false;
        private static readonly object hasWlanSyncObject = new object();
        public static bool HasWlan
        {
            get
            {
                bool hasWlan = false;
                lock (hasWlanSyncObject)
                {
                    hasWlan = TelverenForm.hasWlan;
                }
                return hasWlan;
            }
            set
            {
                lock (hasWlanSyncObject)
                {
                    TelverenForm.hasWlan = value;
                }
            }
        }

        /// <summary>
        /// Same locked pattern as HasUsb, read by UpdateHeader for the SD card icon.
        /// </summary>
        private static bool hasSdCard = false;
        private static readonly object hasSdCardSyncObject = new object();
        public static bool HasSdCard
        {
            get
            {
                bool hasSdCard = false;
                lock (hasSdCardSyncObject)
                {
                    hasSdCard = TelverenForm.hasSdCard;
                }
                return hasSdCard;
            }
            set
            {
                lock (hasSdCardSyncObject)
                {
                    TelverenForm.hasSdCard = value;
                }
            }
        }

        /// <summary>
        /// Same locked pattern as HasUsb, read by UpdateHeader for the Bluetooth icon.
        /// </summary>
        private static bool hasBluetooth = false;
        private static readonly object hasBluetoothSyncObject = new object();
        public static bool HasBluetooth
        {
            get
            {
                bool hasBluetooth = false;
                lock (hasBluetoothSyncObject)
                {
                    hasBluetooth = TelverenForm.hasBluetooth;
                }
                return hasBluetooth;
            }
            set
            {
                lock (hasBluetoothSyncObject)
                {
                    TelverenForm.hasBluetooth = value;
                }
            }
        }

        /// <summary>
        /// Plain auto-properties without locks, unlike the four flags above. Of these, only
        /// HasBurgerMenu is read in this class, by UpdateHeader.
        /// </summary>
        public static bool HasKeyboard { get; set; } = false;
        public static bool HasAutomaticKeyboard { get; set; } = false;
        public static bool HasBurgerMenu { get; set; } = false;
        public static string DeviceName { get; set; }

        /// <summary>
        /// Per-form modes, so one screen can hide an icon while others show it. Each starts at
        /// Default, the enum's zero value, and each has its own lock.
        /// </summary>
        private MenuBarMode _wlanMode;
        private readonly object wlanModeSyncObject = new object();
        public MenuBarMode WlanMode
        {
            get
            {
                lock (wlanModeSyncObject)
                {
                    return _wlanMode;
                }
            }
            set
            {
                lock (wlanModeSyncObject)
                {
                    _wlanMode = value;
                }
            }
        }

        private MenuBarMode _sdCardMode;
        private readonly object sdCardModeSyncObject = new object();
        public MenuBarMode SdCardMode
        {
            get
            {
                lock (sdCardModeSyncObject)
                {
                    return _sdCardMode;
                }
            }
            set
            {
                lock (sdCardModeSyncObject)
                {
                    _sdCardMode = value;
                }
            }
        }

        private MenuBarMode _usbMode;
        private readonly object usbModeSyncObject = new object();
        public MenuBarMode UsbMode
        {
            get
            {
                lock (usbModeSyncObject)
                {
                    return _usbMode;
                }
            }
            set
            {
                lock (usbModeSyncObject)
                {
                    _usbMode = value;
                }
            }
        }

        private MenuBarMode _bluetoothMode;
        private readonly object bluetoothModeSyncObject = new object();
        public MenuBarMode BluetoothMode
        {
            get
            {
                lock (bluetoothModeSyncObject)
                {
                    return _bluetoothMode;
                }
            }
            set
            {
                lock (bluetoothModeSyncObject)
                {
                    _bluetoothMode = value;
                }
            }
        }

        private MenuBarMode _batteryMode;
        private readonly object batteryModeSyncObject = new object();
        public MenuBarMode BatteryMode
        {
            get
            {
                lock (batteryModeSyncObject)
                {
                    return _batteryMode;
                }
            }
            set
            {
                lock (batteryModeSyncObject)
                {
                    _batteryMode = value;
                }
            }
        }

        private MenuBarMode _burgerMenu;
        private readonly object burgerMenuSyncObject = new object();
        public MenuBarMode BurgerMenu
        {
            get
            {
                lock (burgerMenuSyncObject)
                {
                    return _burgerMenu;
                }
            }
            set
            {
                lock (burgerMenuSyncObject)
                {
                    _burgerMenu = value;
                }
            }
        }

        /// <summary>
        /// Only Hidden hides the header. Default and Visible both leave it shown. The setter uses
        /// headerTelverenPanel, so it must not run before InitializeComponent.
        /// </summary>
        private MenuBarMode _headerMode;
        public MenuBarMode HeaderMode
        {
            get => _headerMode;
            set
            {
                _headerMode = value;
                headerTelverenPanel.Visible = _headerMode != MenuBarMode.Hidden;
            }
        }

        /// <summary>
        /// Blank TelverenForm that SwitchForm creates on first use and keeps for this instance,
        /// shown as a backdrop while screens are swapped.
        /// </summary>
        private TelverenForm empty = null;

        /// <summary>
        /// Walks depth-first: first the control itself, then each child's subtree in Controls
        /// order. A null argument yields an empty list. Example: panel P with children A (which
        /// holds A1) and B gives P, A, A1, B.
        /// </summary>
        private static List<Control> getAllControls(Control c)
        {
            List<Control> allControls = new List<Control>();

            if (c != null)
            {
                allControls.Add(c);
                foreach (Control childControl in c.Controls)
                    allControls.AddRange(getAllControls(childControl));
            }

            return allControls;
        }

        /// <summary>
        /// Builds a new list on every read, starting with the form itself. With the designer's Add
        /// order this begins: form, mainPanel with whatever subclasses placed in it,
        /// footerTelverenPanel, footerPanel, headerTelverenPanel, then the header's children.
        /// </summary>
        public List<Control> AllControls
        {
            get
            {
                List<Control> allControls = new List<Control>();
                allControls.Add(this);
                foreach (Control control in base.Controls)
                    allControls.AddRange(getAllControls(control));
                return allControls;
            }
        }

        /// <summary>
        /// Routes the screen title to titleLabel instead of the window caption. Before
        /// InitializeComponent creates the label, reads return null and writes are dropped.
        /// </summary>
        public override string Text
        {
            get
            {
                return titleLabel == null ? null : titleLabel.Text;
            }
            set
            {
                if (titleLabel != null)
                {
                    titleLabel.Text = value;
                }
            }
        }

        private string headerSubImage;
        private string _HeaderSubImage
        {
            get => this.headerSubImage;
            set => this.headerSubImage = value;
        }
        /// <summary>
        /// The setter loads the image through Resources.GetImage, calls AdaptImageSize, then uses
        /// subImage's resulting width to place the title. The title's right edge stays at 458: a
        /// 50-pixel-wide image puts it at x=50 with width 408, the designer's layout.
        /// </summary>
        public string HeaderSubImage
        {
            get
            {
                return _HeaderSubImage;
            }
            set
            {
                _HeaderSubImage = value;
                subImage.Image = Resources.GetImage(_HeaderSubImage, "Resources.Panels.SubImage");
                subImage.AdaptImageSize();
                subImage.Refresh();
                titleLabel.Location = new Point(subImage.Width, 0);
                titleLabel.Size = new Size(458-subImage.Width, 52);
                titleLabel.Refresh();
                Refresh();
            }
        }

        private string _Ident;
        public string Ident
        {
            get => this._Ident;
            set => this._Ident = value;
        }

        /// <summary>
        /// Write-only. True disables the form and with it input to all its child controls; false
        /// enables it again.
        /// </summary>
        public bool Loading
        {
            set
            {
                Enabled = !value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Back stack shared by every screen. Push appends to the end, and Pop and PopTo take from
        /// the end, so the screen pushed last is returned to first.
        /// </summary>
        public static List<TelverenForm> formStack = new List<TelverenForm>();
        /// <summary>
        /// The screen that SwitchForm showed last. SwitchForm sends the leave event to it, and
        /// InvokeFormMethod and the debug automation act on it.
        /// </summary>
        public static TelverenForm Current = null;

        /// <summary>
        /// Ident becomes namespace plus type name, e.g. "Telveren.Gui.Forms.TelverenForm" for this
        /// base class. UpdateHeader must follow InitializeComponent because it uses the picture
        /// boxes; all modes are Default here, so the icons follow the static flags.
        /// </summary>
        public TelverenForm()
        {
            Ident = GetType().Namespace + "." + GetType().Name;
            InitializeComponent();
            UpdateHeader();
            UpdateFooter();
            SilentSwitch = false;
            // As on the device, a screen has its window from the start: answers of background
            // checks come back through Invoke, possibly before the screen is first shown.
            CreateHandle();
        }

        /// <summary>
        /// SwitchForm reads this in two places. The target's value decides whether OnLeaveFrom runs
        /// on the screen being left. The calling form's value decides whether the target gets
        /// OnSwitchTo and AfterSwitchTo.
        /// </summary>
        [DefaultValue(false)]
        public bool SilentSwitch { get; set; } = false;

        public virtual void Init()
        {
        }

        public void ReInitForm(string key)
        {
        }

        /// <summary>
        /// Einsprungpunkt der Form, wenn diese angezeigt wird
        /// </summary>
        public virtual void OnSwitchTo()
        {
        }

        /// <summary>
        /// Einsprungpunkt der Form, wenn diese zurückgesprunge wird
        /// </summary>
        public virtual void OnSwitchBack()
        {
        }
        /// <summary>
        /// Einsprungpunkt der Form, wenn diese angezeigt wird
        /// </summary>
        public virtual void AfterSwitchTo()
        {
        }

        /// <summary>
        /// Einsprungpunkt der Form, wenn diese zurückspringt
        /// </summary>
        public virtual void AfterSwitchBack()
        {
        }

        /// <summary>
        /// Event, welches nach der konkreten TelverenForm Instanz gefeuert wird
        /// </summary>
        public virtual void OnLeaveFrom()
        {
            // The delegate is copied to a local so an unsubscribe between the null check and the
            // call cannot leave it null. The sender is the screen being left.
            EventHandler handler = _Leave;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Backing field for the custom Leave event below. That event hides Control.Leave, so
        /// subscribing through a TelverenForm reference hears screen switches, while subscribing
        /// through a Control reference still hears focus loss.
        /// </summary>
        private EventHandler _Leave;
        /// <summary>
        /// Wird ausgelöst wenn die DE-Form von der aktuellen Form abgelöst wird.
        /// </summary>
        public event EventHandler Leave
        {
            add
            {
                _Leave = (EventHandler)Delegate.Combine(_Leave, value);
            }
            remove
            {
                _Leave = (EventHandler)Delegate.Remove(_Leave, value);
            }
        }

        /// <summary>
        /// Aktualisiert die Zustandssymbole in der Kopfzeile
        /// </summary>
        public void UpdateHeader()
        {
            // The empty catch swallows any failure, such as a control not yet created. Icons
            // assigned before the failure keep their new state; the rest keep their old one.
            try
            {
                // Example: with WlanMode Default, the icon shows only while HasWlan is true; with
                // WlanMode Hidden it stays hidden whatever HasWlan says.
                wlanPictureBox.Visible = WlanMode != MenuBarMode.Hidden && HasWlan;
                usbPictureBox.Visible = UsbMode != MenuBarMode.Hidden && HasUsb;
                sdCardPictureBox.Visible = SdCardMode != MenuBarMode.Hidden && HasSdCard;
                bluetoothPictureBox.Visible = BluetoothMode != MenuBarMode.Hidden && HasBluetooth;
                burgerMenu.Visible = BurgerMenu != MenuBarMode.Hidden && HasBurgerMenu;

                // The battery icon and label depend only on BatteryMode; there is no device flag
                // for them.
                batteryPictureBox.Visible = BatteryMode != MenuBarMode.Hidden;
                batteryLabel.Visible = BatteryMode != MenuBarMode.Hidden;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Aktualisiert die Anzeige der Zustandsleiste am Fuß der Fenster.
        /// </summary>
        public virtual void UpdateFooter()
        {
   
        }

        /// <summary>
        /// Aktualisiert die Akkuleistungsanzeige.
        /// </summary>
        /// <param name="labelText">Der anzuzeigende Akkustand in Prozent.</param>
        /// <param name="batteryImage">Pfadangabe des anzuzeigenden Akkustands-Icons.</param>
        public void UpdateBattery(string labelText, string batteryImage)
        {
            // The text is written on every call, but the image path only when it differs, so
            // repeated calls with the same icon skip the repaint.
            try
            {
                batteryLabel.Text = labelText;
                if (batteryPictureBox.ImagePath != batteryImage)
                {
                    batteryPictureBox.ImagePath = batteryImage;
                    batteryPictureBox.Refresh();
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Gibt den Text der Akkuleistungsanzeige zurück
        /// </summary>
        public string GetBatteryLabel()
        {
            // Returns what UpdateBattery last wrote, or the empty text SwitchForm sets when it
            // switches to this form.
            return batteryLabel.Text;
        }

        /// <summary>
        /// Gibt den Pfad der Akkuleistungsanzeige zurück
        /// </summary>
        public string GetBatteryImage()
        {
            return batteryPictureBox.ImagePath;
        }

        /// <summary>
        /// Wechselt auf ein anderes Fenster.
        /// </summary>
        /// <param name="pushMe">soll ich mich bei 'zurück' wieder anzeigen?</param>
        public TelverenForm SwitchForm(TelverenForm form, bool pushMe)
        {
            // Order: check rights, fire the leave event, optionally push this form, refresh the
            // target's header and footer, run OnSwitchTo, focus its main panel, clear its battery
            // display, swap windows, set Current, bring the target forward, then run
            // AfterSwitchTo. Any exception skips the remaining steps, yet the target is still
            // returned, so the return value does not show whether the switch happened.
            try
            {
                // A null target fails here with a NullReferenceException, which the general catch
                // handles; null is then returned.
                if (!form.HasAccessRights)
                    throw new MissingAccessRightsExeception("Der aktuelle Benutzer hat diese Berechtigung nicht.");

                // The leave event goes to Current, the screen actually shown, and to this form
                // only when nothing has been shown yet. Without braces the else binds to the inner
                // if, as the indentation shows.
                if (!form.SilentSwitch)
                    if (Current != null)
                        Current.OnLeaveFrom();
                    else
                        this.OnLeaveFrom();

                // Push happens after the leave event and before the target appears. Pop and PopTo
                // pass false, so going back does not push the screen being left.
                if (pushMe)
                {
                    Push();
                }

                form.UpdateHeader();
                form.UpdateFooter();

                // OnSwitchTo runs while the target is still hidden, so a subclass can fill its
                // controls before the window is shown.
                if (!SilentSwitch)
                    form.OnSwitchTo();

                form.mainPanel.Focus();

                // Each screen starts with an empty battery display. Because ImagePath is now null,
                // the next UpdateBattery with any non-null path will repaint the icon. Errors here
                // are swallowed so they cannot abort the switch.
                try
                {
                    form.batteryLabel.Text = "";
                    form.batteryPictureBox.ImagePath = null;
                    form.batteryPictureBox.Refresh();
                }
                catch (Exception)
                {

                }


                // The blank form's constructor only builds controls and a handle and never calls
                // SwitchForm, so creating it here does not recurse.
                if (empty == null)
                {
                    empty = new TelverenForm();
                }

                // Order matters: the blank form is shown before this form hides, and hidden only
                // after the target is shown, so at each step one TelverenForm window is on screen.
                // Application.DoEvents lets the hide be processed before the target appears.
                empty.UpdateHeader();
                empty.UpdateFooter();
                empty.Show();
                Hide();
                Application.DoEvents();
                form.Show();
                empty.Hide();
                // The target takes this form's position, so every screen appears at the same place
                // on the display.
                form.Location = Location;
                Current = form;
                form.Visible = true;
                // The target already has a handle because its constructor called CreateHandle, so
                // reading form.Handle here does not create a window late.
                Globals.SystemEnvironment.BringWindowToFront(form.Handle);
                form.BringToFront();
                form.Focus();

                Globals.SystemEnvironment.MouseEvent(0x0001, 0, 0, 1, 1);

                if (!SilentSwitch)
                    form.AfterSwitchTo();
            }
            catch (MissingAccessRightsExeception e)
            {
                // Missing rights are reported with true, and every other failure below with false.
                Globals.HandleException(e, true);
            }
            catch (Exception e)
            {
                Globals.HandleException(e, false);
            }

            // This runs outside the try/catch, so it also runs after a failed switch. In that case
            // the new thread finds Current still set to the previous screen.
            if (DEBUG_AUTOMATIC_TEST_MODE)
            {
                Thread t = new Thread(DEBUG_AUTOMATIK_MODUS) { Name = nameof(DEBUG_AUTOMATIK_MODUS) };
                t.Start();
            }

            return form;
        }

        /// <summary>
        /// Queues the call on Current's UI thread with BeginInvoke and returns at once without
        /// waiting. When it runs, it acts only if Current, read again at that moment, still has
        /// Name formName. It looks the method up by name among public and non-public instance
        /// methods. Failures, including a missing method or a null Current, are swallowed.
        /// </summary>
        private void InvokeFormMethod(string name, string formName, params object[] args)
        {
            IAsyncResult asyncResult;
            try
            {
                asyncResult = Current.BeginInvoke((Action)(() =>
               {
                   try
                   {
                       if (formName.Equals(Current.Name))
                       {
                           if(formName=="ProcedurePreviewForm" && name== "startButton_Click")
                            {
                                ThreadPool.GetMaxThreads(out int workerThreads, out int completionPortThreads);

                                object res =  Current.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(Current, args);
                            }
                           else
                           {
                                Current.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(Current, args);
                            }
                        }
                   }
                   catch (Exception)
                   {

                   }
               }));
            }
            catch
            {

            }
        }

        
        /// <summary>
        /// Acts on the shared step counter. Steps 0 to 7 click menu buttons 1 to 8 and then start;
        /// step 8 clicks copy, 10 clicks new, 9 and 11 only start. Any other value starts once and
        /// resets the counter to 0.
        /// </summary>
        private void DEBUG_AUTOMATIK_AutoTestForm()
        {
            int i = 0;
            for (i = 0; i < 600; i++)
            {
                if (!Globals.IsWaitActive)
                {
                    break;
                }
            }
            switch (DEBUG_AUTOMATIC_TEST_STEP_Counter)
            {
                case 0:
                    // Passing null, null makes params build a two-element array, matching the
                    // (sender, EventArgs) shape of click handlers.
                    InvokeFormMethod("smartMenuButton1_Click", "AutoTestForm", null, null);
                    DEBUG_WaitForFinishSavingAndStart();
                    break;
                case 1:
                    InvokeFormMethod("smartMenuButton2_Click", "AutoTestForm", null, null);
                    DEBUG_WaitForFinishSavingAndStart();
                    break;
                case 2:
                    InvokeFormMethod("smartMenuButton3_Click", "AutoTestForm", null, null);
                    DEBUG_WaitForFinishSavingAndStart();
                    break;
                case 3:
                    InvokeFormMethod("smartMenuButton4_Click", "AutoTestForm", null, null);
                    DEBUG_WaitForFinishSavingAndStart();
                    break;
                case 4:
                    InvokeFormMethod("smartMenuButton5_Click", "AutoTestForm", null, null);
                    DEBUG_WaitForFinishSavingAndStart();
                    break;
                case 5:
                    InvokeFormMethod("smartMenuButton6_Click", "AutoTestForm", null, null);
                    DEBUG_WaitForFinishSavingAndStart();
                    break;
                case 6:
                    InvokeFormMethod("smartMenuButton7_Click", "AutoTestForm", null, null);
                    DEBUG_WaitForFinishSavingAndStart();
                    break;
                case 7:
                    InvokeFormMethod("smartMenuButton8_Click", "AutoTestForm", null, null);
                    DEBUG_WaitForFinishSavingAndStart();
                    break;
                case 8:
                    InvokeFormMethod("copyButton_Click", "AutoTestForm", null, null);
                    break;
                case 9:
                    DEBUG_WaitForFinishSavingAndStart();
                    break;
                case 10:
                    InvokeFormMethod("newButton_Click", "AutoTestForm", null, null);
                    break;
                case 11:
                    DEBUG_WaitForFinishSavingAndStart();
                    break;
                default:
                    DEBUG_WaitForFinishSavingAndStart();
                    DEBUG_AUTOMATIC_TEST_STEP_Counter = 0;
                    break;
            }
        }
        /// <summary>
        /// Checks Globals.IsWaitActive up to 600 times. At the first false reading it pauses 50 ms
        /// on an event that is never signalled, then returns.
        /// </summary>
        private void DEBUG_WaitForFinishSaving()
        {
            int i = 0;
            for (i = 0; i < 600; i++)
            {
                if (!Globals.IsWaitActive)
                {
                    new ManualResetEvent(false).WaitOne(50);
                    break;
                }
            }
        }
        /// <summary>
        /// The counter advances as soon as the start click is queued, not after the click has run,
        /// because InvokeFormMethod does not wait.
        /// </summary>
        private void DEBUG_WaitForFinishSavingAndStart()
        {
            DEBUG_WaitForFinishSaving();
            InvokeFormMethod("startButton_Click", "AutoTestForm", null, null);
            DEBUG_AUTOMATIC_TEST_STEP_Counter++;
        }
        /// <summary>
        /// Runs on the worker thread started by SwitchForm and picks an action by Current.Name. It
        /// pauses 5000 ms on KeyboardForm, 1500 ms on MainMenu, 500 ms on most others, and not at
        /// all on AutoTestForm and EditDeviceForm. Screens with other names get no action.
        /// </summary>
        private void DEBUG_AUTOMATIK_MODUS()
        {
            if (Current == null)
            {
                return;
            }
            if (Current.Name.Equals("AutoTestForm"))
            {
                DEBUG_AUTOMATIK_AutoTestForm();
            }
            else if (Current.Name.Equals("KeyboardForm"))
            {
                // The event is never set, so WaitOne simply blocks this worker thread for the full
                // 5 seconds.
                new ManualResetEvent(false).WaitOne(5000);
                InvokeFormMethod("okButton_Click", "KeyboardForm", null, null);
            }
            else if (Current.Name.Equals("EditDeviceForm"))
            {
                InvokeFormMethod("saveButton_Click", "EditDeviceForm", null, null);
            }
            else if (Current.Name.Equals("ViewTestForm"))
            {
                new ManualResetEvent(false).WaitOne(500);
                InvokeFormMethod("checkAllButon_Click", "ViewTestForm", null, null);
            }
            else if (Current.Name.Equals("ProcedurePreviewForm"))
            {
                new ManualResetEvent(false).WaitOne(500);
                InvokeFormMethod("startButton_Click", "ProcedurePreviewForm", null, null);
            }
            else if (Current.Name.Equals("TestCompletedForm"))
            {
                new ManualResetEvent(false).WaitOne(500);
                InvokeFormMethod("saveButton_Click", "TestCompletedForm", null, null);
                DEBUG_AUTOMATIC_TEST_Complete_Counter++;
            }
            else if (Current.Name.Equals("LoginForm"))
            {
                new ManualResetEvent(false).WaitOne(500);
                InvokeFormMethod("loginButton_Click", "LoginForm", null, null);
            }
            else if (Current.Name.Equals("MainMenu"))
            {
                new ManualResetEvent(false).WaitOne(1500);
                InvokeFormMethod("autoTestButton_Click", "MainMenu", null, null);
            }
        }

        public void Logout()
        {

        }

        /// <summary>
        /// Duplicates are allowed: pushing the same screen twice puts it on the stack twice.
        /// </summary>
        public void Push()
        {
            formStack.Add(this);
        }

        /// <summary>
        /// Only empties the stack; the screens are neither hidden nor disposed here. Memory usage
        /// is reported after the clear.
        /// </summary>
        public void ClearFormStack()
        {
            formStack.Clear();
            Globals.SystemEnvironment.ReportMemoryUsage();
        }

        /// <summary>
        /// Three cases. If specific is the shown screen, Pop switches back and returns the popped
        /// form instead. If specific is on the stack, its first occurrence is removed and it is
        /// returned. Otherwise null is returned. Pop's exception on an empty stack is not caught
        /// here.
        /// </summary>
        public TelverenForm RemoveFormFromStack(TelverenForm specific)
        {
            if (Current == specific)
                specific = Pop();
            else
                if (formStack.Contains(specific))
                {
                    formStack.Remove(specific);
                }
                else
                {
                    specific = null;
                }
            return specific;
        }

        /// <summary>
        /// OnPop fires before the stack changes, even when the pop then throws. Up to levels
        /// entries are removed, and the last one removed is shown. Example: stack [A,B,C] with
        /// levels=2 shows B and leaves [A]. Levels above the count stop at the bottom entry. An
        /// empty stack, or levels of 0 or less, throws.
        /// </summary>
        public TelverenForm Pop(int levels = 1)
        {
            EventHandler popped = _OnPop;
            if (popped != null)
            {
                popped(this, EventArgs.Empty);
            }
            TelverenForm form = null;
            for (int i = 0; i < levels && formStack.Count > 0; i++)
            {
                form = formStack[formStack.Count - 1];
                formStack.RemoveAt(formStack.Count - 1);
            }
            if (form == null)
                throw new InvalidOperationException("Failed to pop " + levels + " form(s)");
            // pushMe is false, so the screen being left is not pushed back onto the stack.
            SwitchForm(form, false);
            return form;
        }

        /// <summary>
        /// Subscribers hear every Pop and PopTo call, fired before any stack entry is removed.
        /// </summary>
        private EventHandler _OnPop;
        public event EventHandler OnPop
        {
            add
            {
                _OnPop = (EventHandler)Delegate.Combine(_OnPop, value);
            }
            remove
            {
                _OnPop = (EventHandler)Delegate.Remove(_OnPop, value);
            }
        }

        /// <summary>
        /// Removes entries from the top until one named name has been removed, the match included,
        /// and shows it. Example: [Main,A,B] with PopTo("Main") shows Main and leaves the stack
        /// empty. With no match the stack still empties and the bottom entry is shown. It throws
        /// only when the stack was already empty.
        /// </summary>
        public TelverenForm PopTo(string name)
        {
            EventHandler popped = _OnPop;
            if (popped != null)
            {
                popped(this, EventArgs.Empty);
            }
            TelverenForm form = null;
            while (formStack.Count > 0)
            {
                form = formStack[formStack.Count - 1];
                formStack.Remove(form);
                if (form.Name == name)
                {
                    break;
                }
            }
            if (form != null)
            {
                SwitchForm(form, false);
                return form;
            }
            else
                throw new InvalidOperationException("Failed to pop to form " + name);
        }

        /// <summary>
        /// Opens the help screen ("Help") at the given category; the help screen reads it from its Tag.
        /// </summary>
        public void ShowHelp(string category)
        {
            RegisteredForms["Help"].Form.Tag = category;
            SwitchTo("Help");
        }

        private void ApplyStyles(Control.ControlCollection controls)
        {

        }

        /// <summary>
        /// Gibt das enthaltende Fenster eines übergebenen Controls zurück.
        /// </summary>
        public static TelverenForm GetFormOf(Control c)
        {
            // The search starts at the parent, so for a TelverenForm argument it finds an
            // enclosing TelverenForm, not the argument itself. It returns null when no ancestor is
            // a TelverenForm.
            Control parent = c.Parent;
            while (parent != null && !(parent is TelverenForm))
            {
                parent = parent.Parent;
            }
            return (TelverenForm)parent;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ApplyStyles(base.Controls);
            // The client size is captured before the border change so the designed width can be
            // restored afterwards.
            Size clientSize = ClientSize;
            this.FormBorderStyle = Globals.SimulateCeNotWorkingAtPC ? FormBorderStyle.FixedSingle : FormBorderStyle.None;
            // Mono keeps the outer size when the border goes, which widens the screen past the
            // display's right edge: the screen keeps its designed width (the height stays as before).
            ClientSize = new Size(clientSize.Width, ClientSize.Height);
            // With the simulation flag set, the outer size grows by 20 in width and 40 in height
            // on top of the restored client width; without it, nothing changes.
            Width += Globals.SimulateCeNotWorkingAtPC ? 20 : 0;
            Height += Globals.SimulateCeNotWorkingAtPC ? 40 : 0;
            // A screen shown as a dialog covers the screen it is shown over, as every screen does.
            if (Modal)
            {
                Location = Owner != null ? Owner.Location : Point.Empty;
            }
        }

        /// <summary>
        /// Declared as a new virtual member, so it hides ContainerControl.ActiveControl instead of
        /// overriding it. The getter searches for the focused control. The setter calls Focus only
        /// when the control is not focused already, and a null value throws.
        /// </summary>
        public virtual Control ActiveControl
        {
            get
            {
                return GetFocusedControl(this);
            }
            set
            {
                if (!value.Focused)
                {
                    value.Focus();
                }
            }
        }

        /// <summary>
        /// Searches depth-first, checking a control before its children. Returns the first focused
        /// control found, or null when nothing under parent has focus.
        /// </summary>
        private Control GetFocusedControl(Control parent)
        {
            if (parent.Focused)
            {
                return parent;
            }
            foreach (Control control in parent.Controls)
            {
                Control focusedControl = GetFocusedControl(control);
                if (focusedControl != null)
                {
                    return focusedControl;
                }
            }

            return null;
        }

        private void mainPanel_Click(object sender, EventArgs e)
        {
            titleLabel.Focus();
        }

        /// <summary>
        /// Has an event-handler signature so it can be attached to a button. It pops only when the
        /// stack is not empty, which avoids Pop's empty-stack exception; any other exception is
        /// swallowed.
        /// </summary>
        public virtual void PopEvent(object sender, EventArgs e)
        {
            try
            {
                if (formStack.Count > 0)
                {
                    Pop();
                }
            }
            catch (Exception) { }
        }
        #endregion

        #region Designer
        private IContainer components = null;

        /// <summary>
        /// components is never assigned here, so normally only the base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a 52-pixel header docked at the top, a 64-pixel footer at the bottom,
        /// and mainPanel filling the rest of the 800×455 client, from y=52 to y=391. mainPanel is
        /// added first so it is docked last and fills only what header and footer leave. The status
        /// icons sit right-anchored between x=624 and x=759.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TelverenForm));
            this.mainPanel = new TelverenPanel();
            this.footerTelverenPanel = new TelverenPanel();
            this.footerPanel = new TelverenPanel();
            this.headerTelverenPanel = new TelverenPanel();
            this.subImage = new TelverenImage();
            this.burgerMenu = new TelverenPictureBox();
            this.batteryLabel = new TelverenLabel();
            this.batteryPictureBox = new TelverenPictureBox();
            this.sdCardPictureBox = new TelverenPictureBox();
            this.usbPictureBox = new TelverenPictureBox();
            this.bluetoothPictureBox = new TelverenPictureBox();
            this.wlanPictureBox = new TelverenPictureBox();
            this.titleLabel = new TelverenLabel();
            this.footerTelverenPanel.SuspendLayout();
            this.headerTelverenPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Angle = 90;
            this.mainPanel.AutoTranslate = false;
            this.mainPanel.BackColor = Color.White;
            this.mainPanel.BackColor2 = null;
            this.mainPanel.BackgroundImage = (Image)resources.GetObject("mainPanel.BackgroundImage");
            this.mainPanel.Border = false;
            this.mainPanel.BorderColor = Color.Empty;
            this.mainPanel.BorderWidth = 0;
            this.mainPanel.ControlAlign = TelverenHorizontalAlign.Left;
            this.mainPanel.Dock = DockStyle.Fill;
            this.mainPanel.DoubleBuffered = false;
            this.mainPanel.IgnoreClickEvent = false;
            this.mainPanel.ImagePath = "Resources.Backgrounds.background.png";
            this.mainPanel.IsVisible = true;
            this.mainPanel.Location = new Point(0, 52);
            this.mainPanel.Maximum = null;
            this.mainPanel.Minimum = null;
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.ReadOnly = false;
            this.mainPanel.Size = new Size(800, 339);
            this.mainPanel.StyleClass = null;
            this.mainPanel.StyleId = null;
            this.mainPanel.TabIndex = 0;
            this.mainPanel.TabStop = false;
            this.mainPanel.Transparent = false;
            // 
            // footerTelverenPanel
            // 
            this.footerTelverenPanel.Angle = 90;
            this.footerTelverenPanel.AutoTranslate = false;
            this.footerTelverenPanel.BackColor = Color.FromArgb(64, 64, 64);
            this.footerTelverenPanel.BackColor2 = null;
            this.footerTelverenPanel.BackgroundImage = null;
            this.footerTelverenPanel.Border = true;
            this.footerTelverenPanel.BorderColor = Color.Empty;
            this.footerTelverenPanel.BorderWidth = 1;
            this.footerTelverenPanel.ControlAlign = TelverenHorizontalAlign.Left;
            this.footerTelverenPanel.Controls.Add(this.footerPanel);
            this.footerTelverenPanel.Dock = DockStyle.Bottom;
            this.footerTelverenPanel.DoubleBuffered = false;
            this.footerTelverenPanel.IgnoreClickEvent = false;
            this.footerTelverenPanel.ImagePath = null;
            this.footerTelverenPanel.IsVisible = true;
            this.footerTelverenPanel.Location = new Point(0, 391);
            this.footerTelverenPanel.Maximum = null;
            this.footerTelverenPanel.Minimum = null;
            this.footerTelverenPanel.Name = "footerTelverenPanel";
            this.footerTelverenPanel.ReadOnly = false;
            this.footerTelverenPanel.Size = new Size(800, 64);
            this.footerTelverenPanel.StyleClass = "bottom";
            this.footerTelverenPanel.StyleId = "panel";
            this.footerTelverenPanel.TabIndex = 2;
            this.footerTelverenPanel.TabStop = false;
            this.footerTelverenPanel.Transparent = false;
            // 
            // footerPanel
            // 
            this.footerPanel.Angle = 90;
            this.footerPanel.AutoTranslate = false;
            this.footerPanel.BackColor2 = null;
            this.footerPanel.BackgroundImage = (Image)resources.GetObject("footerPanel.BackgroundImage");
            this.footerPanel.Border = false;
            this.footerPanel.BorderColor = Color.Black;
            this.footerPanel.BorderWidth = 0;
            this.footerPanel.ControlAlign = TelverenHorizontalAlign.Left;
            this.footerPanel.Dock = DockStyle.Fill;
            this.footerPanel.DoubleBuffered = false;
            this.footerPanel.IgnoreClickEvent = false;
            this.footerPanel.ImagePath = "Resources.Panels.panelFooter.png";
            this.footerPanel.IsVisible = true;
            this.footerPanel.Location = new Point(0, 0);
            this.footerPanel.Maximum = null;
            this.footerPanel.Minimum = null;
            this.footerPanel.Name = "footerPanel";
            this.footerPanel.ReadOnly = false;
            this.footerPanel.Size = new Size(800, 64);
            this.footerPanel.StyleClass = null;
            this.footerPanel.StyleId = null;
            this.footerPanel.TabIndex = 1;
            this.footerPanel.Text = "footerPanel";
            this.footerPanel.Transparent = false;
            // 
            // headerTelverenPanel
            // 
            this.headerTelverenPanel.Angle = 90;
            this.headerTelverenPanel.AutoTranslate = false;
            this.headerTelverenPanel.BackColor = Color.FromArgb(0, 64, 192);
            this.headerTelverenPanel.BackColor2 = null;
            this.headerTelverenPanel.BackgroundImage = (Image)resources.GetObject("headerTelverenPanel.BackgroundImage");
            this.headerTelverenPanel.Border = false;
            this.headerTelverenPanel.BorderColor = Color.Empty;
            this.headerTelverenPanel.BorderWidth = 1;
            this.headerTelverenPanel.ControlAlign = TelverenHorizontalAlign.Left;
            this.headerTelverenPanel.Controls.Add(this.subImage);
            this.headerTelverenPanel.Controls.Add(this.burgerMenu);
            this.headerTelverenPanel.Controls.Add(this.batteryLabel);
            this.headerTelverenPanel.Controls.Add(this.batteryPictureBox);
            this.headerTelverenPanel.Controls.Add(this.sdCardPictureBox);
            this.headerTelverenPanel.Controls.Add(this.usbPictureBox);
            this.headerTelverenPanel.Controls.Add(this.bluetoothPictureBox);
            this.headerTelverenPanel.Controls.Add(this.wlanPictureBox);
            this.headerTelverenPanel.Controls.Add(this.titleLabel);
            this.headerTelverenPanel.Dock = DockStyle.Top;
            this.headerTelverenPanel.DoubleBuffered = false;
            this.headerTelverenPanel.IgnoreClickEvent = false;
            this.headerTelverenPanel.ImagePath = "Resources.Panels.panelHeader.png";
            this.headerTelverenPanel.IsVisible = true;
            this.headerTelverenPanel.Location = new Point(0, 0);
            this.headerTelverenPanel.Maximum = null;
            this.headerTelverenPanel.Minimum = null;
            this.headerTelverenPanel.Name = "headerTelverenPanel";
            this.headerTelverenPanel.ReadOnly = false;
            this.headerTelverenPanel.Size = new Size(800, 52);
            this.headerTelverenPanel.StyleClass = "header";
            this.headerTelverenPanel.StyleId = "panel";
            this.headerTelverenPanel.TabIndex = 1;
            this.headerTelverenPanel.TabStop = false;
            this.headerTelverenPanel.Transparent = false;
            // 
            // subImage
            // 
            this.subImage.Angle = 90;
            this.subImage.AutoTranslate = false;
            this.subImage.BackColor2 = null;
            this.subImage.BackgroundImage = null;
            this.subImage.Border = false;
            this.subImage.BorderColor = Color.Black;
            this.subImage.BorderWidth = 0;
            this.subImage.ControlAlign = TelverenHorizontalAlign.Left;
            this.subImage.DoubleBuffered = false;
            this.subImage.IgnoreClickEvent = false;
            this.subImage.Image = null;
            this.subImage.ImagePath = "";
            this.subImage.IsVisible = true;
            this.subImage.Location = new Point(0, 0);
            this.subImage.Name = "subImage";
            this.subImage.PaintAsBackground = false;
            this.subImage.ScaledImage = null;
            this.subImage.Size = new Size(1, 50);
            this.subImage.StyleClass = null;
            this.subImage.StyleId = null;
            this.subImage.TabIndex = 6;
            this.subImage.Text = "telverenImage1";
            this.subImage.Transparent = false;
            // 
            // burgerMenu
            // 
            this.burgerMenu.Anchor = AnchorStyles.Right;
            this.burgerMenu.Angle = 90;
            this.burgerMenu.AutoTranslate = false;
            this.burgerMenu.BackColor2 = null;
            this.burgerMenu.BackgroundImage = (Image)resources.GetObject("burgerMenu.BackgroundImage");
            this.burgerMenu.Border = false;
            this.burgerMenu.BorderColor = Color.Black;
            this.burgerMenu.BorderWidth = 0;
            this.burgerMenu.ControlAlign = TelverenHorizontalAlign.Left;
            this.burgerMenu.DoubleBuffered = false;
            this.burgerMenu.IgnoreClickEvent = false;
            this.burgerMenu.ImagePath = "Resources\\Icons\\burgerMenu.png";
            this.burgerMenu.IsVisible = true;
            this.burgerMenu.Location = new Point(759, 2);
            this.burgerMenu.Name = "burgerMenu";
            this.burgerMenu.Size = new Size(38, 46);
            this.burgerMenu.SizeMode = TelverenPictureBox.PictureSizeMode.Fill;
            this.burgerMenu.StyleClass = null;
            this.burgerMenu.StyleId = null;
            this.burgerMenu.TabIndex = 4;
            this.burgerMenu.Text = "telverenPictureBox5";
            this.burgerMenu.Transparent = false;
            this.burgerMenu.TransparentColor = Color.White;
            this.burgerMenu.Visible = false;
            // 
            // batteryLabel
            // 
            this.batteryLabel.Anchor = AnchorStyles.Right;
            this.batteryLabel.Angle = 90;
            this.batteryLabel.AutoSize = false;
            this.batteryLabel.AutoTranslate = false;
            this.batteryLabel.BackColor2 = null;
            this.batteryLabel.BackgroundImage = null;
            this.batteryLabel.Border = false;
            this.batteryLabel.BorderColor = Color.Black;
            this.batteryLabel.BorderWidth = 0;
            this.batteryLabel.ControlAlign = TelverenHorizontalAlign.Left;
            this.batteryLabel.DoubleBuffered = false;
            this.batteryLabel.Font = new Font("Microsoft Sans Serif", 7F, FontStyle.Regular);
            this.batteryLabel.HorizontalAlign = TelverenHorizontalAlign.Center;
            this.batteryLabel.IgnoreClickEvent = false;
            this.batteryLabel.ImagePath = null;
            this.batteryLabel.IsVisible = true;
            this.batteryLabel.Location = new Point(729, 28);
            this.batteryLabel.Name = "batteryLabel";
            this.batteryLabel.Size = new Size(25, 14);
            this.batteryLabel.StyleClass = null;
            this.batteryLabel.StyleId = "label";
            this.batteryLabel.TabIndex = 5;
            this.batteryLabel.Transparent = true;
            this.batteryLabel.VerticalAlign = TelverenTextVerticalAlign.Top;
            this.batteryLabel.WordWrap = true;
            // 
            // batteryPictureBox
            // 
            this.batteryPictureBox.Anchor = AnchorStyles.Right;
            this.batteryPictureBox.Angle = 90;
            this.batteryPictureBox.AutoTranslate = false;
            this.batteryPictureBox.BackColor2 = null;
            this.batteryPictureBox.BackgroundImage = (Image)resources.GetObject("batteryPictureBox.BackgroundImage");
            this.batteryPictureBox.Border = false;
            this.batteryPictureBox.BorderColor = Color.Black;
            this.batteryPictureBox.BorderWidth = 0;
            this.batteryPictureBox.ControlAlign = TelverenHorizontalAlign.Left;
            this.batteryPictureBox.DoubleBuffered = false;
            this.batteryPictureBox.IgnoreClickEvent = false;
            this.batteryPictureBox.ImagePath = "Resources.Icons.statusBattery.png";
            this.batteryPictureBox.IsVisible = true;
            this.batteryPictureBox.Location = new Point(728, 14);
            this.batteryPictureBox.Name = "batteryPictureBox";
            this.batteryPictureBox.Size = new Size(25, 10);
            this.batteryPictureBox.SizeMode = TelverenPictureBox.PictureSizeMode.Original;
            this.batteryPictureBox.StyleClass = null;
            this.batteryPictureBox.StyleId = null;
            this.batteryPictureBox.TabIndex = 4;
            this.batteryPictureBox.Text = "batteryPictureBox";
            this.batteryPictureBox.Transparent = true;
            this.batteryPictureBox.TransparentColor = Color.White;
            // 
            // sdCardPictureBox
            // 
            this.sdCardPictureBox.Anchor = AnchorStyles.Right;
            this.sdCardPictureBox.Angle = 90;
            this.sdCardPictureBox.AutoTranslate = false;
            this.sdCardPictureBox.BackColor2 = null;
            this.sdCardPictureBox.BackgroundImage = (Image)resources.GetObject("sdCardPictureBox.BackgroundImage");
            this.sdCardPictureBox.Border = false;
            this.sdCardPictureBox.BorderColor = Color.Black;
            this.sdCardPictureBox.BorderWidth = 0;
            this.sdCardPictureBox.ControlAlign = TelverenHorizontalAlign.Left;
            this.sdCardPictureBox.DoubleBuffered = false;
            this.sdCardPictureBox.IgnoreClickEvent = false;
            this.sdCardPictureBox.ImagePath = "Resources.Icons.statusSdCard.png";
            this.sdCardPictureBox.IsVisible = true;
            this.sdCardPictureBox.Location = new Point(624, 2);
            this.sdCardPictureBox.Name = "sdCardPictureBox";
            this.sdCardPictureBox.Size = new Size(20, 46);
            this.sdCardPictureBox.SizeMode = TelverenPictureBox.PictureSizeMode.Fill;
            this.sdCardPictureBox.StyleClass = null;
            this.sdCardPictureBox.StyleId = null;
            this.sdCardPictureBox.TabIndex = 3;
            this.sdCardPictureBox.Text = "telverenPictureBox5";
            this.sdCardPictureBox.Transparent = true;
            this.sdCardPictureBox.TransparentColor = Color.White;
            // 
            // usbPictureBox
            // 
            this.usbPictureBox.Anchor = AnchorStyles.Right;
            this.usbPictureBox.Angle = 90;
            this.usbPictureBox.AutoTranslate = false;
            this.usbPictureBox.BackColor2 = null;
            this.usbPictureBox.BackgroundImage = (Image)resources.GetObject("usbPictureBox.BackgroundImage");
            this.usbPictureBox.Border = false;
            this.usbPictureBox.BorderColor = Color.Black;
            this.usbPictureBox.BorderWidth = 0;
            this.usbPictureBox.ControlAlign = TelverenHorizontalAlign.Left;
            this.usbPictureBox.DoubleBuffered = false;
            this.usbPictureBox.IgnoreClickEvent = false;
            this.usbPictureBox.ImagePath = "Resources.Icons.statusUsb.png";
            this.usbPictureBox.IsVisible = true;
            this.usbPictureBox.Location = new Point(650, 2);
            this.usbPictureBox.Name = "usbPictureBox";
            this.usbPictureBox.Size = new Size(20, 46);
            this.usbPictureBox.SizeMode = TelverenPictureBox.PictureSizeMode.Fill;
            this.usbPictureBox.StyleClass = null;
            this.usbPictureBox.StyleId = null;
            this.usbPictureBox.TabIndex = 3;
            this.usbPictureBox.Text = "telverenPictureBox4";
            this.usbPictureBox.Transparent = true;
            this.usbPictureBox.TransparentColor = Color.White;
            // 
            // bluetoothPictureBox
            // 
            this.bluetoothPictureBox.Anchor = AnchorStyles.Right;
            this.bluetoothPictureBox.Angle = 90;
            this.bluetoothPictureBox.AutoTranslate = false;
            this.bluetoothPictureBox.BackColor2 = null;
            this.bluetoothPictureBox.BackgroundImage = (Image)resources.GetObject("bluetoothPictureBox.BackgroundImage");
            this.bluetoothPictureBox.Border = false;
            this.bluetoothPictureBox.BorderColor = Color.Black;
            this.bluetoothPictureBox.BorderWidth = 0;
            this.bluetoothPictureBox.ControlAlign = TelverenHorizontalAlign.Left;
            this.bluetoothPictureBox.DoubleBuffered = false;
            this.bluetoothPictureBox.IgnoreClickEvent = false;
            this.bluetoothPictureBox.ImagePath = "Resources.Icons.statusBluetooth.png";
            this.bluetoothPictureBox.IsVisible = true;
            this.bluetoothPictureBox.Location = new Point(676, 2);
            this.bluetoothPictureBox.Name = "bluetoothPictureBox";
            this.bluetoothPictureBox.Size = new Size(20, 46);
            this.bluetoothPictureBox.SizeMode = TelverenPictureBox.PictureSizeMode.Fill;
            this.bluetoothPictureBox.StyleClass = null;
            this.bluetoothPictureBox.StyleId = null;
            this.bluetoothPictureBox.TabIndex = 3;
            this.bluetoothPictureBox.Text = "telverenPictureBox3";
            this.bluetoothPictureBox.Transparent = true;
            this.bluetoothPictureBox.TransparentColor = Color.White;
            // 
            // wlanPictureBox
            // 
            this.wlanPictureBox.Anchor = AnchorStyles.Right;
            this.wlanPictureBox.Angle = 90;
            this.wlanPictureBox.AutoTranslate = false;
            this.wlanPictureBox.BackColor2 = null;
            this.wlanPictureBox.BackgroundImage = (Image)resources.GetObject("wlanPictureBox.BackgroundImage");
            this.wlanPictureBox.Border = false;
            this.wlanPictureBox.BorderColor = Color.Black;
            this.wlanPictureBox.BorderWidth = 0;
            this.wlanPictureBox.ControlAlign = TelverenHorizontalAlign.Left;
            this.wlanPictureBox.DoubleBuffered = false;
            this.wlanPictureBox.IgnoreClickEvent = false;
            this.wlanPictureBox.ImagePath = "Resources.Icons.statusWireless.png";
            this.wlanPictureBox.IsVisible = true;
            this.wlanPictureBox.Location = new Point(702, 2);
            this.wlanPictureBox.Name = "wlanPictureBox";
            this.wlanPictureBox.Size = new Size(20, 46);
            this.wlanPictureBox.SizeMode = TelverenPictureBox.PictureSizeMode.Fill;
            this.wlanPictureBox.StyleClass = null;
            this.wlanPictureBox.StyleId = null;
            this.wlanPictureBox.TabIndex = 2;
            this.wlanPictureBox.Text = "telverenPictureBox2";
            this.wlanPictureBox.Transparent = true;
            this.wlanPictureBox.TransparentColor = Color.White;
            // 
            // titleLabel
            // 
            this.titleLabel.Angle = 90;
            this.titleLabel.AutoSize = false;
            this.titleLabel.AutoTranslate = true;
            this.titleLabel.BackColor = SystemColors.ControlLightLight;
            this.titleLabel.BackColor2 = null;
            this.titleLabel.BackgroundImage = null;
            this.titleLabel.Border = false;
            this.titleLabel.BorderColor = Color.Empty;
            this.titleLabel.BorderWidth = 1;
            this.titleLabel.ControlAlign = TelverenHorizontalAlign.Left;
            this.titleLabel.DoubleBuffered = false;
            this.titleLabel.Font = new Font("Microsoft Sans Serif", 16F, FontStyle.Regular);
            this.titleLabel.ForeColor = Color.Black;
            this.titleLabel.HorizontalAlign = TelverenHorizontalAlign.Left;
            this.titleLabel.IgnoreClickEvent = false;
            this.titleLabel.ImagePath = null;
            this.titleLabel.IsVisible = true;
            this.titleLabel.Location = new Point(50, 0);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new Size(408, 52);
            this.titleLabel.StyleClass = "panel";
            this.titleLabel.StyleId = "label";
            this.titleLabel.TabIndex = 0;
            this.titleLabel.TabStop = false;
            this.titleLabel.Text = "Title";
            this.titleLabel.Transparent = true;
            this.titleLabel.VerticalAlign = TelverenTextVerticalAlign.Middle;
            this.titleLabel.WordWrap = true;
            // 
            // TelverenForm
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.BackColor = Color.White;
            this.ClientSize = new Size(800, 455);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.footerTelverenPanel);
            this.Controls.Add(this.headerTelverenPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TelverenForm";
            this.footerTelverenPanel.ResumeLayout(false);
            this.headerTelverenPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
