/*
 * Drives the cascading choice of rule set, protection class and test run in the device edit form,
 * and sets up the form each time it is shown. A rule-set change rebuilds the protection-class list
 * and asks the user to pick one. That result forces the test-run list to be rebuilt and picked,
 * and the test-run step clears the device's thresholds. Three Active flags make any handler called
 * while another runs return at once. The cached tempRuleSet, tempProtectionClass and tempTestRun
 * values decide whether a step counts as a change. Each confirmed choice is saved as a "Last…"
 * config setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Telveren.Gui.Controls;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Windows;
using Telveren.Core.Data;
using Telveren.Gui.Forms.Input;
using RENRIDOR.Core.Model.UserDB;
using System.Windows.Forms;
using RENRIDOR.Core.Helper;
using RENRIDOR.Core.Gui.Controls;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.App;

namespace RENRIDOR.App.Forms.Settings.Database
{
	public partial class EditDeviceForm : TelverenMenuForm
	{
		/// <summary>
		/// Rebuilds the test-run list in two passes. The first pass filters TestRun.AllValid by the
		/// rule set of the device behind RuleSetItem and by the protection-class flag. The second
		/// pass regroups and sorts that result by the system's sequence-display settings. If no
		/// inner branch matches, for example rule set 0751 with SK3 or a null protection class,
		/// Dictionary keeps its previous contents and only the second pass runs on it.
		/// </summary>
		public void RefreshItems()
		{
            try
            {
				// Loading stays true for the whole rebuild. The catch below does not reset it, so
				// after an exception it is cleared by the calling handler's finally block.
				Telveren.Globals.Loading = true;
				Threshold.Text = ThresholdState;

				// In each rule-set branch, a run needs the Pruefung_Ablauf flag for its protection
				// class (2097152, 4194304 or 8388608 for SK1, SK2, SK3) plus a rule-set marker.
				// The combined 0701_0702 branch accepts any of three markers. The single-rule-set
				// branches accept a subset of them. Individuell runs are always excluded. The
				// combined rule set is tested first, so it wins over the single checks.
				if (((Device)RuleSetItem.PersistentObject).RuleSet.IsVDE_0701_0702)
				{
                    if (Device != null && Device.ProtectionClass != null && Device.ProtectionClass.IsSK1)
                    {
						TestRunItem.Dictionary = TestRun.AllValid.Where(p => (p.Pruefung_Ablauf & 2097152) > 0 && ((p.Pruefung_Ablauf & 16777216) > 0 || (p.Pruefung_Ablauf_2 & 1) > 0 || (p.Pruefung_Ablauf_2 & 2) > 0) && !p.Individuell).ToList();
                    }
                    else if (Device != null && Device.ProtectionClass != null && Device.ProtectionClass.IsSK2)
                    {
						TestRunItem.Dictionary = TestRun.AllValid.Where(p => (p.Pruefung_Ablauf & 4194304) > 0 && ((p.Pruefung_Ablauf & 16777216) > 0 || (p.Pruefung_Ablauf_2 & 1) > 0 || (p.Pruefung_Ablauf_2 & 2) > 0) && !p.Individuell).ToList();
                    }
					else if (Device != null && Device.ProtectionClass != null && Device.ProtectionClass.IsSK3)
                    {
						TestRunItem.Dictionary = TestRun.AllValid.Where(p => (p.Pruefung_Ablauf & 8388608) > 0 && ((p.Pruefung_Ablauf & 16777216) > 0 || (p.Pruefung_Ablauf_2 & 1) > 0 || (p.Pruefung_Ablauf_2 & 2) > 0) && !p.Individuell).ToList();
                    }
				}
				else if (((Device)RuleSetItem.PersistentObject).RuleSet.IsVDE_0701)
				{
					if (Device != null && Device.ProtectionClass != null && Device.ProtectionClass.IsSK1)
                    {
						TestRunItem.Dictionary = TestRun.AllValid.Where(p => (p.Pruefung_Ablauf & 2097152) > 0 && ((p.Pruefung_Ablauf & 16777216) > 0 || (p.Pruefung_Ablauf_2 & 1) > 0) && !p.Individuell).ToList();
                    }
					else if (Device != null && Device.ProtectionClass != null && Device.ProtectionClass.IsSK2)
                    {
						TestRunItem.Dictionary = TestRun.AllValid.Where(p => (p.Pruefung_Ablauf & 4194304) > 0 && ((p.Pruefung_Ablauf & 16777216) > 0 || (p.Pruefung_Ablauf_2 & 1) > 0) && !p.Individuell).ToList();
                    }
					else if (Device != null && Device.ProtectionClass != null && Device.ProtectionClass.IsSK3)
                    {
						TestRunItem.Dictionary = TestRun.AllValid.Where(p => (p.Pruefung_Ablauf & 8388608) > 0 && ((p.Pruefung_Ablauf & 16777216) > 0 || (p.Pruefung_Ablauf_2 & 1) > 0) && !p.Individuell).ToList();
                    }
				}
				else if (((Device)RuleSetItem.PersistentObject).RuleSet.IsVDE_0702)
				{
					if (Device != null && Device.ProtectionClass != null && Device.ProtectionClass.IsSK1)
                    {
						TestRunItem.Dictionary = TestRun.AllValid.Where(p => (p.Pruefung_Ablauf & 2097152) > 0 && ((p.Pruefung_Ablauf & 16777216) > 0 || (p.Pruefung_Ablauf_2 & 2) > 0) && !p.Individuell).ToList();
                    }
					else if (Device != null && Device.ProtectionClass != null && Device.ProtectionClass.IsSK2)
                    {
						TestRunItem.Dictionary = TestRun.AllValid.Where(p => (p.Pruefung_Ablauf & 4194304) > 0 && ((p.Pruefung_Ablauf & 16777216) > 0 || (p.Pruefung_Ablauf_2 & 2) > 0) && !p.Individuell).ToList();
                    }
					else if (Device != null && Device.ProtectionClass != null && Device.ProtectionClass.IsSK3)
                    {
						TestRunItem.Dictionary = TestRun.AllValid.Where(p => (p.Pruefung_Ablauf & 8388608) > 0 && ((p.Pruefung_Ablauf & 16777216) > 0 || (p.Pruefung_Ablauf_2 & 2) > 0) && !p.Individuell).ToList();
                    }
				}
				else if (((Device)RuleSetItem.PersistentObject).RuleSet.IsVDE_0751)
				{
					if (Device != null && Device.ProtectionClass != null && Device.ProtectionClass.IsSK1)
                    {
						TestRunItem.Dictionary = TestRun.AllValid.Where(p => (p.Pruefung_Ablauf & 2097152) > 0 && (p.Pruefung_Ablauf & 33554432) > 0 && !p.Individuell).ToList();
                    }
					else if (Device != null && Device.ProtectionClass != null && Device.ProtectionClass.IsSK2)
                    {
						TestRunItem.Dictionary = TestRun.AllValid.Where(p => (p.Pruefung_Ablauf & 4194304) > 0 && (p.Pruefung_Ablauf & 33554432) > 0 && !p.Individuell).ToList();
                    }
				}
				else if (((Device)RuleSetItem.PersistentObject).RuleSet.IsVDE_0544)
				{
					if (Device != null && Device.ProtectionClass != null && Device.ProtectionClass.IsSK1)
                    {
						TestRunItem.Dictionary = TestRun.AllValid.Where(p => (p.Pruefung_Ablauf & 2097152) > 0 && (p.Pruefung_Ablauf & 4294967296) > 0 && !p.Individuell).ToList();
                    }
					else if (Device != null && Device.ProtectionClass != null && Device.ProtectionClass.IsSK2)
                    {
						TestRunItem.Dictionary = TestRun.AllValid.Where(p => (p.Pruefung_Ablauf & 4194304) > 0 && (p.Pruefung_Ablauf & 4294967296) > 0 && !p.Individuell).ToList();
                    }
				}
				else
                {
					// For any other rule set, the run's own Has checks against the protection
					// class and rule set decide membership.
					TestRunItem.Dictionary = TestRun.AllValid.Where(p => p.Has(((Device)ProtectionClassItem.PersistentObject).ProtectionClass) && p.Has(((Device)RuleSetItem.PersistentObject).RuleSet) && !p.Individuell).ToList();
                }

				// Fixed (Fest) runs sorted by Pruefung_Nr. They are taken when
				// ShowDefaultSequences is on, or when both display flags are off.
				List<TestRun> tempSeqsDefaultOrCustomerSeqs = (from p in TestRunItem.Dictionary
																   where ((!SystemData.Active.ShowDefaultSequences && !SystemData.Active.ShowCustomerSequences && p.Fest)
																|| (SystemData.Active.ShowDefaultSequences && p.Fest))
																orderby p.Pruefung_Nr
																select p).ToList();

				// Non-fixed runs sorted by Pruefung_Name when ShowCustomerSequences is on. When
				// both flags are off, fixed runs are taken instead.
				List<TestRun> tempSeqTempOnly = (from p in TestRunItem.Dictionary
														 where ((!SystemData.Active.ShowDefaultSequences && !SystemData.Active.ShowCustomerSequences && p.Fest)
														  || (SystemData.Active.ShowCustomerSequences && !p.Fest))
														 orderby p.Pruefung_Name
														 select p).ToList();
				// The final order is the name-sorted list first, then the number-sorted list.
				// Example: with both flags on, customer runs appear A–Z, followed by fixed runs
				// ordered by number.
				tempSeqTempOnly.AddRange(tempSeqsDefaultOrCustomerSeqs);

				TestRunItem.Dictionary = tempSeqTempOnly;

				// refresh
				ProtectionClassItem.Refresh();
				TestRunItem.Refresh();

				// Waits 1.5 seconds before Loading is cleared.
				Thread.Sleep(1500);
				Telveren.Globals.Loading = false;
			}
            catch (Exception exc)
            {
				// Errors are logged and swallowed, so callers continue their cascade with whatever
				// list was built.
				Telveren.Globals.Logger.LogException(exc);				
            }
		}

		#region RuleSet-/ProtectionClass-/TestRun-Changed

		/// <summary>
		/// Returns true only when the device's rule set differs from the cached tempRuleSet. That
		/// result forces the protection-class step. RuleSetChangedActive is set here but only
		/// cleared by the event handler's finally block.
		/// </summary>
		private bool RuleSetChanged()
		{
			bool testDate = false;

			RuleSetChangedActive = true;

			Telveren.Globals.Logger.Info("EditDeviceForm:RuleSetChanged Start");

			if (RuleSetItem.Value != null)
			{
				if (tempRuleSet != Device.RuleSet)
				{
					testDate = true;

					Telveren.Globals.Loading = true;

					// Clears the protection class first, so a stale class from the old rule set is
					// not kept if the user cancels the prompt.
					ProtectionClassItem.Value = null;
					RENRIDOR.Core.Config.SetSetting("LastRuleSet", Device.RuleSet.id.ToString());
					tempRuleSet = Device.RuleSet;
					// The condition on the rule set does not depend on p. For the three 0701/0702
					// rule sets every class is listed; for any other rule set SK3 is dropped.
					// Classes are ordered by Id.
					ProtectionClassItem.Dictionary =
						ProtectionClass.All.Where(p => (((Device)RuleSetItem.PersistentObject).RuleSet.IsVDE_0701_0702
							 || ((Device)RuleSetItem.PersistentObject).RuleSet.IsVDE_0701
							 || ((Device)RuleSetItem.PersistentObject).RuleSet.IsVDE_0702) || !p.IsSK3).OrderBy(p => p.Id).ToList();
					Telveren.Globals.Loading = false;
								
					// Opens a choice dialog preselected with the device's current class. A null
					// answer leaves the class cleared.
					object value = TelverenComboBoxOptionsForm.GetValueWithFeedback("Schutzklasse", ProtectionClassItem.Dictionary, Device.ProtectionClass); ;
					if (value != null)
					{
						ProtectionClassItem.Value = value;
					}
				}
			}
			else
			{
				ProtectionClassItem.Value = null;
			}

			RuleSetItem.Refresh();
			ProtectionClassItem.Refresh();

			Telveren.Globals.Logger.Info("EditDeviceForm:RuleSetChanged Ende");

			// A true result makes the caller force the protection-class and test-run steps.
			return testDate;
		}

		/// <summary>
		/// ChangeNow forces the rebuild even when the class equals the cached one. The rule-set
		/// handler passes true after a rule-set change, because the test-run list depends on both.
		/// </summary>
		private bool ProtectionClassChanged(bool ChangeNow = false)
		{
			bool testDate = false;

			Telveren.Globals.Logger.Info("EditDeviceForm:ProtectionClassChanged Start");

			if (ProtectionClassItem.Value != null)
			{
				if (Device.ProtectionClass != tempProtectionClass || ChangeNow)
				{
					testDate = true;

					Telveren.Globals.Loading = true;

					// Clears the test run before rebuilding the list, so a run from the previous
					// class cannot stay selected.
					TestRunItem.Value = null;
					tempProtectionClass = Device.ProtectionClass;


					// The conductor count follows the chosen class's WireCount.
					ConducterCountTextBox.Value = (ProtectionClassItem.Value != null) ? ((ProtectionClass)ProtectionClassItem.Value).WireCount : 3;

					if (ProtectionClassItem.Value != null)
						RENRIDOR.Core.Config.SetSetting("LastProtectionClass", Device.ProtectionClass.Id.ToString());

					// RefreshItems sets and clears Loading itself. The assignment after it
					// re-clears Loading in case RefreshItems failed.
					RefreshItems();

					Telveren.Globals.Loading = false;

					if (ProtectionClassItem.Value != null)
					{
						// Prompts for a test run from the freshly built list, preselecting the
						// device's current one.
						var value = TelverenComboBoxOptionsForm.GetValueWithFeedback("Prüfablauf", TestRunItem.Dictionary, Device.TestRun);

						if (value != null) TestRunItem.Value = value;
					}
				}
			}
			else
			{
				// Clearing the cache makes the next chosen class count as a change, even if it is
				// the same as before.
				tempProtectionClass = null;
				TestRunItem.Value = null;
			}

			ProtectionClassItem.Refresh();
			TestRunItem.Refresh();
			ConducterCountTextBox.Refresh();

			Telveren.Globals.Logger.Info("EditDeviceForm:ProtectionClassChanged Ende");

			return testDate;
		}

		/// <summary>
		/// Returns true when the test run differs from tempTestRun or ChangeNow is set. Buttons and
		/// threshold text are refreshed in every case.
		/// </summary>
		private bool TestRunChanged(bool ChangeNow = false)
		{
			bool result = false;
			Telveren.Globals.Loading = true;

			Telveren.Globals.Logger.Info("EditDeviceForm:TestRunChanged Start");

			if (TestRunItem.Value != null)
			{

				if (tempTestRun != Device.TestRun || ChangeNow)
				{
					result = true;
					// The device's threshold list is discarded whenever the test run changes or
					// the change is forced.
					Device.ThresholdList = null;

					tempTestRun = Device.TestRun;
					RENRIDOR.Core.Config.SetSetting("LastTestRun", Device.TestRun.Pruefung_ID.ToString());
				}
			}
			else
			{
				tempTestRun = null;
			}

			TestRunItem.Refresh();
			RefreshButtons();

			Threshold.Text = ThresholdState;

			Telveren.Globals.Logger.Info("EditDeviceForm:TestRunChanged End");

			return result;
		}
		
		public void RuleSetChanged(object sender, EventArgs e)
		{
			// Any handler called while one of the three runs returns at once, so value changes
			// made inside the cascade cannot start a second cascade.
			if (RuleSetChangedActive || ProtectionClassChangedActive || TestRunChangedActive)
				return;
			
			try
			{

				RuleSetChangedActive = true;
				bool ReInit = false;
				bool ReInit1 = false;

				// Worked trace: a new rule set makes RuleSetChanged return true.
				// ProtectionClassChanged(true) then rebuilds even if the class is unchanged.
				// TestRunChanged(true) then clears thresholds and saves LastTestRun.
				ReInit = RuleSetChanged();
				ReInit1 = ProtectionClassChanged(ReInit);
				TestRunChanged((ReInit || ReInit1));
			}
			catch (Exception ex)
			{
				Telveren.Globals.Logger.LogException(ex);
			}
			finally
			{
				// Runs even after an exception, so the guard flag and Loading never stay set.
				RuleSetChangedActive = false;
				Telveren.Globals.Loading = false;
			}
		}

		public void ProtectionClassChanged(object sender, EventArgs e)
		{
			if (RuleSetChangedActive || ProtectionClassChangedActive || TestRunChangedActive)
				return;
			try
			{
				ProtectionClassChangedActive = true;
				bool reInit = false;

				// Starts at the protection-class step. The test-run step is forced only if the
				// class actually changed.
				reInit = ProtectionClassChanged();
				reInit = TestRunChanged(reInit);
			}
			catch (Exception ex)
			{
				Telveren.Globals.Logger.LogException(ex);
			}
			finally
			{
				ProtectionClassChangedActive = false;
				Telveren.Globals.Loading = false;
			}
		}

		public void TestRunChanged(object sender, EventArgs e)
		{
			if (RuleSetChangedActive || ProtectionClassChangedActive || TestRunChangedActive)
				return;
			try
			{
				TestRunChangedActive = true;

				// Not forced: it acts only if the selected run differs from the cached one.
				TestRunChanged();
			}
			catch (Exception ex)
			{
				Telveren.Globals.Logger.LogException(ex);
			}
			finally
			{
				TestRunChangedActive = false;
				Telveren.Globals.Loading = false;
			}
		}

		#endregion


		public override void Init()
		{
			base.Init();
		}

		#region Input-Events

		private void NameTextBox_ValueChanged(object sender, EventArgs e)
		{
			RENRIDOR.Core.Config.SetSetting("LastDescription", NameTextBox.Value.ToString());
		}
		private void ManufacturersTextBox_ValueChanged(object sender, EventArgs e)
		{
			RENRIDOR.Core.Config.SetSetting("LastManufacturer", ManufacturersTextBox.Value.ToString());
		}
		private void Pruefintervall_ValueChanged(object sender, EventArgs e)
		{
			RENRIDOR.Core.Config.SetSetting("LastCheckInterval", Pruefintervall.Value.ToString());
		}

		private void CodeTextBox_ValueChanged(object sender, EventArgs e)
		{
			// Keeps only the text before the first semicolon. For example, "A12;xyz" becomes
			// "A12". If the write-back raises this handler again, the value no longer contains ';'
			// and nothing more happens.
			string code = (string)CodeTextBox.Value;

			if (code.Contains(";"))
			{
				code = code.Split(';')[0];
				CodeTextBox.Value = code;
			}
		}

		private void DepartmentsTextBox_ValueChanged(object sender, EventArgs e)
		{
		}

		public override void OnLeaveFrom()
		{
			try
			{
				base.OnLeaveFrom();
			}
			catch (Exception exc)
			{
				Telveren.Globals.Logger.LogException(exc);
			}
		}

		public override void OnSwitchTo()
		{
			try
			{
				// ShowAllOptions is the inverse of the setup's AllowDynamicDeviceRows setting.
				if (!RENRIDOR.Core.Application.SetupObject.Instance.AllowDynamicDeviceRows) ShowAllOptions = true; else ShowAllOptions = false;

				base.OnSwitchTo();
                try
                {
					// The list scrolls only when it has more than two items; if telverenList is
					// null, the assignment below throws and the inner catch logs it.
					if (telverenList != null && telverenList.Items.Count > 2)
						telverenList.ScrollToPosition(1);

					telverenList.PersistentObject = Device;
                }
                catch (Exception exc)
                {
					Telveren.Globals.Logger.LogException(exc);
				}

				if (NameTextBox != null)
				{
					// Suggestions for the name box come from the device's Names.
					NameTextBox.Dictionary = Device.Names;
				}

                #region smartMenuStripButtonElems
                // Hides all eight numbered buttons and both footer buttons. The Add button is
                // shown with its translated label; the branch below may hide it again.
                smartMenuButton1.Visible = false;
				smartMenuButton2.Visible = false;
				smartMenuButton3.Visible = false;
				smartMenuButton4.Visible = false;
				smartMenuButton5.Visible = false;
				smartMenuButton6.Visible = false;
				smartMenuButton7.Visible = false;
				smartMenuButton8.Visible = false;
				smartMenuButtonAdd.Visible = true;
				smartMenuButtonAdd.Text = Telveren.Globals.Translator._("Taste auswählen");
				smartMenuButtonAdd.Refresh();
				smartMenuButton.Text = Telveren.Globals.Translator._("Taste zeigen");

				// The Show button appears only for an existing device that is a smart-menu
				// template.
				smartMenuButton.Visible = this.Device != null && isSmartMenuTemplateDevice;
				smartMenuFooterButton1.Visible = false;
				smartMenuFooterButton2.Visible = false;
                try
                {
					// For a non-template device, the Add button is hidden, the smart-menu devices
					// are loaded and the footer is refreshed. Errors are logged in their own
					// catch.
					if (this.Device != null && !isSmartMenuTemplateDevice)
					{
						smartMenuButtonAdd.Visible = false;
						smartMenuButtonAdd.Refresh();
						smartMenuLoadDevices();
						smartMenuFooterRefresh();
					}
				}
                catch (Exception exc)
                {
					Telveren.Globals.Logger.LogException(exc);
				}
                #endregion
            }
            catch (Exception exc)
            {
				// Any other failure while switching to the form is logged, and the form stays
				// open.
				Telveren.Globals.Logger.LogException(exc);
			}
		}

        #endregion
    }
}
