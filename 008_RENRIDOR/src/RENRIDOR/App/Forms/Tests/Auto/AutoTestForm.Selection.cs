/*
 * Keeps a chained selection of customer, department and device for the automatic test screen,
 * mirrors it into Program's active objects, the list rows and the saved last-used settings, and
 * starts an automatic test for the chosen device. Setting Customer clears department and device
 * when the customer changes. Setting Device can switch Customer and Department to the device's
 * own, and both setters rebuild the device lists of the EmptyEntry and AllEntry departments.
 * PerformSwitch must build the list items before the setters run, because the setters dereference
 * those items. Refresh then enables rows and relabels buttons for the selected row, and
 * startButton_Click checks storage, norm, test run and limits before running AutoTest.
 */
using Telveren;
using Telveren.Core.Data;
using Telveren.Core.Extensions;
using static Telveren.Globals;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Input;
using Telveren.Gui.Forms.Popup;
using RENRIDOR.App.Forms.Settings.Database;
using RENRIDOR.Core;
using RENRIDOR.Core.Application.Procedure;
using RENRIDOR.Core.Gui.Controls;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.App;
using RENRIDOR.Core.Model.UserDB;
using System;
using System.Linq;

namespace RENRIDOR.App.Forms.Tests.Auto
{
	public partial class AutoTestForm : TelverenMenuForm
	{
		/// <summary>
		/// Reads the selection from the customer row, so it yields null until PerformSwitch has
		/// created CustomerItem.
		/// </summary>
		public Customer Customer
		{
			get
			{
				return CustomerItem == null ? null : CustomerItem.ActiveItem;
			}
			set
			{
                // Return early when the same customer is set again, so choosing the current
                // customer keeps the department, the device and the overdue timestamp. The match
                // is on Kunden_Index and Kunden_Name, not on reference.
                if (value != null && CustomerItem.ActiveItem != null && value.Kunden_Index == CustomerItem.ActiveItem.Kunden_Index && value.Kunden_Name == CustomerItem.ActiveItem.Kunden_Name)
				    return;

				// A reference comparison, reached only after the early return above. Any other
				// customer, or null replacing a set customer, clears department and device.
				// Clearing the device also clears the previous device's results through the Device
				// setter.
				if (value != CustomerItem.ActiveItem)
				{
					Department = null;
					Device = null;
                    // Clearing the flag lets Refresh restamp overdueTimestamp with the current
                    // time.
                    overdueTimestampNoUpdate = false;
				}
				// Relations are resolved once per object, guarded by the Resolved flag. An already
				// resolved customer is not refreshed here.
				if (value != null && !value.Resolved)
				{
					value.ResolveRelations();
					value.Refresh();
				}

				// EmptyEntry und AllEntry
				Program.ActiveCustomer = value;
				if (value != null)
				{
					try
					{
						// The EmptyEntry department gets the customer's devices that have no
						// department, and AllEntry gets every device of the customer.
						Department.EmptyEntry.Devices = (from d in value.Devices
													 where d.Department == null
													 select d).ToList();
						Department.AllEntry.Devices = value.Devices;
					}
					catch (Exception ex)
					{
						// Die Datenbankdatei ist beschädigt.
						try
						{
							// Any failure while building these lists shows the error and wipes the
							// selection. Setting value to null makes the assignments below store
							// no customer and clear LastCustomerIndex.
							InformationPopup.ShowError(Translator._("Die Datenbankdatei ist beschädigt."));
							Logger.LogException(ex);
							Program.ActiveCustomer = null;

							Department = null;
							Device = null;
							value = null;
							DeviceItem1.ActiveItem = null;
							DeviceItem2.ActiveItem = null;

							LastTestItem.ActiveItem = null;
							NextTestItem.ActiveItem = null;
							TestRunItem.ActiveItem = null;
							RemarkItem.ActiveItem = null;
						}
						catch (Exception ex2) { Logger.LogException(ex2); }
					}
				}

				// The info row shows the same customer through its InfoStr column.
				CustomerItem.ActiveItem = value;
				CustomerInfoItem.ActiveItem = value;
				// letzten Kunden schreiben
				Config.SetSetting("LastCustomerIndex", value == null ? null : value.Kunden_Index.ToString());
			}
		}

		public Department Department
		{
			get
			{
				return DepartmentItem == null ? null : DepartmentItem.ActiveItem;
			}
			set
			{
				// A department is only refreshed when unresolved, and ResolveRelations is not
				// called for it.
				if (value != null && !value.Resolved)
				{
					value.Refresh();
				}

				Program.ActiveDepartment = value;
				// With an active customer, the device is cleared on every assignment, even of the
				// same department. Without one, it is cleared only when the department actually
				// changes.
				if (Program.ActiveCustomer != null)
				{
					Program.ActiveCustomer.ActiveDepartment = value;
					Device = null;
					CustomerInfoItem.Refresh();
				}
				else
				{
					if (value != DepartmentItem.ActiveItem)
					{
						Device = null;
					}
				}
				DepartmentItem.ActiveItem = value;
				// The AllEntry and EmptyEntry departments are never saved as the last department.
				// Assigning null clears LastDepartmentId.
				if (Department.AllEntry != value && Department.EmptyEntry != value)
				{
					// letzte Abteilung schreiben
					Config.SetSetting("LastDepartmentId", value == null ? null : value.Id.ToString());
				}
			}
		}

		public Device Device
		{
			get
			{
				return _Device;
			}
			set
			{
				// The previous device's results are cleared when it is replaced by null or by a
				// device with a different Geraete_Index. Reassigning the same index keeps them.
				if (_Device != null)
					if (value == null || _Device.Geraete_Index != value.Geraete_Index)
						_Device.ClearResults();

				_Device = value;

				// The check compares against the department currently shown. It also fires when
				// AllEntry or EmptyEntry is shown, so picking a device there switches customer and
				// department to the device's own.
				if (value != null && value.Department != Department)
				{
					Customer = value.Customer;
					Department = value.Department;
				}

				// Assigned again because setting Department above runs Device = null when a
				// customer is active, which resets _Device.
				_Device = value;
				try
				{
					// Both device lists are rebuilt from the current customer on every device
					// change. If that fails, both are set to null.
					if (Customer != null)
					{
						Department.EmptyEntry.Devices = (from d in Customer.Devices
													 where d.Department == null
													 select d).ToList();
						Department.AllEntry.Devices = Customer.Devices;
					}
					Program.ActiveDevice = value;
				}
				catch (Exception ex2)
				{
					try
					{
						Logger.LogException(ex2);
						Department.EmptyEntry.Devices = null;
						Department.AllEntry.Devices = null;
					}
					catch (Exception ex) { Logger.LogException(ex); }
				}

				DeviceItem1.ActiveItem = value;
				DeviceItem2.ActiveItem = value;

				LastTestItem.ActiveItem = value;
				NextTestItem.ActiveItem = value;
				// The test run row shows the device's TestRun object rather than the device
				// itself.
				TestRunItem.ActiveItem = (value == null ? null : value.TestRun);
				RemarkItem.ActiveItem = value;

				// The last-test row is collapsed on each device change, then CheckLastTestItem
				// decides whether it can be expanded again.
				collapseLastTest();
				CheckLastTestItem();

				// letztes Geraet schreiben
				Config.SetSetting("LastDeviceIndex", value == null ? null : value.Geraete_Index.ToString());
			}
		}

		/// <summary>
		/// The last-test row gets the toggleLastTest click handler only for a device that has a
		/// Geraete_Pruefdatum. Otherwise the handler is removed. The row is refreshed in every
		/// branch so the change shows.
		/// </summary>
		private void CheckLastTestItem()
        {
			if (Device == null)
			{
				LastTestItem.ClickEvent = null;
				LastTestItem.Refresh();
			}
			// If no date is available there is no previous test performed yet
			else if (!Device.Geraete_Pruefdatum.HasValue)
            {
				LastTestItem.ClickEvent = null;
				LastTestItem.Refresh();
			}
            else
            {
				LastTestItem.ClickEvent = new EventHandler(toggleLastTest);
				LastTestItem.Refresh();
			}
        }

		private void PerformSwitch()
		{
			try
			{
				Logger.Debug("AutoTestForm: PerformSwitch Start");

				// Drawing stays suspended while the rows are recreated and is resumed only after
				// the full refresh.
				telverenList.SuspendDrawing();
				telverenList.Clear();
				Current.ClearFormStack();
				object selectedObject = telverenList.SelectedObject;
				// Every row is built from Program's active objects rather than from this form's
				// properties, so the selection survives a rebuild.
				DatabaseItem = new DatabaseListItem<IDatabase>(telverenList, "Datenbank", Program.AppDb, new EventHandler(changeDb), null, false);
				CustomerItem = new DatabaseListItem<Customer>(telverenList, "Kunde", Program.ActiveCustomer, new EventHandler(selectCustomer), null, false);
				DepartmentItem = new DatabaseListItem<Department>(telverenList, "Abteilung", Program.ActiveDepartment, new EventHandler(selectDepartment), null, false);
				// Two rows show the same device, one by Geraete_ID and one by
				// Geraete_Bezeichnung_Not_Null, each with its own select handler.
				DeviceItem1 = new DatabaseListItem<Device>(telverenList, "Ident-Nr.", Program.ActiveDevice, new EventHandler(selectDeviceByCode), "Geraete_ID", true);
				DeviceItem2 = new DatabaseListItem<Device>(telverenList, "Bezeichnung", Program.ActiveDevice, new EventHandler(selectDeviceByName), "Geraete_Bezeichnung_Not_Null", false);
				CustomerInfoItem = new DatabaseListItem<Customer>(telverenList, "Anzahl", Program.ActiveCustomer, null, "InfoStr", false);
				OverdueItem = new TelverenListText(telverenList, Translator._("Überfällige Geräte"), null, new EventHandler(OverdueClick), true);
				TestRunItem = new DatabaseListItem<TestRun>(telverenList, "Prüfablauf", (Program.ActiveDevice == null ? null : Program.ActiveDevice.TestRun), null, "Name", false);
				NextTestItem = new DatabaseListItem<Device>(telverenList, "Nächste Prüfung", Program.ActiveDevice, null, "NextTestStr", false);
				LastTestItem = new DatabaseListItem<Device>(telverenList, "Letzte Prüfung", Program.ActiveDevice, null, "LastTestStr", false);
				RemarkItem = new DatabaseListItem<Device>(telverenList, "Bemerkung", Program.ActiveDevice, null, "Geraete_Bemerkung", false);

				CheckLastTestItem();
				collapseLastTest();

				// The order of AddItem calls sets the display order, with a spacer between the
				// test run row and the next-test row.
				telverenList.AddItem(DatabaseItem, false);
				telverenList.AddItem(CustomerItem, false);
				telverenList.AddItem(DepartmentItem, false);
				telverenList.AddItem(CustomerInfoItem, false);
				telverenList.AddItem(OverdueItem, false);
				telverenList.AddItem(DeviceItem1, false);
				telverenList.AddItem(DeviceItem2, false);
				telverenList.AddItem(TestRunItem, false);
				telverenList.AddSpacer(false);
				telverenList.AddItem(NextTestItem, false);
				telverenList.AddItem(LastTestItem, false);
				telverenList.AddItem(RemarkItem, false);
				telverenList.FullRefresh();
				telverenList.SelectedObject = selectedObject;
				telverenList.ResumeDrawing();

				Logger.Debug("AutoTestForm: PerformSwitch Ende");
			}
			catch (Exception ex) { Logger.LogException(ex); }
		}

		private void OverdueClick(object sender, EventArgs e)
		{
			try
			{
                var lastError = DateTime.MinValue;
                // Devices with a next due date come first, earliest first. Devices without one get
                // key 1 and sort last, all sharing overdueTimestamp as their second key. For
                // example, an early due date, a later due date and none give that same order.
                var devices = this.Devices
                    .OrderBy(d => d.Geraete_Datum_Naechste_Pruefung.HasValue ? 0 : 1)
                    .ThenBy(d => d.Geraete_Datum_Naechste_Pruefung.HasValue ? d.Geraete_Datum_Naechste_Pruefung.Value : overdueTimestamp).ToList();

				// A picked device sets its customer first and then the device, and keeps the
				// overdue row selected. Cancelling with null only refreshes.
				KeyboardForm.GetValue<Device>(device =>
				{
					try
					{
                        // Logs the thread that runs the callback.
                        System.Threading.Thread t = System.Threading.Thread.CurrentThread;
                        Logger.Debug(string.Format("{0} AutoTestForm2 thread information ", t.Name) + string.Format("   Background: {0} ", t.IsBackground) + string.Format("   Thread ID: {0} ", t.ManagedThreadId));

                        Logger.Debug(Name + "Thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId);

						if (device != null)
						{
							Customer = device.Customer;
							Device = device;
							telverenList.SelectedItem = OverdueItem;
						}
						else Refresh();
					}
					catch (Exception ex) { Logger.LogException(ex); }
				}
				, "Überfällige Geräte", overdueTimestamp.Date.ToString(Translator.DateFormat)
                , null, null, devices, false, false, true, "OverdueStr", true, (s, t) =>
                {
					// Returns true only if at least 1000 ms have passed since the previous call.
					// lastError is reset on every call, even one that returns false. For example,
					// calls at 0, 400 and 1500 ms return true, false and true, because the first
					// call compares against DateTime.MinValue. Calls every 500 ms after the first
					// keep returning false.
					try
					{
                        bool result = DateTime.Now.Subtract(lastError).TotalMilliseconds >= 1000;
                        lastError = DateTime.Now;
                        return result;
                    }
					catch (Exception ex) { Logger.LogException(ex); return false; }
				}
				, "SortOverDueStr", false,
				true, true);
			}
			catch (Exception ex)
			{
				// If the picker fails, the device and its detail rows are cleared and the form
				// refreshed.
				try
				{
					Logger.LogException(ex);
					Device = null;
					DeviceItem1.ActiveItem = null;
					DeviceItem2.ActiveItem = null;

					LastTestItem.ActiveItem = null;
					NextTestItem.ActiveItem = null;
					TestRunItem.ActiveItem = null;
					RemarkItem.ActiveItem = null;
					Refresh();
				}
				catch (Exception ex2) { Logger.LogException(ex2); }
			}
		}

		public override void Refresh()
		{
			// Without a database, customer, department and device are cleared, but only where
			// their rows exist, since the setters dereference them.
			if (Program.AppDb == null)
			{
				if (CustomerItem != null)
					Customer = null;
				if (DepartmentItem != null)
					Department = null;
				if (DeviceItem1 != null)
					Device = null;
			}
			// A built DatabaseItem is taken to mean all rows exist. Department and device rows
			// need a customer, and the test run and remark rows need a device.
			if (DatabaseItem != null)
			{
				DatabaseItem.Refresh();
				DatabaseItem.Enabled = true;
				CustomerItem.Enabled = !(Program.AppDb == null);
				DepartmentItem.Enabled = (Customer != null);
				DeviceItem1.Enabled = (Customer != null);
				DeviceItem2.Enabled = (Customer != null);
				TestRunItem.Enabled = !(Device == null);
				RemarkItem.Enabled = !(Device == null);
			}
			startButton.Visible = (Device != null);
			startButton.Refresh();
			// Button visibility and labels follow the selected row. Without a database and without
			// a selection, the list selection is dropped and only New stays shown.
			if (SelectedItem == null && Program.AppDb == null)
			{
				if (telverenList.SelectedItem != null) telverenList.SelectedItem = null;
				newButton.Visible = true;
			}
			else if (SelectedItem == DatabaseItem)
			{
				newButton.Visible = true;
				try
				{
					if (DatabaseItem != null)
					{
						editButton.Visible = !(DatabaseItem.ActiveItem == null);
						copyButton.Visible = !(DatabaseItem.ActiveItem == null);
					}
				}
				catch (Exception ex)
				{
					Logger.LogException(ex);
				}
				// On the database row, the edit and copy buttons are relabelled to "Prüfen" and
				// "Schließen".
				editButton.Text = "Prüfen";
				editButton.Refresh();
				copyButton.Text = "Schließen";
				copyButton.Refresh();
			}
			else if (SelectedItem == CustomerItem)
			{
				newButton.Visible = !(Program.AppManager == null);
				editButton.Visible = (Customer != null);
				editButton.Text = "Ändern";
				editButton.Refresh();
				copyButton.Visible = (Customer != null);
				copyButton.Text = "Kopier.";
				copyButton.Refresh();
			}
			else if (SelectedItem == DepartmentItem)
			{
				newButton.Visible = (Customer != null);
				// A department can be edited only if its MayChange flag is set, and it offers no
				// copy button.
				editButton.Visible = (Department != null && Department.MayChange);
				editButton.Text = "Ändern";
				editButton.Refresh();
				copyButton.Visible = false;
			}
			else if (SelectedItem == DeviceItem1 || SelectedItem == DeviceItem2 || SelectedItem == OverdueItem)
			{
				newButton.Visible = (Customer != null);
				editButton.Visible = (Device != null);
				editButton.Text = "Ändern";
				editButton.Refresh();
				copyButton.Visible = (Device != null);
				copyButton.Text = "Kopier.";
				copyButton.Refresh();
			}
			else
			{
				newButton.Visible = false;
				editButton.Visible = false;
				copyButton.Visible = false;
			}
			if (OverdueItem != null)
            {
                // The overdue count covers devices whose next due date is set and strictly earlier
                // than overdueTimestamp. For example, with a timestamp of today at 10:00, a device
                // due yesterday is counted and one due exactly today at 10:00 is not. The
                // timestamp moves to now unless overdueTimestampNoUpdate is set.
                if (!overdueTimestampNoUpdate) overdueTimestamp = DateTime.Now;
				OverdueItem.ValueLabel.Text = (from d in Devices
											   where d.Geraete_Datum_Naechste_Pruefung != null && overdueTimestamp > d.Geraete_Datum_Naechste_Pruefung
											   select d).Count<Device>().ToString();
			}
			base.Refresh();
		}

		private void backButton_Click(object sender, EventArgs e)
		{
			try
			{
				// With forms on the stack, the list is rebuilt in place. Otherwise the form
				// returns to MainMenu.
				if (formStack.Count > 0)
				{
					PerformSwitch();
				}
				else
				{
					SwitchTo("MainMenu", false, false);
				}
			}
			catch (Exception ex) { Logger.LogException(ex); }
		}

		private void telverenList_SelectedItemChanged(object sender, EventArgs e)
		{
			try
			{
				// Every change of the selected row reruns Refresh, so the buttons track the
				// selection.
				Refresh();
			}
			catch (Exception ex) { Logger.LogException(ex); }
		}

		private void startButton_Click(object sender, EventArgs e)
		{
			try
			{
				// falls in Datenbank Änderungen vorhanden wurden (Prüfablauf..)
				if (Device != null)
					Device.Refresh();

				// The device is refreshed first so that database changes, such as a changed test
				// run, are seen by the checks below.
				Device device = Device;
				if (device != null)
				{
					if (!device.Resolved)
						device.ResolveRelations();

					// gibt es noch eine SD Karte
					if (TelverenForm.HasSdCard == false &&
						(Core.Model.UserDB.SystemData.Active.DBStandardFolder.Equals("SD-Karte") ||
						Core.Model.UserDB.SystemData.Active.DBStandardFolder.Contains("SDCARD")) &&
						!Globals.SimulateCeNotWorkingAtPC && !Globals.SimulateCe)
					{
						InformationPopup.ShowError(Translator._("Achtung! Keine SD-Karte gesteckt! Bitte SD-Karte stecken!"));
					}
					// gibt es noch einen USB-Stick
					else if (TelverenForm.HasUsb == false &&
							(Core.Model.UserDB.SystemData.Active.DBStandardFolder.Equals("USB-Stick") ||
							Core.Model.UserDB.SystemData.Active.DBStandardFolder.Equals(@"Hard Disk")) &&
							!Globals.SimulateCe)
					{
						InformationPopup.ShowError(Translator._("Achtung! Kein USB-Stick gesteckt! Bitte USB-Stick stecken!"));
					}
					else if (device.RuleSet == null || device.ProtectionClass == null)
					{
						InformationPopup.Show(Translator._("Hinweis"), Translator._("Norm oder Schutzklasse nicht gesetzt. Bitte ändern Sie die Geräteeigenschaften."));
					}
					else if (device.Geraete_Pruefablauf == 0L)
					{
						InformationPopup.Show(Translator._("Hinweis"), Translator._("Für dieses Gerät ist kein Prüfablauf vorhanden. Bitte wählen Sie den Prüfablauf aus."));
					}
					else if (device.TestRun == null)
					{
						InformationPopup.Show(Translator._("Hinweis"), Translator._("Für dieses Gerät ist kein Prüfablauf vorhanden. Bitte wählen Sie den Prüfablauf aus."));
					}
					else if (device.RuleSet.IsVDE_0544 && !Config.WeldingCard)
					{
						InformationPopup.Show(Translator._("Hinweis"), Translator._("Dieses Prüfgerät unterstützt keine Prüfverfahren gemäß VDE 0544-4 | EN 60974-4."));
					}
					else if (device.TestRun.TestBitMask.HasUaSchw && device.ActiveThresholdList.UA_gw_544_ac <= 5d && device.ActiveThresholdList.UA_gw_544_dc <= 5d)
					{
						// Please set limits for the closed circuit voltage test
						InformationPopup.ShowError(Translator.Translate("Bitte stellen Sie die Grenzwerte für die Ua-Schweiss-Prüfung ein!"));
					}
					else if ((device.TestRun.TestBitMask.HasEvMode2_1Ph_Typ1 || device.TestRun.TestBitMask.HasEvMode2_1Ph_Typ2 || device.TestRun.TestBitMask.HasEvMode2_3Ph_Typ2) &&
						(device.ActiveThresholdList.Ev_gw_Imax_AC_Mains_Plug <= 2d || device.ActiveThresholdList.Ev_gw_Imax_AC_Car_Plug <= 2d))
					{
						// Please set limits for the charging wire (mains connector and charging connector)
						InformationPopup.ShowError(Translator.Translate("Bitte stellen Sie die Grenzwerte für das Ladekabel (Netzstecker und Ladestecker) ein!"));
					}
                    else if ((device.TestRun.TestBitMask.HasEvMode3_1Ph_2Typ1 || device.TestRun.TestBitMask.HasEvMode3_1Ph_2Typ2 || device.TestRun.TestBitMask.HasEvMode3_3Ph_2Typ2) &&
                        device.ActiveThresholdList.Ev_gw_Imax_AC <= 2d)
					{
						// Please set limits for the charging wire.
						InformationPopup.ShowError(Translator.Translate("Bitte stellen Sie die Grenzwerte für das Ladekabel ein!"));
					}
					else
					{
						try
						{
							// A device without view questions gets a list copied from
							// ViewQuestion.Standard. If that fails, a database error is shown and
							// no test starts.
							if (device.ViewQuestions.Count == 0)
							{
								device.ViewQuestions = ViewQuestion.Standard.ToList<ViewQuestion>();
							}
						}
						catch (Exception ex)
						{
							try
							{
								Logger.LogException(ex);
								InformationPopup.ShowError(Translator._("Datenbankfehler"));
								return;
							}
							catch (Exception ex2)
							{
								Logger.LogException(ex2);
							}
						}
						// Skip the repeat prompt only when the last test date is today and the
						// next due date equals that date plus the test interval in months. For
						// example, tested today with a 12 month interval and next due in exactly
						// 12 months. Compare by date, so a test earlier today still counts. The
						// next due date is read only when it is set.
						if (device.Geraete_Pruefdatum.HasValue && device.Geraete_Pruefdatum.Value.Date.ToString() == DateTime.Now.Date.ToString() && device.Geraete_Datum_Naechste_Pruefung.HasValue && device.Geraete_Datum_Naechste_Pruefung.Value.Date.ToString() == device.Geraete_Pruefdatum.Value.Date.AddMonths(device.Geraete_Pruefintervall).ToString())
						{
							// Answering "Nein" aborts the start.
							if (!QuestionPopup.ShowDialog(Translator._("Hinweis"), Translator._("Das Gerät wurde heute schon geprüft, möchten Sie es erneut prüfen?"), "Ja", "", "Nein"))
							{
								return;
							}
						}
						// Each auto test procedure is refreshed, the procedures are reset while
						// holding syncProcedure, and the thresholds are activated, all before
						// AutoTest is created and run.
						foreach (TestProcedure current in device.AutoTestProcedures)
						{
							current.Refresh();
						}
						lock (Procedure.syncProcedure)
						{
							Procedure.ResetProcedures();
						}
						device.ActiveThresholdList.Activate();

						// keyString is emptied and the form is pushed before the test executes.
						AutoTest autoTest = new AutoTest(this, device);
						keyString = "";
						Push();
						autoTest.Execute();
					}

				}
				else
				{
					// Reached when the start button fires with no device selected.
					Logger.Warn("Fieses Timing");
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
			}
		}
	}
}
