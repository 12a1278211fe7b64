/*
 * Starts the application on a Windows CE device and holds its process-wide static state. Main
 * shows a splash screen, ends two helper processes, opens the admin and user database files,
 * builds the chained logger, picks a language, attaches the app database through the AppDb setter,
 * backs up the databases, sets up fonts and registry values, then runs MainForm until it closes.
 * ActiveSequence and ActiveTest forward to Runtime, so Runtime must be assigned before they are
 * used. The rule set, protection class and test run forward to the active device. The app database
 * manager is dropped on read when the medium it lives on is no longer present.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RENRIDOR.App.Forms;
using System.Threading;
using Telveren;
using Telveren.Bluetooth;
using System.IO;
using Action = System.Action;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Telveren.Core.Data;
using Telveren.Core.Logging;
using Telveren.Tools;
using RENRIDOR.Core;
using RENRIDOR.Core.Application;
using RENRIDOR.Core.Application.Hardware;
using Sequence = RENRIDOR.Core.Model.App.Sequence;
using TestProcedure = RENRIDOR.Core.Model.Admin.TestProcedure;
using Device = RENRIDOR.Core.Model.App.Device;
using RENRIDOR.Core.Model.App;
using RENRIDOR.Core.Data;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.UserDB;

using System.Reflection;

using Microsoft.Win32;

using Terranova.Utilities;
using Terranova.Hardware;
using Terranova.API;
using Briberen;

namespace RENRIDOR.App {
    public static class Program {
        #region External Funcions
        /// <summary>
        /// Font files are registered through Coredll so forms can use the font by name;
        /// RemoveFontResource is called after the main form has closed.
        /// </summary>
        [DllImport("Coredll", EntryPoint = "AddFontResource", SetLastError = true)]
        public static extern int AddFontResourceWinCE(string lpszFilename);
        [DllImport("Coredll", EntryPoint = "RemoveFontResource", SetLastError = true)]
        public static extern int RemoveFontResourceWinCE(string lpszFilename);
        /// <summary>
        /// SetupFont passes SPI_SETFONTSMOOTHING together with SPIF_SENDCHANGE to
        /// SystemParametersInfo.
        /// </summary>
        public const uint SPI_SETFONTSMOOTHING = 0x004b;        /* internal */
        public const uint SPI_SETFONTSMOOTHINGTYPE = 0x2003;    /* internal */
        public const uint SPIF_UPDATEINIFILE = 0x0001;
        public const uint SPIF_SENDCHANGE = 0x00000002;
        [DllImport("Coredll", SetLastError = true)]
        public static extern bool SystemParametersInfo(uint uiAction, uint uiParam, IntPtr pvParam, uint fWinIni);
        #endregion
        #region Internals
        /// <summary>
        /// Starts as Constants.Version and is replaced in Main once the series-dependent version
        /// has been built, so reads before that point see the initial value.
        /// </summary>
        public static Telveren.Version Version = Constants.Version;
        #endregion Internals

        /// <summary>
        /// Backing field for AppManager; AppDbNeedsSDCard and AppDbNeedsUsbStick read it directly,
        /// so unlike the property they never drop the manager when media is missing.
        /// </summary>
        private static DataManager _AppManager = null;

        // INFO: Global state of critial stuff
        public static Sequence ActiveSequence {
            // Stored on Runtime, so Runtime must be set before this is read or written; Main
            // assigns it only after the databases are opened.
            get { return Runtime.ActiveSequence; }
            set { Runtime.ActiveSequence = value; }
        }

        public static TestProcedure ActiveTest {
            get { return Runtime.ActiveTest; }
            set { Runtime.ActiveTest = value; }
        }

        public static DataManager AppManager {
            // Each read checks the medium: if the manager needs an SD card and none is present, or
            // needs a USB stick and none is present, the field is cleared and null is returned.
            // Example: a database path starting with \SD sets NeedsSDCard, so removing the card
            // makes the next read return null, and later reads stay null until AppDb is set again.
            get {
                if (_AppManager != null) {
                     if (_AppManager.NeedsSDCard && Telveren.Gui.Forms.TelverenForm.HasSdCard == false) {
                         _AppManager = null;
                     }  else if (_AppManager.NeedsUsbStick && Telveren.Gui.Forms.TelverenForm.HasUsb == false) {
                         _AppManager = null;
                     }
                }
                return _AppManager;
            }
            set {
                // Only a change to null disconnects the old database, and only when its connection
                // is open; assigning a different manager does not close the old one here. Failures
                // while disconnecting are swallowed, so clearing always completes.
                if (_AppManager != null && value == null) {
                    try {
                        if (_AppManager.Db != null && _AppManager.Db.Connection != null && _AppManager.Db.Connection.State == System.Data.ConnectionState.Open) {
                            _AppManager.Db.Disconnect();
                        }
                    } catch (Exception ex) {}
                }
                _AppManager = value;
            }
        }

        /// <summary>
        /// Returns false when no manager is held.
        /// </summary>
        public static bool AppDbNeedsSDCard() {
            if (_AppManager != null) {
                return _AppManager.NeedsSDCard;
            }
            return false;
        }

        public static bool AppDbNeedsUsbStick() {
            if (_AppManager != null) {
                return _AppManager.NeedsUsbStick;
            }
            return false;
        }

        public static Customer ActiveCustomer { get; set; }
        public static Department ActiveDepartment { get; set; }

        public static Device ActiveDevice {
            get {
                return Device.ActiveDevice;
            }
            set {
                // Replacing the active device clears the old device's results unless the new one
                // has the same Geraete_Index; setting null also clears them. Example: old index 5
                // and new index 5 keeps the results, new index 7 clears them.
                if(Device.ActiveDevice != null)
                    if(value == null || Device.ActiveDevice.Geraete_Index != value.Geraete_Index)
                        Device.ActiveDevice.ClearResults();
                Device.ActiveDevice = value;
            }
        }

        public static RENRIDOR.Core.Runtime Runtime { get; set; }
        public static SplashScreen Splash;

        #region Database

        public static DataManager AdminManager {
            get {
                // Looks up the manager named admin each time; Main constructs Globals.DataManager
                // with that name.
                return DataManager.GetInstance("admin");
            }
        }

        public static RuleSet ActiveRuleSet {
            // These three forward to the active device; with no device the getters return null and
            // the setters do nothing.
            get { return ActiveDevice == null ? null : ActiveDevice.RuleSet; }
            set { if (ActiveDevice != null) { ActiveDevice.RuleSet = value; } }
        }

        public static ProtectionClass ActiveProtectionClass {
            get { return ActiveDevice == null ? null : ActiveDevice.ProtectionClass; }
            set { if (ActiveDevice != null) { ActiveDevice.ProtectionClass = value; } }
        }

        public static TestRun ActiveTestRun {
            get { return ActiveDevice == null ? null : ActiveDevice.TestRun; }
            set { if (ActiveDevice != null) { ActiveDevice.TestRun = value; } }
        }

        public static IDatabase AppDb {
            // Reads through AppManager, so it becomes null as soon as the manager is dropped for
            // missing media.
            get { return AppManager == null ? null : AppManager.Db;  }
            // Replaces the app database: clears the old manager's cache and closes its connection,
            // then either builds and checks a new manager for the given database or clears the
            // manager and the configured database name when given null.
            set {
                try {
                    if (AppManager != null) AppManager.ClearCache();
                } catch (Exception ex) {
                    Globals.Logger.LogException(ex);
                }
                if (AppManager != null && AppManager.Db != null && AppManager.Db.Connection != null && AppManager.Db.Connection.Database != null) {
                    // Up to three passes: an open or broken connection is disconnected, any other
                    // state waits one second. Example: a connection that is already closed makes
                    // the loop wait about three seconds in total before moving on.
                    for(int i=0;i<3;i++) {
                        try {
                            if(AppManager.Db.Connection.State == System.Data.ConnectionState.Open || AppManager.Db.Connection.State == System.Data.ConnectionState.Broken) {
                                 AppManager.Db.Disconnect();
                            } else Thread.Sleep(1000);
                        } catch (Exception ex) {
                            Globals.Logger.LogException(ex);
                        }
                    }
                }
                try {
                    // Final attempt for a connection that is still not closed after the loop, such
                    // as one in a connecting or executing state.
                    if (AppManager != null && AppManager.Db != null && AppManager.Db.Connection != null && AppManager.Db.Connection.Database != null && AppManager.Db.Connection.State != System.Data.ConnectionState.Closed) {
                        AppManager.Db.Disconnect();
                    }
                } catch (Exception ex) {
                    Globals.Logger.LogException(ex);
                }

                if (value != null) {
                    AppManager = new DataManager("app", value, Globals.Logger, false);
                    var ConnectionString = ((IFileDB)value).FullName;
                    
                    // The storage medium is inferred from the database's full path: a path
                    // containing Hard Disk marks it as needing a USB stick.
                    AppManager.NeedsUsbStick = ConnectionString.Contains("Hard Disk");
                    // Setting the flag can make the AppManager getter drop the manager at once
                    // when no stick is present, so the setter stops here in that case.
                    if (AppManager == null) return;
                    
                    // A path starting with \SD marks it as needing an SD card, with the same early
                    // exit when no card is present.
                    AppManager.NeedsSDCard = ConnectionString.StartsWith(@"\SD");
                    if (AppManager == null) return;
                    
                    // The schema check and validation run against the new manager before any
                    // backup starts.
                    Updater.CheckAppDb();
                    AppDbUtil.Validate();
                    
                    try {
                        // The folder is the full path with the file name removed, e.g.
                        // \SD\Data\app.db with file name app.db gives \SD\Data\.
                        string folder = ((IFileDB)value).FullName.ToString().Replace(((IFileDB)value).FileName, "");
                        // The backup runs on its own thread so the setter returns without waiting;
                        // this catch covers only building the path and starting the thread.
                        Thread t = new Thread((() => DBBackup.BackupAppDb(AppDb, folder)));
                        t.Start();
                    } catch (Exception ex) {
                        try {
                            SqlLiteDb sqlLiteDb = AppDb as SqlLiteDb;
                            Globals.Logger.Error("Backup failed: '" + ((IFileDB)value).FullName + "' - ex: " + ex.ToString());
                        } catch (Exception ex2) {
                            Globals.Logger.LogException(ex2);
                        }
                    }
                    PreCacheApp();
                } else {
                    // Assigning null through the property also disconnects the old database if it
                    // is still open.
                    AppManager = null;
                    RENRIDOR.Core.Config.DB_NAME = null;
                }
            }
        }

        public static void PreCacheApp() {
        }

        /// <summary>
        /// The returned lists are discarded; the calls are made for their effect inside the user
        /// manager, and any failure is logged rather than thrown.
        /// </summary>
        public static void PreCacheUser() {
            try {
                Globals.UserManager.GetAll<ViewQuestion>();
                Globals.UserManager.GetAll<User>();
            } catch (Exception ex) {
                Globals.Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Same pattern for the admin data; a failure in one call skips the remaining calls in the
        /// block.
        /// </summary>
        public static void PreCacheAdmin() {
            try {
                Globals.DataManager.GetAll<RuleSet>();
                Globals.DataManager.GetAll<ProtectionClass>();
                Globals.DataManager.GetAll<Role>();
                Globals.DataManager.GetAll<ViewQuestionAnswer>();
            } catch (Exception ex) {
                Globals.Logger.LogException(ex);
            }
        }
        #endregion

        #region Bluetooth

        private static BluetoothSocket _ConnectedPrinterSocket;

        /// <summary>
        /// Stores and returns the socket without opening or closing it.
        /// </summary>
        public static BluetoothSocket ConnectedPrinterSocket {
            get { return _ConnectedPrinterSocket; }
            set {
                _ConnectedPrinterSocket = value;
            }
        }

        #endregion

        /// <summary>
        /// Moves every file at the top level of InstallDir into WorkingDir, overwriting files of
        /// the same name; subfolders are not touched. Each file is copied before it is deleted, so
        /// a failed copy leaves the source in place.
        /// </summary>
        public static void CheckInstallDir() {
            try {
                if(System.IO.Directory.Exists(Globals.InstallDir)) {
                    string[] files = Directory.GetFiles(Globals.InstallDir);
                    foreach(string full_name in files) {
                        FileInfo file = new FileInfo(full_name);
                        File.Copy(full_name, Globals.WorkingDir+"\\"+file.Name, true);
                        File.Delete(full_name);
                    }
                }
            } catch (Exception ex2) {
                try {
                    // The first failure stops the remaining files. In remote mode the message goes
                    // to the remote side and is logged; otherwise it is shown through
                    // HandleException.
                    if(RENRIDOR.Core.Application.Remote.RemoteController.Instance.IsRemote()) {
                        RENRIDOR.Core.Application.Remote.RemoteProtocol.Error.Send("Look at screen:"+ex2.Message);
                        Globals.Logger.LogException(ex2);
                    } else Globals.HandleException(ex2, false);
                } catch (Exception ex3) {
                    Globals.Logger.LogException(ex3);
                }
            }
        }

        public static void WatchdogActive() {
            Thread.Sleep(400);
            Thread.Sleep(100);
            Port6.Instance.DigitalIOLine2 = false;
        }

        public static void debug_48h_reboot() {
            // One hour in milliseconds; the loop sleeps 48 times, 48 hours in all, before forcing
            // a collection and starting ndcucfg.exe with a reboot command.
            int itms = 1000*60*60; // = 3600000 msec
            int hour = 0;
            for(hour = 0; hour < 48; hour++) {
                System.Threading.Thread.Sleep(itms);
            }
            System.GC.Collect();
            System.Diagnostics.Process.Start("ndcucfg.exe", "-c \"reboot\"");
        }

        [MTAThread]
        public static void Main(string[] args) {
            // Started before anything else so the debug log near the end reports the startup time
            // in milliseconds.
            startStopWatch.Start();
            #region splash
            Splash = new SplashScreen();
            // Step is raised by one after each stage below.
            Splash.Max = 111;
            Splash.Show();
            Splash.Refresh();
            #endregion

            #region processManager
            try {
                CommandLineTools.setArgs(args);
                Splash.Step += 1;
                // The helper processes are ended unless killOldProcess appears among the
                // arguments; each is matched by the end of its full path.
                if (!CommandLineTools.isWordInParameter("killOldProcess")) {
                    var processes = ProcessCE.GetProcesses();
                    foreach (var process in processes) {
                        if (process.FullPath.EndsWith("St755Communicator.exe")) process.Kill();
                        if (process.FullPath.EndsWith("ST755BatteryApp.exe")) process.Kill();
                    }
                }
                #endregion
                #region globalHandling
                Globals.MainThreadId = Thread.CurrentThread.ManagedThreadId;
                // Settings access is routed through delegates so code that only sees Globals can
                // read and write Config.
                Globals.SetSetting = (key, value) => Config.SetSetting(key, value);
                Globals.GetSettingsValue = key => Config.GetSettingsValue(key);
                #endregion

                Splash.Step += 1;
                CheckInstallDir();
                Splash.Step += 1;
                Globals.SimulateCe = false;
                Globals.SimulateCeNotWorkingAtPC = false;

                Globals.DoubleBuffering = false;
                
                string containerAdminDB;
                string containerUserDB;
                #region databaseHandling
                // Both files must exist; a missing one throws FileNotFoundException, which the
                // outer catch reports, and Main then returns without showing the main form.
                containerAdminDB = "/FFSDISK/DB/admin.db";
                containerUserDB = "/FFSDISK/DB/user.db";

                //Logger stuff
                Globals.Logger = new ContainerLogger("ContainerLogger-System", DebugLevel.Debug);
                ((ContainerLogger)Globals.Logger).SubLogger.Add(new DebugOutputLogger("DebugOutputLogger-System", DebugLevel.Debug));
                // Log files live in a Logs folder beside the executable; CodeBase is a URI, so it
                // is turned into a local path first.
                var logPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath) + @"\Logs\";
                var logFileUser = logPath + "UserLogFile.txt";
                ((ContainerLogger)Globals.Logger).SubLogger.Add(new UserLogger("UserLogFile", DebugLevel.Debug, logFileUser));
                Globals.SystemEnvironment = new Briberen.CeEnvironment();

                // Cleared before the databases are opened; with no manager held yet this
                // disconnects nothing.
                AppManager = null;
                Splash.Step += 1;



                if(!File.Exists(containerAdminDB)) {
                    throw new FileNotFoundException("Datei " + containerAdminDB + " nicht gefunden!");
                }
                if(!File.Exists(containerUserDB)) {
                    throw new FileNotFoundException("Datei " + containerUserDB + " nicht gefunden!");
                }
                Splash.Step += 1;
                var container = new SqlLiteDb(containerAdminDB);
                Splash.Step += 1;
                var containerUser = new SqlLiteDb(containerUserDB);
                Splash.Step += 1;

                Globals.DataManager = new DataManager("admin", container, Globals.Logger, true);
                Splash.Step += 1;


                Globals.UserManager = new DataManager("user", containerUser, Globals.Logger, false);
                Splash.Step += 1;

                Updater.CheckUserDb();
                Splash.Step += 1;

                // The user with id 1 decides the translator language; German is used when that
                // user or its language is missing, or when reading them throws.
                User.ActiveUser = Globals.UserManager.GetEntityWhere<User>("id = 1");
                try {
                    if(User.ActiveUser != null) {
                        if(User.ActiveUser.Language != null)
                            Globals.Translator = User.ActiveUser.Language;
                        else
                            Globals.Translator = Language.German;
                    } else {
                        Globals.Translator = Language.German;
                    }
                } catch (Exception ex) {
                    Console.WriteLine("Error 4712");
                    Console.WriteLine(ex.ToString());
                    Console.WriteLine(ex.Message);
                    Globals.Logger.LogException(ex);
                    Globals.Translator = Language.German;
                }
                // Goes through the AppDb setter, which builds the app manager, checks it and
                // starts a backup thread.
                AppDb = Config.GetDB();
                try {
                    // Language fallback: the last logged-in user's language, else the active
                    // user's, else German; if looking up the stored name yields no user or fails,
                    // the exception moves on to the next step. Single quotes in the name are
                    // doubled so the name stays inside the SQL literal.
                    string lastUsername = Config.GetSettingsValue("LastUsername");

                    if(lastUsername != null) {
                        User user = Globals.UserManager.GetEntityWhere<User>("username = '" + lastUsername.Replace("'", "''") + "' AND IsDeleted = 0");
                        user.Language.InitLanguage(); // No AddLanguageToBundle!!!
                    } else {
                        User.ActiveUser.Language.InitLanguage();
                        // No AddLanguageToBundle!!!
                    }
                } catch (Exception ex) {
                    Globals.Logger.LogException(ex);
                    try {
                        User.ActiveUser.Language.InitLanguage(); // No AddLanguageToBundle!!!
                    } catch (Exception ex2) {
                        try {
                            Globals.Logger.LogException(ex2);
                            Language.German.InitLanguage(); // No AddLanguageToBundle!!!
                        } catch (Exception ex3) {
                            Globals.Logger.LogException(ex3);
                        }
                    }
                }
                Splash.updateNorms();
                Splash.Step += 1;


                #region FileLogger
                logPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath)+@"\Logs\";
                // Each start writes a new numbered log file and stores the next number. Example: a
                // stored age of 10 writes LogFile000010.txt, stores 11 and deletes
                // LogFile000003.txt, keeping the files of the last seven starts; below 8 the name
                // to delete carries a negative number such as -000002. A stored value that is not
                // a number makes int.Parse throw into the outer catch.
                int nextAge = 1;
                if(RENRIDOR.Core.Config.ContainsSetting("FileLoggerAge")) {
                    nextAge = int.Parse(RENRIDOR.Core.Config.GetSettingsValue("FileLoggerAge"));
                }
                RENRIDOR.Core.Config.SetSetting("FileLoggerAge", (nextAge+1).ToString());
                var logFile = logPath + "LogFile" + nextAge.ToString("D6") + ".txt";
                var logFileD7 = logPath + "LogFile" + (nextAge-7).ToString("D6") + ".txt";
                ((ContainerLogger)Globals.Logger).SubLogger.Add(new FileLogger("Filelog", DebugLevel.Debug, logFile));
                // The log view (LogForm) shows the messages kept in memory by this logger. It comes after the
                // file logger: ContainerLogger hands the queued messages on by position (0 debug output,
                // 1 user log, 2 file log).
                ((ContainerLogger)Globals.Logger).SubLogger.Add(new MemLogger("MemLogger-System", DebugLevel.Debug));
                if(File.Exists(logFileD7)) {
                    File.Delete(logFileD7);
                }
                #endregion

                Splash.Step += 1;
                #endregion

                Runtime = new Runtime();
                Splash.Step += 1;


                #region log File Version

                // The last write time of each installed binary is logged as its version marker;
                // missing files are skipped.
                if(File.Exists("/FFSDISK/startup/Programm/Programm.exe")) Globals.Logger.Info("File Version Programm.exe: " + File.GetLastWriteTime("/FFSDISK/startup/Programm/Programm.exe"));
                if(File.Exists("/FFSDISK/startup/Programm/RENRIDOR.App.exe")) Globals.Logger.Info("File Version RENRIDOR.App.exe: " + File.GetLastWriteTime("/FFSDISK/startup/Programm/RENRIDOR.App.exe"));
                if(File.Exists("/FFSDISK/startup/Programm/Telveren.dll")) Globals.Logger.Info("File Version Telveren.dll: " + File.GetLastWriteTime("/FFSDISK/startup/Programm/Telveren.dll"));
                if(File.Exists("/FFSDISK/startup/Programm/RENRIDOR.Core.dll")) Globals.Logger.Info("File Version: RENRIDOR.Core.dll: " + File.GetLastWriteTime("/FFSDISK/startup/Programm/RENRIDOR.Core.dll"));
                if(File.Exists("/FFSDISK/startup/Programm/Briberen.dll")) Globals.Logger.Info("File Version: Briberen.dll: " + File.GetLastWriteTime("/FFSDISK/startup/Programm/Briberen.dll"));

                Splash.Step += 1;
                #endregion

                Splash.Step += 1;

                // Backups run once the loggers exist; the app database is then set again through
                // the setter, which closes the connection opened earlier and starts another backup
                // of it.
                DBBackup.BackupAdmin();
                Splash.Step += 1;


                DBBackup.BackupUser(Globals.UserManager.Db);
                AppDb = Config.GetDB();
                Splash.Step += 1;

                Splash.Step += 1;
                // Same language fallback as above, run again after the app database has been set
                // anew.
                try {
                    string lastUsername = Config.GetSettingsValue("LastUsername");

                    if(lastUsername != null) {
                        User user = Globals.UserManager.GetEntityWhere<User>("username = '" + lastUsername.Replace("'", "''") + "' AND IsDeleted = 0");
                        user.Language.InitLanguage(); // No AddLanguageToBundle!!!
                    } else {
                        User.ActiveUser.Language.InitLanguage();
                        // No AddLanguageToBundle!!!
                    }
                } catch (Exception ex) {
                    Globals.Logger.LogException(ex);
                    try {
                        User.ActiveUser.Language.InitLanguage(); // No AddLanguageToBundle!!!
                    } catch (Exception ex2) {
                        try {
                            Globals.Logger.LogException(ex2);
                            Language.German.InitLanguage(); // No AddLanguageToBundle!!!
                        } catch (Exception ex3) {
                            Globals.Logger.LogException(ex3);
                        }
                    }
                }

                Splash.Step += 1;
                // Set before MainForm is created below.
                Telveren.Gui.Forms.TelverenForm.DeviceName = RENRIDOR.Core.Application.SetupObject.Instance.FullName;
                Splash.Step += 1;

                // SetupFont sets the font name only when registration reports success; the name is
                // then set again here regardless.
                SetupFont();
                DisableWindowAnimation();
                Telveren.Environment.StyleProvider.FontName = "Open Sans";
                Splash.Step += 1;

                try {
                    Process thisProcess = Process.GetCurrentProcess();
                    thisProcess.EnableRaisingEvents = true;
                    thisProcess.Exited += ThisProcess_Exited;
                    Splash.Step += 1;
                    // In automatic test mode a separate thread reboots the device after 48 hours.
                    if(Telveren.Gui.Forms.TelverenForm.DEBUG_AUTOMATIC_TEST_MODE) {
                        Thread t_reboot = new Thread(debug_48h_reboot);
                        t_reboot.Name = "48h Reboot";
                        t_reboot.Start();
                    }

                    // The version depends on the device series and is written to the database and
                    // the log before the main form exists.
                    RENRIDOR.Core.Constants.Version = new Telveren.Version(RENRIDOR.Core.Application.SetupObject.Instance.isSTxxxPLUS_Series ? "1.11.00" : "1.22.00", 1008);

                    Version = RENRIDOR.Core.Constants.Version;
                    Updater.setVersionInDatabase();
                    Globals.Logger.Info("Running Version: " + RENRIDOR.Core.Constants.Version);

                    Splash.Step += 1;

                    Globals.Logger.Debug(startStopWatch.ElapsedMilliseconds.ToString());
                    startStopWatch.Stop();

                    // MainForm is built before InitDevice and the integrity check; Application.Run
                    // then blocks until the form closes, after which the font is unregistered.
                    var mainForm = new MainForm();

                    Initializer.InitDevice();
                    Updater.checkIntegrityOfAppDb(true);
                    Application.Run(mainForm);
                } catch (Exception ex) {
                    Console.WriteLine(ex.ToString());
                    Console.WriteLine(ex.Message.ToString());
                    try {
                        Globals.HandleException(ex, false);
                    } catch (Exception ex3) {
                        Console.WriteLine(ex3.ToString());
                    }
                } catch {
                    Console.WriteLine("Exception in Main");
                }

                #region Clean up
                RemoveFontResourceWinCE(@"FFSDISK/OpenSans.ttf");
                #endregion
            } catch (Exception ex) {
                // Reached for failures before the inner try, including missing database files; the
                // report goes to the remote side in remote mode, otherwise to HandleException.
                Console.WriteLine("Error 4711");
                Console.WriteLine(ex.ToString());
                Console.WriteLine(ex.Message);
                try {
                    if(RENRIDOR.Core.Application.Remote.RemoteController.Instance.IsRemote()) {
                        RENRIDOR.Core.Application.Remote.RemoteProtocol.Error.Send("Look at screen:"+ex.Message);
                        Globals.Logger.LogException(ex);
                    } else Globals.HandleException(ex, false);
                } catch (Exception ex3) {
                    Globals.Logger.LogException(ex3);
                }
            }
        }

        static void ThisProcess_Exited(object sender, EventArgs e) {
        }

        private static void DisableWindowAnimation() {
            // OpenSubKey returns null for a missing key, so both keys must already exist for the
            // writes to succeed.
            RegistryKey Sys = Registry.LocalMachine.OpenSubKey("System", true);
            // Each value is written only if its current value is missing or differs.
            SetKey(Sys, "RegPersisted ", 1);

            Sys = Registry.LocalMachine.OpenSubKey(@"System\GWE", true);
            bool Found = false;
            // An Animate subkey is created when missing, and a DWORD value named Animate is then
            // set to 0 on the GWE key itself.
            foreach (string SubKey in Sys.GetSubKeyNames()) {
                if (SubKey == "Animate") {
                    Found = true;
                    break;
                }
            }
            if (Found == false) {
                Sys.CreateSubKey("Animate");
            }
            SetKey(Sys, "Animate", 0);
        }

        private static void SetupFont() {
            // Font smoothing is switched on and the change broadcast before the font files are
            // registered.
            SystemParametersInfo(SPI_SETFONTSMOOTHING, 1, IntPtr.Zero, SPIF_SENDCHANGE);
            AddFontResourceWinCE(@"FFSDISK//OpenSans.ttf");
            AddFontResourceWinCE(@"FFSDISK//OpenSans-Bold.ttf");
            // The last error here comes from the second AddFontResource call, the last import with
            // SetLastError; the first call's result is not checked. On 0 or 87 the style provider
            // switches to Open Sans.
            int lastErr = Marshal.GetLastWin32Error();
            if (lastErr == 0 || lastErr == 87) {
                Telveren.Environment.StyleProvider.FontName = "Open Sans";
            }

            RegistryKey GDI = Registry.LocalMachine.OpenSubKey(@"System\GDI", true);
            // The three GDI rendering values are forced to 1.
            SetKey(GDI, "ClearType", 1);
            SetKey(GDI, "ForceGRAY16", 1);
            SetKey(GDI, "ExpensiveAntialias", 1);
        }

        /// <summary>
        /// Initialized with the class, so it exists when Main starts it.
        /// </summary>
        public static Stopwatch startStopWatch = new Stopwatch();

        /// <summary>
        /// An existing value equal to the given value is left untouched. A missing value or any
        /// other value is overwritten with the given DWORD.
        /// </summary>
        private static void SetKey(RegistryKey regKey, string name, int value) {
            Object CurVal = regKey.GetValue(name);
            // A stored value that is not a DWORD makes the int cast throw, and the exception
            // reaches the caller.
            if (CurVal == null || (int)CurVal != value) {
                regKey.SetValue(name, value, RegistryValueKind.DWord);
            }
        }
    }
}
