/*
 * Application-wide static state and helpers: feature flags, screen metrics, paths derived from the
 * assembly location, and shared services such as Translator, Logger, data managers, User and
 * ActiveForm. The static constructor creates the lock objects, a translator and a console logger,
 * and routes unhandled AppDomain exceptions into HandleException. HandleException logs through
 * LogException, closes open popups, then shows a message chosen by exception type and user role.
 * The Loading setter ties ShowWait and CloseWait to ActiveForm.Loading, and IsWaitActive is
 * guarded by its own lock.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using Telveren.Core.Data;
using Telveren.Core.Language;
using Telveren.Core.Logging;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Popup;

namespace Telveren
{
	public static class Globals
	{
		#region Definitionen

        public static bool TestMemory = false;

		public static bool initializationDone = false;
		public static Version Version = new Version("0.0.0", 0);
		private static bool _UpdateRunning = false;
		public static bool UpdateRunning
		{
			get
			{
				return _UpdateRunning;
			}
			set
			{
				_UpdateRunning = value;
			}
		}
		public static bool MAEV1VersionIsChecked = false;
		public static int ScreenSizeX = 800;
		public static int ScreenSizeY = 480;
		public static int NonClickAreaPercent = 50;
		/// <summary>
		/// Anzahl der Elemente, welche pro Ergebnisliste angezeigt werden
		/// wichtig für Vergleichssymbol
		/// </summary>
		public static int ItemsPerPage = 25;

		/// <summary>
		/// Static readonly fields may be assigned in the static constructor, which replaces these
		/// nulls before any other member runs.
		/// </summary>
		public static readonly object communicationSync = null;
		public static readonly object commReceiveAnalyseSync = null;

		public static bool LOGGING_Debug_Enabled = true;
		public static bool LOGGING_Communication_Enabled = false;

		public static bool DisplayMeasureValues = false;
		/// <summary>
		/// Show current FormStack and closeable forms
		/// </summary>
		public static bool DisplayFormStack = false;
		public static bool DisplayTestState = false;

		public static Func<string, string> GetSettingsValue;
		public static Action<string, string> SetSetting;

		#endregion
		#region Serivce-Includes

		public static bool DesignMode
		{
			get
			{
				// True when the current AppDomain's friendly name contains "DefaultDomain".
				return AppDomain.CurrentDomain.FriendlyName.Contains("DefaultDomain");
			}
		}

		#endregion

		static Globals()
		{
			communicationSync = new object();
			commReceiveAnalyseSync = new object();

			Translator = new CheckTranslator();			
			// A console logger named "System" at level 5; callers can swap it through the Logger
			// setter.
			Logger = new ConsoleLogger("System", 5);
			TransparentColor = (Color.FromArgb(255, 0, 255));

			// The subscription lasts for the lifetime of the AppDomain.
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandeldExceptionHandler);			
		}

		#region Event handler

		private static void UnhandeldExceptionHandler(object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				// ExceptionObject need not be an Exception; in that case a new Exception built
				// from the event args' text is handled instead.
				HandleException(e.ExceptionObject as Exception ?? new Exception(e.ToString()));
			}
			catch (Exception ex)
			{				
				// A failure inside HandleException is only logged, never rethrown from the
				// handler.
				Logger.LogException(ex);
			}
		}

		#endregion // Event-Handler	

		/// <summary>
		/// ID des ersten Threads, in welchem das Programm gestartet wird,
		/// wichtig für korrekte Fehlerausgabe
		/// </summary>	
		public static int MainThreadId { get; set; }

		/// <summary>
		/// SimulateCe: für Tests erlaubt die Emulation des CEs auf einem Testsystem
		/// 
		/// ACHTUNG: SimulateCe = Umgebung, falsch gesetztes Flag kann zum
		/// Fehlverhalten auf zielsystem führen!!!
		/// </summary>
		public static bool SimulateCe { get; set; }
		/// <summary>
		/// work aroung für SIMULATE_CF-Flag setzen für PC und nicht in VS konfiguriertem 
		/// DLL-Response-File
		/// </summary>
		public static bool SimulateCeNotWorkingAtPC { get; set; }

		public static string InstallDir
		{
			get
			{
				// Example: a WorkingDir of "\App" yields "\App\Install"; RollbackDir follows the
				// same pattern.
				return WorkingDir + @"\Install";
			}
		}

		public static string RollbackDir
		{
			get
			{
				return WorkingDir + @"\Rollback";
			}
		}

		public static string WorkingDir
		{
			get
			{

				// Converts the assembly CodeBase URI to a local path.
				string cb = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath;

				if (cb.Contains(@"file:///") && SimulateCeNotWorkingAtPC)
				{
					// if running as exe file path CodeBase contains "file:///"
					cb = cb.Replace(@"file:///", "");
				}

				// WorkingDir is therefore the folder that holds the executing assembly, recomputed
				// on every read.
				string path = Path.GetDirectoryName(cb);

				return path;
			}
		}

		private static bool _DoubleBuffering = false;
		public static bool DoubleBuffering
		{
			get { return _DoubleBuffering; }
			set { _DoubleBuffering = value; }
		}

		private static SystemEnvironment _systemEnvironment;

		public static SystemEnvironment SystemEnvironment
		{
			get { return _systemEnvironment; }
			set { _systemEnvironment = value; }
		}

		private static IUser _user;
		public static IUser User
		{
			get { return _user; }
			set { _user = value; }
		}
		public static Color TransparentColor { get; set; }

		private static DataManager _dataManager;
		public static DataManager DataManager
		{
			get { return _dataManager; }
			set { _dataManager = value; }
		}
		private static DataManager _userManager;
		public static DataManager UserManager
		{
			get { return _userManager; }
			set { _userManager = value; }
		}

		public static ITranslator Translator { get; set; }
		public static ILogger Logger { get; set; }

		public static TelverenForm ActiveForm { get; set; }

		/// <summary>
		/// Recurses through the InnerException chain. count 0 adds a thread header showing "[MAIN]"
		/// when the id matches MainThreadId. Each level logs ToString and wraps the next level in
		/// numbered markers. Trace with one inner exception: header, outer, begin(0), inner,
		/// begin(1), "#NULL#", end(1), end(0).
		/// </summary>
		public static void LogException(Exception ex, int count = 0)
		{
			try
			{
				if (ex == null)
				{
					Logger.Error("#NULL#");
					return;
				}

				if (count == 0)
					Logger.Error("Thread '" + (System.Threading.Thread.CurrentThread.ManagedThreadId == MainThreadId ? "[MAIN]" : System.Threading.Thread.CurrentThread.Name) + "' caused an Exception");
				Logger.Error(ex.ToString());

				Logger.Error("---InnerException(" + count + ") begin---");
				LogException(ex.InnerException, count + 1);
				Logger.Error("---InnerException(" + count + ") end---");
			}
			catch (Exception ex2)
			{
				// Fallback reporting when logging itself fails; each nested level tries a simpler
				// output, and the last one swallows everything.
				try
				{
					if (ex != null && ex2 != null)
						Logger.Error("Error during write LogException: " + ex2.Message + " : " + ex.Message);
					else
					{
						Logger.Error("Error during write LogException");
						if (ex != null)
							Logger.Error(ex.ToString());
						if (ex2 != null)
							Logger.Error(ex2.ToString());
					}
				}
				catch (Exception ex3)
				{
					try
					{
						Logger.LogException(ex3);
					}
					catch { }
				}
			}
		}

		public static void HandleException(Exception ex, bool forceShow = false)
		{
			// Versuche alle Exceptions zu loggen
			try
			{
				LogException(ex);
			}
			catch
			{
				Logger.Info("HandleException Failure 1: " + DateTime.Now.ToString());
				try
				{
					Logger.Debug("Could not log Exception!" + ex);
				}
				catch { Logger.Info("HandleException Failure 2: " + DateTime.Now.ToString()); }
			}

			// Blocks the calling thread for 500 ms before the popups are closed.
			new System.Threading.ManualResetEvent(false).WaitOne(500); //for visible waiting
			try
			{
				StopTestPopup.close();
			}
			catch
			{
				Logger.Error("Fehler beim StopTestPopup.Close");
			}
			try
			{
				// Setting false runs CloseWait and clears ActiveForm.Loading when a form is set.
				Loading = false;
			}
			catch
			{
				Logger.Error("Fehler beim Loading");
			}
			try
			{
				InformationPopup.ClosePopup();
			}
			catch
			{
				Logger.Error("Fehler beim InformationPopup.ClosePopUp");
			}

			// Zeige eine Fehlermeldung für den User an
			try
			{
				// A database exception shows a message only when it has an InnerException; the
				// text depends on that inner exception's message.
				if (ex is TelverenDatabaseException)
				{
					if (ex.InnerException != null)
					{
						if (ex.InnerException.Message.Contains("I/O error") || ex.InnerException.Message.Contains("unable to open database file"))
						{
							Logger.Error("Fehler bei Datenbankabfrage! Bitte SD-Karte einstecken.");
							InformationPopup.ShowError(Translator._("Fehler bei Datenbankabfrage! Bitte SD-Karte einstecken."));
						}
						else
						{
							Logger.Error("Fehler bei Datenbankabfrage!");
							InformationPopup.ShowError(Translator._("Fehler bei Datenbankabfrage!"));
						}
					}

				}
				else if (forceShow)
				{
					InformationPopup.ShowError(ex.Message);
				}
				else
				{
					// && binds tighter than ||, so this means SimulateCe, or a non-null user who
					// is an admin. Both branches log and show a translated text; only the wording
					// differs.
					if (SimulateCe || User != null && User.IsAdmin)
					{
						Logger.Error("Allgemeiner Fehler!");
						Logger.LogException(ex);
						InformationPopup.ShowError(Translator._("Allgemeiner Fehler!"));
					}
					else
					{
						Logger.Error("Unbekannter Fehler!");
						Logger.LogException(ex);
						InformationPopup.ShowError(Translator._("Unbekannter Fehler!"));
					}
				}
			}
			catch (Exception ex2)
			{
				try
				{
					Logger.Error("Could not log Exception!" + ex2);
				}
				catch { Logger.Info("HandleException Failure 3: " + DateTime.Now.ToString()); }
			}

		}

		public static bool Ask(string title, string question, params object[] questionParameters)
		{
			// Title and question are translated, and the question is formatted with
			// questionParameters. The three button labels are passed as literals, and the dialog's
			// result is returned.
			return QuestionPopup.ShowDialog(Translator._(title), Translator._(question, questionParameters), "Ja", "", "Nein");
		}

		private static readonly object isWaitActivSyncObject = new Object();
		private static bool isWaitActive = false;
		
		/// <summary>
		/// Each read and write of the flag is done under isWaitActivSyncObject.
		/// </summary>
		public static bool IsWaitActive
		{
			get
			{
				bool val = false;
				lock (isWaitActivSyncObject)
				{
					val = isWaitActive;
				}
				return val;
			}
			set
			{
				lock (isWaitActivSyncObject)
				{
					isWaitActive = value;
				}
			}
		}

		public static void ShowWait(string msg)
		{
			// The flag is set before the popup is shown; a null msg is logged as a close.
			IsWaitActive = true;
			WaitPopup.ShowPopup(msg);
			if (msg!=null)
				Logger.Debug("ShowWait: " + msg);
			else
				Logger.Debug("ShowWait: will be closed");
		}

		public static void ShowWaitCancel(string msg)
		{
			IsWaitActive = true;
			WaitPopupCancel.ShowPopup(msg);			
		}

		public static void CloseWaitCancel()
		{
			WaitPopupCancel.ClosePopup();

			// Waits up to 5000 ms for the popup thread to end; the flag is cleared afterward even
			// if the thread is still running.
			if (WaitPopupCancel.AsyncPopupThread != null)
			{
				WaitPopupCancel.AsyncPopupThread.Join(5000);
			}

			IsWaitActive = false;
		}

		/// <summary>
		/// If closing throws, the exception is logged and IsWaitActive keeps its previous value.
		/// </summary>
		public static void CloseWait()
		{
			try
			{
				WaitPopup.ClosePopup();

				if (WaitPopup.AsyncPopupThread != null)
				{
					WaitPopup.AsyncPopupThread.Join(5000);
				}

				IsWaitActive = false;
			}
			catch (Exception ex)
			{
				//wait popup already closed
				Logger.LogException(ex);
			}
		}

		/// <summary>
		/// Write-only. true shows the translated wait popup, false closes it, and either way the
		/// value is mirrored onto ActiveForm when one is set.
		/// </summary>
		public static bool Loading
		{
			set
			{
				if (value)
				{
					ShowWait(Translator._("Bitte warten"));
				}
				else
				{
					CloseWait();
				}
				if (ActiveForm != null)
				{
					ActiveForm.Loading = value;
				}
			}
		}
	}
}
