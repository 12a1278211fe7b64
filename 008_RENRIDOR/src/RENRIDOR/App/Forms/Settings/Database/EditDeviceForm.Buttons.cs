/*
 * Handles the device editing form's buttons: saving, going back, and opening the sub-forms for
 * test questions, test bit mask and thresholds. Saving first runs the database check, then a chain
 * of validations where the first failure closes the wait indicator, shows a translated error and
 * usually selects the offending list item, leaving the form open. Only when every check passes
 * does it sync the department, compute the next test date, persist bit masks, test run and device,
 * and pass the saved device to other open forms. Save and back both clear the temporary
 * active-device state and smart-menu flags before popping the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Telveren;
using Telveren.Core.Data;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Tools;
using RENRIDOR.App.Forms.Input;
using RENRIDOR.App.Forms.Settings.Admin;
using RENRIDOR.App.Forms.Tests;
using RENRIDOR.App.Forms.Tests.Auto;
using RENRIDOR.App.Forms.Tests.Auto.Results;
using RENRIDOR.Core;
using RENRIDOR.Core.Gui.Controls;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.App;
using RENRIDOR.Core.Model.UserDB;
using RENRIDOR.Core.Service;
using Popup = Telveren.Gui.Forms.Popup;

namespace RENRIDOR.App.Forms.Settings.Database
{
	public partial class EditDeviceForm : TelverenMenuForm
	{
		/// <summary>
		/// When true, saving is refused while the device's department text is empty.
		/// </summary>
		public static bool ForceDepartment = false;


		#region Base Class
		private void saveButton_Click(object sender, EventArgs e)
		{
			try
			{
				Globals.SystemEnvironment.ReportMemoryUsage();

				if (DEBUG_AUTOMATIC_TEST_MODE)
				{
					DEBUG_SetId();
				}
				Globals.ShowWait(Globals.Translator._("Daten werden gespeichert..."));
				Globals.Logger.Debug("Start Save Device");

				string errMess = null;

				// Template devices skip the check entirely; for other devices, one specific
				// exception message is translated and shown as is, and any other exception becomes
				// a generic database error.
				if (!isSmartMenuTemplateDevice)
				{					
					try {
						Device.CheckSave();
					} catch (Exception excep) {
						try {
							if (excep.Message.Equals("Ident-Nr. unter dem Kunden bereits vorhanden!"))
								errMess = Globals.Translator.Translate(excep.Message);
							else
								errMess = Globals.Translator.Translate("Datenbankfehler");

							// Blocks the calling thread for one second on an event that is never
							// set, then closes the wait indicator, so the later error branch does
							// not close it again.
							new ManualResetEvent(false).WaitOne(1000);
							Globals.CloseWait();
							Globals.Logger.Debug(errMess);
							Globals.Logger.Debug("Stop Save Device");
						} catch (Exception exx) {
							Globals.Logger.LogException(exx);
						}						
					}
				}

				// errMess is non-null only when the check threw; otherwise the checks below run in
				// order and only the first failing one reports.
				if (errMess != null)
				{
					Popup.InformationPopup.ShowError(errMess);
				}
				else if (StringTools.IsEmpty(Device.Geraete_ID) && !isSmartMenuTemplateDevice)
				{
					Globals.CloseWait();
					Popup.InformationPopup.ShowError(Globals.Translator.Translate("Keine Ident-Nr. gesetzt!"));
					telverenList.SelectedItem = CodeTextBox;
				}
				else if (Device.RuleSet == null)
				{
					Globals.CloseWait();
					Popup.InformationPopup.ShowError(Globals.Translator.Translate("Keine Norm angegeben!"));
					telverenList.SelectedItem = RuleSetItem;
				}
				else if (Device.ProtectionClass == null)
				{
					Globals.CloseWait();
					Popup.InformationPopup.ShowError(Globals.Translator.Translate("Keine Schutzklasse angegeben!"));
					telverenList.SelectedItem = ProtectionClassItem;
				}
				else if (Device.TestRun == null)
				{
					Globals.CloseWait();
					Popup.InformationPopup.ShowError(Globals.Translator.Translate("Kein Prüfablauf definiert!"));
					telverenList.SelectedItem = TestRunItem;
				}
				else if (Device.Geraete_Pruefintervall > 120)
				{
					Globals.CloseWait();					
					Popup.InformationPopup.ShowError(Globals.Translator.Translate("Prüfintervall ist zu groß!"));
					telverenList.SelectedItem = Pruefintervall;
				}
				else if (ForceDepartment && StringTools.IsEmpty(Device.Geraete_Abteilung))
				{
					Globals.CloseWait();
					Popup.InformationPopup.ShowError(Globals.Translator.Translate("Keine Abteilung gesetzt!"));
					telverenList.SelectedItem = DepartmentsTextBox;
				}
				else if (isSmartMenuTemplateDevice && !Device.isSmartMenuTemplateDevice()){
					Globals.CloseWait();
					Popup.InformationPopup.ShowError(Globals.Translator.Translate("Es wurde keine Gerätevorlagentaste gewählt"));
				}
				else if (Device.BitMask.HasUaSchw &&
					Device.ActiveThresholdList.UA_gw_544_ac <= 5 &&
					Device.ActiveThresholdList.UA_gw_544_ac != null &&
					Device.ActiveThresholdList.UA_gw_544_dc <= 5 &&
					Device.ActiveThresholdList.UA_gw_544_dc != null)
				{
					Globals.CloseWait();
					Popup.InformationPopup.ShowError(Globals.Translator.Translate(
						"Bitte stellen Sie die Grenzwerte für die Ua-Schweiss-Prüfung ein!"));
				}
				else if ((Device.BitMask.HasEvMode2_1Ph_Typ1 || Device.BitMask.HasEvMode2_1Ph_Typ2 || Device.BitMask.HasEvMode2_3Ph_Typ2) &&
					(Device.ActiveThresholdList.Ev_gw_Imax_AC_Mains_Plug <= 2 && Device.ActiveThresholdList.Ev_gw_Imax_AC_Mains_Plug != null ||
					Device.ActiveThresholdList.Ev_gw_Imax_AC_Car_Plug <= 2 && Device.ActiveThresholdList.Ev_gw_Imax_AC_Car_Plug != null))
				{
					Globals.CloseWait();
					Popup.InformationPopup.ShowError(Globals.Translator.Translate(
						"Bitte stellen Sie die Grenzwerte für das Ladekabel (Netzstecker und Ladestecker) ein!"));
				}
				else if ((Device.BitMask.HasEvMode3_1Ph_2Typ1 || Device.BitMask.HasEvMode3_1Ph_2Typ2 || Device.BitMask.HasEvMode3_3Ph_2Typ2) &&
					(Device.ActiveThresholdList.Ev_gw_Imax_AC <= 2 && Device.ActiveThresholdList.Ev_gw_Imax_AC != null))
				{
					Globals.CloseWait();
					Popup.InformationPopup.ShowError(Globals.Translator.Translate(
						"Bitte stellen Sie die Grenzwerte für das Ladekabel ein!"));
				}
				else
				{
					// With no department text, the department is re-resolved by its current name
					// under the customer; with differing text, the device moves to the department
					// named by the text, created if needed, and id and text are copied back from
					// it.
					if (Device.Department != null)
					{
						if (Device.Geraete_Abteilung == null)
						{
							Device.Department = Department.GetOrCreate(Device.Customer, Device.Department.Name);
							Device.DepartmentId = (int)Device.Department.Id;
							Device.Geraete_Abteilung = Device.Department.Name;
						}
						else if (!Device.Geraete_Abteilung.Equals(Device.Department.Name))
						{
							// Removes the device from the cached device lists that other open
							// forms hold for the old department.
							if (AutoTestForm.Instance != null)
							{
								if (AutoTestForm.Instance.Department != null)
									AutoTestForm.Instance.Department._Devices.Remove(Device);
							}
							if (ManageDatabase.Instance != null)
							{
								if (ManageDatabase.Instance.Department != null)
									ManageDatabase.Instance.Department._Devices.Remove(Device);
							}
							if (SelectDeviceForm.Instance != null)
							{
								if (SelectDeviceForm.Instance.Department != null)
									SelectDeviceForm.Instance.Department._Devices.Remove(Device);
							}
							Device.Department = Department.GetOrCreate(Device.Customer, Device.Geraete_Abteilung);
							Device.DepartmentId = (int)Device.Department.Id;
							Device.Geraete_Abteilung = Device.Department.Name;
						}
					}

					try {
						// Pruefablauf_ok of 0 with a positive interval gives test date plus
						// interval months (now if no test date), e.g. interval 12 gives the same
						// day one year later; an interval of 0 or less gives two years before
						// DateTime.MaxValue; any other result, or no last result, makes the test
						// date itself (or now) the next date.
						if (Device.LastTestResult != null)
						{
							if (Device.LastTestResult.Pruefablauf_ok == 0)
							{
								if (Device.Geraete_Pruefintervall > 0)
									Device.Geraete_Datum_Naechste_Pruefung = Device.Geraete_Pruefdatum.HasValue ? Device.Geraete_Pruefdatum.Value.AddMonths(Device.Geraete_Pruefintervall) : DateTime.Now;
								else
									Device.Geraete_Datum_Naechste_Pruefung = DateTime.MaxValue.AddYears(-2);
							}
							else {
								Device.Geraete_Datum_Naechste_Pruefung = Device.Geraete_Pruefdatum.HasValue ? Device.Geraete_Pruefdatum.Value : DateTime.Now;
							}
						}
						else {
							Device.Geraete_Datum_Naechste_Pruefung = Device.Geraete_Pruefdatum.HasValue ? Device.Geraete_Pruefdatum.Value : DateTime.Now;
						}
						// Both bit masks are applied before anything is written, and the test run
						// is saved before the device that refers to it.
						Device.BitMask.Apply();
						Device.TestRun.TestBitMask.Apply();
						Device.TestRun.Save();
						Device.Save();
						
						// After saving, the form items and test run are reloaded, and the device
						// is refreshed only if it still reports unsaved changes.
						RefreshItems();
						Device.TestRun.Refresh();
						TestRunItem.Refresh();
						if (Device.IsDirty) Device.Refresh();

						// Each other form that is open receives the saved device; the auto test
						// form is also told via setNewAppDB(false) before its device is set.
						if (ManageDatabase.Instance != null)
						{							
							ManageDatabase.Instance.Device = Device;
						}

						if (AutoTestForm.Instance != null)
						{
							AutoTestForm.Instance.setNewAppDB(false);
							AutoTestForm.Instance.Device = Device;
						}

						if (SelectDeviceForm.Instance != null)
						{
							SelectDeviceForm.Instance.Device = Device;
						}

						Updater.checkIntegrityOfAppDb(true);
					}
					catch (Exception exc) {
						// The message depends on whether the configured database folder names an
						// SD card or USB stick whose drive is absent; otherwise a generic data
						// error is shown.
						try {
							Globals.CloseWait();
							Globals.Logger.LogException(exc);
							// SD or USB is not found!
							if (Program.AppDbNeedsSDCard() && !Runtime.HasSDCardDrive() && 
								(SystemData.Active.DBStandardFolder.Equals("SD-Karte") || SystemData.Active.DBStandardFolder.Contains("SDCARD")))
							{
								Popup.InformationPopup.ShowError(Globals.Translator._("Fehler beim Abspeichern! Die SD-Karte ist nicht gesteckt."));
							}
							else if (Program.AppDbNeedsUsbStick() && !Runtime.HasUsbStickDrive() &&
								(SystemData.Active.DBStandardFolder.Equals("USB-Stick") || SystemData.Active.DBStandardFolder.Contains("Hard Disk")))
							{
								Popup.InformationPopup.ShowError(Globals.Translator._("Fehler beim Abspeichern! Der USB-Stick ist nicht gesteckt."));
							}
							else
								Popup.InformationPopup.ShowError(Globals.Translator._("Datenfehler! Fehler beim Abspeichern."));

							// A device made active only for this edit is deactivated again when
							// saving failed.
							if (tempActDev) Device.ActiveDevice = null;
						} catch (Exception ex) {
							Globals.Logger.LogException(ex);
						}
					}
					finally {
						// Runs after success and failure alike, so the form always pops and the
						// temporary and smart-menu state is always reset once validation has
						// passed.
						new ManualResetEvent(false).WaitOne(1000);

						tempActDev = false;
						tempActiveDevice = null;
						Globals.CloseWait();

						isSmartMenuTemplateDevice = false;
						smShowThisDeviceOnly = false;

						Globals.Logger.Debug("Stop Save Device");
						Pop();
					}
				}

			}
			catch (Exception exc) {
				Globals.Logger.LogException(exc);
			}
		}

		private void backButton_Click(object sender, EventArgs e)
		{
			try
			{
				// Restores the active device that was swapped out for this edit, then refreshes
				// the device.
				if (tempActDev) Device.ActiveDevice = tempActiveDevice;
				tempActiveDevice = null;
				tempActDev = false;
				Device.Refresh();

				isSmartMenuTemplateDevice = false;
				smShowThisDeviceOnly = false;
			} catch (Exception exc)
			{
				Globals.Logger.LogException(exc);
			}
			// Outside the try, so the form is popped even if restoring the state throws.
			Pop();
		}
		#endregion

		#region Viev Test
		private void editViewTestButton_Click(object sender, EventArgs e)
		{
			try
			{
				// The form is switched to first, then its instance is given the device; isUserDB
				// is true only when the device's data manager is named "user".
				SwitchTo("EditDeviceQuestionsForm", true);
				EditDeviceQuestionsForm.Instance.isUserDB = Device.DataManager.Name.Equals("user");
				EditDeviceQuestionsForm.Instance.Device = Device;
			}
			catch (Exception exc)
			{
				Globals.Logger.LogException(exc);
			}
		}

		private void ViewTestItemValueChanged(object sender, EventArgs e)
		{
			try
			{
				RefreshButtons();
			}
			catch (Exception exc)
			{
				Globals.Logger.LogException(exc);
			}
		}

		#endregion

		private void testRunButton_Click(object sender, EventArgs e)
		{
			try
			{
				// The bit mask form edits the device's own bit mask object directly, given the
				// device's rule set, protection class and active thresholds, with no test run
				// attached.
				var form = (EditTestBitMaskForm)TelverenForm.RegisteredForms["EditTestBitMaskForm"].Form;
				form.isDeviceList = true;
				form.BitMask = Device.BitMask;
				form.BitMask.RuleSet = Device.RuleSet;
				form.BitMask.ProtectionClass = Device.ProtectionClass;
				form.BitMask.Thresholds = Device.ActiveThresholdList;
				form.TestRun = null;
				SwitchTo("EditTestBitMaskForm", true);
			}
			catch (Exception exc)
			{
				Globals.Logger.LogException(exc);
			}
		}

		private void optionalDeviceRowsButton_Click(object sender, EventArgs e)
		{
			try
			{
				// The list is rebuilt before the buttons so the buttons reflect the new set of
				// rows.
				ShowAllOptions = !ShowAllOptions;

				RefreshList();
				RefreshButtons();
			}
			catch (Exception exc)
			{
				Globals.Logger.LogException(exc);
			}
		}

		public void thresholdLabel_Click(object sender, EventArgs e)
		{
			try
			{
				// Thresholds can only be edited once a test run is chosen and the active user's
				// role allows threshold settings.
				if (TestRunItem.Value != null)
				{
					if (User.ActiveUser.Role.AccessThresholdSettings)
					{
						ThresholdList tempDeviceList = Device.ThresholdList;
						var form = (ThresholdForm)TelverenForm.RegisteredForms["ThresholdForm"].Form;
						// Deleting drops the device-specific threshold list and resets the label
						// to the current threshold state text.
						form.OnDelete += (object o, EventArgs eventArgs) => {
							try
							{
								Device.ThresholdList = null;
								Threshold.Text = ThresholdState;
							}
							catch (Exception excep)
							{
								Globals.Logger.LogException(excep);
							}
						   };
						form.OnSave += (object o, EventArgs eventArgs) =>
						{
							try
							{
								Device.ThresholdList = form.WorkingList;
								RefreshItems();
							}
							catch (Exception exception)
							{
								Globals.Logger.LogException(exception);
							}
						};
						// The list activated here decides what the working list starts from: the
						// device's own list first, then the test run's list, then the defaults.
						if (Device.ThresholdList != null)
						{
							Device.ThresholdList.Activate();
						}
						else if (((TestRun)TestRunItem.Value).ThresholdList != null)
						{
							((TestRun)TestRunItem.Value).ThresholdList.Activate();
						}
						else
						{
							ThresholdList.ResetToDefault();
						}
						// InitFromCurrentSetting fills the new working list from whatever was
						// activated above.
						form.WorkingList = ThresholdList.Create();
						form.WorkingList.InitFromCurrentSetting();

						form.ListName = null;
						// Without a PRCD procedure, the allowed PRCD currents fall back to 10, 30,
						// 100 and 300.
						form.PRCDCurrentAllowedValues = Device.TestRun.TestBitMask.PrcdProcedure == null ?
							new List<float>() { 10, 30, 100, 300 } : Device.TestRun.TestBitMask.PrcdProcedure.PRCDAllowedCurrents;
						form.Device = Device;
						form.RuleSet = Device.RuleSet;
						form.ProtectionClass = Device.ProtectionClass;
						form.Procedures = Device.TestRun.TestBitMask.AutoTestProcedures.Select(t => t.Procedure).ToList();
						// The form may save and delete but not write, and shows a save dialog.
						form.ShowSaveDialog = true;
						form.AllowWrite = false;
						form.AllowSave = true;
						form.AllowDelete = true;

						SwitchTo("ThresholdForm", true);
					}
					else
					{
						Popup.InformationPopup.Show(Globals.Translator._(
							"Bitte wenden Sie sich an einen Geräteadministrator."));
					}
				}
				else
				{
					Popup.InformationPopup.Show(Globals.Translator._(
						"Bitte wählen Sie zunächst einen Prüfablauf"));
				}
			}
			catch (Exception exc)
			{
				Globals.Logger.LogException(exc);
			}
		}
	}
}
