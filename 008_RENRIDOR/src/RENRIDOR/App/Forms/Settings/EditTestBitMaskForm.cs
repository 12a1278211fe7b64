/*
 * Edits a TestBitMask through a TelverenList whose rows RefreshList rebuilds from scratch each
 * time the form is shown, or when the rule set, protection class or PRCD choice changes. The
 * rule-set (VDE) and protection-class (SK) combo boxes are mapped first, and their current values,
 * read back through the RuleSet and ProtectionClass properties, decide which other check boxes and
 * choice combos are added. Value-changed handlers keep pairs of options exclusive (RPE 600mA
 * versus 10A, EV Mode 2 versus EV Mode 3) and show or hide the failure-test button. Callers set
 * BitMask, and optionally TestRun, before switching to the form. The footer buttons then apply the
 * mask, rename the owning test run, or pass the mask on to the threshold form or the EV
 * failure-test form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Telveren.Core.Data;
using Telveren.Gui.Forms;
using Telveren.Gui.Forms.Popup;
using RENRIDOR.Core;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.App.Forms.Tests;
using RENRIDOR.App.Forms.Test;
using RENRIDOR.App.Forms.Test.EV;
using Telveren.Gui.Forms.Input;
using Telveren.Gui.Controls;
using Telveren;
using RENRIDOR.Core.Tools;
using Telveren.Core.Data.Meta;
using static Telveren.Globals;
using RENRIDOR.App.Forms.List;
using RENRIDOR.Core.Application.FormMasks;
using RENRIDOR.Core.Application.Procedure;

namespace RENRIDOR.App.Forms.Settings
{
    public partial class EditTestBitMaskForm : TelverenMenuForm
    {
        /// <summary>
        /// The mask being edited, which RefreshList makes the list's PersistentObject. It must be
        /// set before the form is shown, because RefreshList and every handler dereference it.
        /// </summary>
        private TestBitMask _bitMask = null;
        /// <summary>
        /// Optional test run; the threshold button is shown only when this is set.
        /// </summary>
        private TestRun _TestRun { get; set; } = null;
        public TestRun TestRun { get { return _TestRun; } set { _TestRun = value; } }
        public TestBitMask BitMask { get { return _bitMask; } set { _bitMask = value; } }
        /// <summary>
        /// Read from the VDE combo rather than from the mask, so the value is null until
        /// RefreshList has mapped the combo, and it follows the combo as soon as the user changes
        /// it.
        /// </summary>
        public RuleSet RuleSet { get { return VDE == null ? null : (RuleSet)VDE.Value; } }
        /// <summary>
        /// Read from the SK combo in the same way as RuleSet, so it is null before the first
        /// RefreshList.
        /// </summary>
        public ProtectionClass ProtectionClass { get { return SK == null ? null : (ProtectionClass)SK.Value; } }

        /// <summary>
        /// When true, RefreshList hides the VDE and SK rows and leaves out the spacer after them.
        /// The save and back buttons reset it to false before leaving. This form sets the same
        /// field on the EV failure-test form before switching to it.
        /// </summary>
        public bool isDeviceList = false;

        private List<ProtectionClass> SKs { get; set; } = null;
        /// <summary>
        /// These control properties are replaced by RefreshList on every rebuild. A control that a
        /// rebuild does not create keeps the reference from the earlier build.
        /// </summary>
        public TelverenMapComboBox<RuleSet> VDE { get; set; } = null;
        public TelverenMapComboBox<ProtectionClass> SK { get; set; } = null;
        public TelverenMapCheckBox ViewTest { get; set; } = null;
        public TelverenMapCheckBox ConnectionTest { get; set; } = null;
        public TelverenMapCheckBox Rpe600mA { get; set; } = null;
        public TelverenMapCheckBox Rpe10A { get; set; } = null;
        public TelverenMapCheckBox Riso1 { get; set; } = null;
        public TelverenMapCheckBox Riso2 { get; set; } = null;
        public TelverenMapCheckBox Riso3 { get; set; } = null;
        public TelverenMapCheckBox Riso4 { get; set; } = null;
        public TelverenMapCheckBox RisoOut { get; set; } = null;
        public TelverenMapComboBox<TestBitMask.TestChoice> AppliedPart { get; set; } = null;
        public TelverenMapComboBox<TestBitMask.TestChoice> Ipe { get; set; } = null;
        public TelverenMapComboBox<TestBitMask.TestChoice> Iber { get; set; } = null;
        public TelverenMapComboBox<TestBitMask.TestChoice> IberAusg { get; set; } = null;
        public TelverenMapComboBox<TestBitMask.TestChoice> IAbl { get; set; } = null;
        public TelverenMapComboBox<TestBitMask.TestChoice> PAbl { get; set; } = null;
        public TelverenMapComboBox<TestBitMask.TestChoice> Funkt { get; set; } = null;
        public TelverenMapCheckBox Kabel { get; set; } = null;
        public TelverenMapCheckBox PELV { get; set; } = null;
        public TelverenMapComboBox<TestBitMask.TestChoice> PRCD { get; set; } = null;
        public TelverenMapComboBox<TestBitMask.TestChoice> PRCD_I { get; set; } = null;
        public TelverenMapCheckBox PRCDDC { get; set; } = null;
        public TelverenMapComboBox<TestBitMask.TestChoice> EVMODE2 { get; set; } = null;
        public TelverenMapComboBox<TestBitMask.TestChoice> EVMODE3 { get; set; } = null;
        public TelverenMapComboBox<TestBitMask.TestChoice> EVWALLBOX { get; set; } = null;
        public TelverenMapCheckBox UaSchw { get; set; } = null;

        /// <summary>
        /// Changing the rule set invalidates the chosen tests. The mask's tests are reset, SK is
        /// set to the ProtectionClass with Id 1, and the list is rebuilt, because the rows and the
        /// SK choices depend on the rule set.
        /// </summary>
        public void RuleSetChanged(object sender, EventArgs e)
        {
            try
            {
                this.BitMask.ResetTests();
                SK.Value = Telveren.Globals.DataManager.Get<ProtectionClass>(1);
                RefreshList();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Changing the protection class also resets the mask's tests and rebuilds the rows, since
        /// several rows exist only for certain classes.
        /// </summary>
        public void SKChanged(object sender, EventArgs e)
        {
            try
            {
                this.BitMask.ResetTests();
                RefreshList();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// The list is rebuilt on every switch to this form, so values set by the caller or by
        /// another form before the switch show up here.
        /// </summary>
        public override void OnSwitchTo()
        {
            base.OnSwitchTo();
            this.RefreshList();
        }


        /// <summary>
        /// Clears the list and maps controls again in a fixed order, so the order of the Map calls
        /// is the order of the rows on screen. Each Map call is given a property name from the mask
        /// (for example "HasViewTest") and a label. Any exception is logged, and the list is left
        /// as far as it got.
        /// </summary>
        public void RefreshList()
        {
            try
            {
                 telverenList.Clear();
                 telverenList.PersistentObject = BitMask;
                // VDE has to be mapped before SK, because the SK filter below reads RuleSet, which
                // reads VDE.Value.
                VDE = telverenList.MapComboBox<RuleSet>("RuleSet", "VDE", RuleSet.All, false, true);
                VDE.ValueChanged += new EventHandler(this.RuleSetChanged);
                // The filter keeps a class if the rule set is in the 0701/0702 family or if the
                // class is not SK3. SK3 is therefore offered only under VDE 0701_0702, 0701 or
                // 0702, and other classes are offered under every rule set. The choices are
                // ordered by Id.
                SK = telverenList.MapComboBox<ProtectionClass>("ProtectionClass", "SK", ProtectionClass.All.Where(p => !(!RuleSet.IsVDE_0701_0702 && !RuleSet.IsVDE_0701 && !RuleSet.IsVDE_0702) || !p.IsSK3).OrderBy(p => p.Id).ToList(), false, true);
                SK.ValueChanged += new EventHandler(this.SKChanged);

                if (isDeviceList == true)
                {
                    // Setting the height to zero as well as hiding the rows keeps them from taking
                    // up space in the list.
                    VDE.Visible = false;
                    SK.Visible = false;
                    VDE.Height = 0;
                    SK.Height = 0;
                }
                else
                {
                    VDE.Visible = true;
                    SK.Visible = true;
                    telverenList.AddSpacer();
                }


                ViewTest = telverenList.MapCheckBox("HasViewTest", "Sichtprüfung");
                ConnectionTest = telverenList.MapCheckBox("HasConnectionTest", "Anschluss-Test");
                telverenList.AddSpacer();

                // From here on, each row is added only if the current RuleSet and ProtectionClass
                // allow it. If either is null, the property access throws and the outer catch logs
                // the exception.
                if (RuleSet.IsVDE_0751)
                {
                    AppliedPart = telverenList.MapComboBox<TestBitMask.TestChoice>("AppliedPart", "Anwendungsteil", TestBitMask.TestChoice.AppliedPart);
                    telverenList.AddSpacer();
                }

                // The RPE rows are left out for SK2. Their handlers are detached from the previous
                // controls first, so a control from an earlier build no longer reacts after it is
                // replaced.
                if (ProtectionClass.IsSK2 == false)
                {
                    // clear existing Controls to prevent ValueChanged being triggered in Init
                    try
                    {
                        if (Rpe600mA != null)
                        {
                            Rpe600mA.ValueChanged -= new EventHandler(this.Rpe600mA_ValueChanged);
                            Rpe600mA = null;
                        }
                        if (Rpe10A != null)
                        {
                            Rpe10A.ValueChanged -= new EventHandler(this.Rpe10A_ValueChanged);
                            Rpe10A = null;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e);
                    }

                    // create Controls
                    Rpe600mA = telverenList.MapCheckBox("HasRpe600mA", "RPE 600mA");
                    // The handlers are attached right after each box is created, so each RPE box
                    // can clear the other one.
                    Rpe600mA.ValueChanged += new EventHandler(this.Rpe600mA_ValueChanged);
                    Rpe10A = telverenList.MapCheckBox("HasRpe10A", "RPE 10A");
                    Rpe10A.ValueChanged += new EventHandler(this.Rpe10A_ValueChanged);
                    telverenList.AddSpacer();
                }

                Riso1 = telverenList.MapCheckBox("HasRiso1", "RISO-1 / RISO-IN");
                Riso2 = telverenList.MapCheckBox("HasRiso2", "RISO-2");
                Riso3 = telverenList.MapCheckBox("HasRiso3", "RISO-3");

                // RISO-4 appears only for SK1, and RISO-OUT only for SK1 under the 0701/0702
                // family.
                if (ProtectionClass.IsSK1)
                {
                    Riso4 = telverenList.MapCheckBox("HasRiso4", "RISO-4");
                    if (RuleSet.IsVDE_0701_0702 || RuleSet.IsVDE_0701 || RuleSet.IsVDE_0702)
                    {
                        RisoOut = telverenList.MapCheckBox("HasRisoOut", "RISO-OUT");
                    }
                }

                telverenList.AddSpacer();

                // IPE needs SK1 and a rule set in the 0701/0702 family or VDE 0544. IBer, below,
                // uses the same rule sets but accepts any class except SK3.
                if (ProtectionClass.IsSK1 && (RuleSet.IsVDE_0701_0702 || RuleSet.IsVDE_0701 || RuleSet.IsVDE_0702 || RuleSet.IsVDE_0544))
                {
                    Ipe = telverenList.MapComboBox<TestBitMask.TestChoice>("Ipe", "IPE", TestBitMask.TestChoice.IPE);
                }

                if (ProtectionClass.IsSK3 == false && (RuleSet.IsVDE_0701_0702 || RuleSet.IsVDE_0701 || RuleSet.IsVDE_0702 || RuleSet.IsVDE_0544))
                {
                    Iber = telverenList.MapComboBox<TestBitMask.TestChoice>("Iber", "IBer.", TestBitMask.TestChoice.IBER);
                }

                if (RuleSet.IsVDE_0544)
                {
                    IberAusg = telverenList.MapComboBox<TestBitMask.TestChoice>("IberAusg", "IBer-Schw.", TestBitMask.TestChoice.IBER_AUSG);
                }

                if (RuleSet.IsVDE_0751)
                {
                    IAbl = telverenList.MapComboBox<TestBitMask.TestChoice>("IAbl", "IAbl.", TestBitMask.TestChoice.IABL);
                    PAbl = telverenList.MapComboBox<TestBitMask.TestChoice>("PAbl", "IPAbl.", TestBitMask.TestChoice.PABL);
                }

                // SK3 gets neither a function test row nor a cable row.
                if (ProtectionClass.IsSK3 == false)
                {
                    telverenList.AddSpacer();
                    Funkt = telverenList.MapComboBox<TestBitMask.TestChoice>("Funkt", "Funkt.", TestBitMask.TestChoice.Funkt);
                    Kabel = telverenList.MapCheckBox("HasKabel", "Kabel");
                }

                if (RuleSet.IsVDE_0701_0702 || RuleSet.IsVDE_0701 || RuleSet.IsVDE_0702)
                {
                    PELV = telverenList.MapCheckBox("HasPELV", "Ua");
                }

                if (RuleSet.IsVDE_0544)
                {
                    UaSchw = telverenList.MapCheckBox("HasUaSchw", "Ua-Schweißtest");
                }

                telverenList.AddSpacer();

                // The PRCD and EV rows exist only for SK1 under the 0701/0702 family.
                if ((RuleSet.IsVDE_0701_0702 || RuleSet.IsVDE_0701 || RuleSet.IsVDE_0702) && ProtectionClass.IsSK1)
                {
                    PRCD = telverenList.MapComboBox<TestBitMask.TestChoice>("PRCD", "PRCD", TestBitMask.TestChoice.PRCD);
                    PRCD.ValueChanged += new EventHandler(this.PRCD_ValueChanged);
                    PRCD_I = telverenList.MapComboBox<TestBitMask.TestChoice>("PRCD_I", "PRCD Stromstärke", TestBitMask.TestChoice.PRCD_I);
                    // The current-strength combo can be used only while the mask's PRCD choice is
                    // not Disabled. PRCD_ValueChanged recomputes this when the choice changes.
                    PRCD_I.Enabled = !(this.BitMask.PRCD == TestBitMask.TestChoice.Disabled);

                    telverenList.AddSpacer();

                    // The PRCD DC box is added only when the displayed PRCD value, in lower case,
                    // is not exactly "off". This is why PRCD_ValueChanged rebuilds the list.
                    if (!PRCD.Value.ToString().ToLower().Equals("off"))
                    {
                        PRCDDC = telverenList.MapCheckBox("HasPRCDDC", "PRCD DC");
                        PRCDDC.ValueChanged += new EventHandler(this.PRCDDC_ValueChanged);
                        telverenList.AddSpacer();
                    }

                    EVMODE2 = telverenList.MapComboBox<TestBitMask.TestChoice>("EV_MODE_2", "EV Mode 2", TestBitMask.TestChoice.EV_MODE_2);
                    EVMODE2.ValueChanged += new EventHandler(this.EVMODE2_ValueChanged);
                    EVMODE3 = telverenList.MapComboBox<TestBitMask.TestChoice>("EV_MODE_3", "EV Mode 3", TestBitMask.TestChoice.EV_MODE_3);
                    EVMODE3.ValueChanged += new EventHandler(this.EVMODE3_ValueChanged);
                }

                // Button visibility is set only after FullRefresh, when the combos hold their
                // values. The failure-test button needs SK1 under the 0701/0702 family and an EV
                // Mode 2 value other than "off".
                telverenList.FullRefresh();

                // initialize failure tests button visibility
                if ((RuleSet.IsVDE_0701_0702 || RuleSet.IsVDE_0701 || RuleSet.IsVDE_0702) && ProtectionClass.IsSK1)
                    failureTestButton.Visible = (EVMODE2 != null && !EVMODE2.Value.ToString().ToLower().Equals("off")) || (EVWALLBOX != null && !EVWALLBOX.Value.ToString().ToLower().Equals("off"));
                else
                    failureTestButton.Visible = false;

                // Fixed test runs (Fest) allow threshold editing only when
                // Constants.ShowFixedSequences is set.
                thresholdButton.Visible = this.TestRun != null && (!TestRun.Fest || Constants.ShowFixedSequences);
                // Renaming is offered only when the mask belongs to a test run that is already
                // persistent. The _bitMask null check comes first so that BitMask is not
                // dereferenced when it is null.
                renameButton.Visible = this._bitMask != null && this.BitMask.IsTestRunOwner && this.BitMask.Owner.IsPersistent;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Re-entry guards. While one EV mode handler is setting the other combo, the other handler
        /// returns at once, so the two handlers cannot keep switching each other off.
        /// </summary>
        private bool EVMode2ValueChangedActive = false;
        private bool EVMode3ValueChangedActive = false;

        /// <summary>
        /// When Mode 2 is switched to a value not containing "off", an active Mode 3 is set to
        /// Disabled and the failure-test button is shown. When Mode 2 is switched off, the button
        /// is hidden. Unlike RefreshList, this handler uses Contains rather than Equals.
        /// </summary>
        private void EVMODE2_ValueChanged(object sender, EventArgs e)
        {

            // Mode 3's handler is assigning Mode 2 right now, so this change is its side effect
            // and must not undo it.
            if (EVMode3ValueChangedActive) return;

            try
            {
                EVMode2ValueChangedActive = true;
                EVMODE2.Refresh();
                if (!EVMODE2.Value.ToString().ToLower().Contains("off"))
                {
                    if(EVMODE3.Value != null && !EVMODE3.Value.ToString().ToLower().Contains("off"))
                    {
                        EVMODE3.Value = TestBitMask.TestChoice.Disabled;
                        EVMODE3.Refresh();
                    }
                    failureTestButton.Visible = true;
                }
                else
                    failureTestButton.Visible = false;
                failureTestButton.Refresh();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            finally
            {
                // The flag is cleared in finally so that an exception cannot leave Mode 3's
                // handler blocked for good.
                EVMode2ValueChangedActive = false;
            }
        }

        /// <summary>
        /// This mirrors the Mode 2 handler. Turning Mode 3 on sets an active Mode 2 to Disabled and
        /// hides the failure-test button. Turning Mode 3 off shows the button.
        /// </summary>
        private void EVMODE3_ValueChanged(object sender, EventArgs e)
        {
            if (EVMode2ValueChangedActive) return;

            try
            {
                EVMode3ValueChangedActive = true;
                EVMODE3.Refresh();
                if (!EVMODE3.Value.ToString().ToLower().Contains("off"))
                {
                    if (EVMODE2.Value != null && !EVMODE2.Value.ToString().ToLower().Contains("off"))
                    {
                        EVMODE2.Value = TestBitMask.TestChoice.Disabled;
                        EVMODE2.Refresh();
                    }
                    failureTestButton.Visible = false;
                }
                else
                    failureTestButton.Visible = true;
                failureTestButton.Refresh();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            finally
            {
                EVMode3ValueChangedActive = false;
            }
        }

        
        private void EVWALLBOX_ValueChanged(object sender, EventArgs e)
        {
            EVWALLBOX.Refresh();
            if (!EVWALLBOX.Value.ToString().ToLower().Contains("off"))
            {
                if (EVMODE2.Value != null && !EVMODE2.Value.ToString().ToLower().Contains("off")) EVMODE2.Value = TestBitMask.TestChoice.Disabled;
                if (EVMODE3.Value != null && !EVMODE3.Value.ToString().ToLower().Contains("off")) EVMODE3.Value = TestBitMask.TestChoice.Disabled;
                failureTestButton.Visible = true;
            }
            else
                failureTestButton.Visible = false;
            failureTestButton.Refresh();
        }

        /// <summary>
        /// RPE 10A and RPE 600mA exclude each other. Checking one unchecks the other. If that
        /// assignment raises the other box's ValueChanged, that handler sees false and does
        /// nothing, so no guard flag is needed.
        /// </summary>
        private void Rpe10A_ValueChanged(object sender, EventArgs e)
        {
            if ((bool)Rpe10A.Value)
            {
                Rpe600mA.Value = false;
                Rpe600mA.Refresh();
            }
        }

        private void Rpe600mA_ValueChanged(object sender, EventArgs e)
        {
            if ((bool)Rpe600mA.Value)
            {
                Rpe10A.Value = false;
                Rpe10A.Refresh();
            }
        }

        private void PRCDDC_ValueChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Reads the choice from the mask, which the bound combo has already updated. PRCD_S,
        /// PRCD_S_PL, PRCD_K, PRCD_2_POL and PRCD_3_POL get the PRCD_I_SMALL current list, and
        /// every other choice gets the full PRCD_I list.
        /// </summary>
        private void PRCD_ValueChanged(object sender, EventArgs e)
        {
            PRCD_I.Enabled = !(this.BitMask.PRCD == TestBitMask.TestChoice.Disabled);
            if (this.BitMask.PRCD == TestBitMask.TestChoice.PRCD_S
                || this.BitMask.PRCD == TestBitMask.TestChoice.PRCD_S_PL
                || this.BitMask.PRCD == TestBitMask.TestChoice.PRCD_K
                || this.BitMask.PRCD == TestBitMask.TestChoice.PRCD_2_POL
                || this.BitMask.PRCD == TestBitMask.TestChoice.PRCD_3_POL)
            {
                PRCD_I.Dictionary = TestBitMask.TestChoice.PRCD_I_SMALL;
            }
            else
            {
                PRCD_I.Dictionary = TestBitMask.TestChoice.PRCD_I;
            }
            // The current value is reset to the first entry of the new list, because the old value
            // may not be in it.
            PRCD_I.Value = PRCD_I.Dictionary[0];
            PRCD_I.Refresh();
            if (!PRCD_I.Enabled)
            {
                PRCDDC.Value = false;
            }
            // The rebuild adds or removes the PRCD DC row to match the new choice. It also creates
            // the PRCD and PRCD_I combos again.
            RefreshList();
        }

        /// <summary>
        /// Writes the edits back with BitMask.Apply. If that fails, the error is logged and a
        /// translated popup is shown. The form is popped in either case, so the popup is the only
        /// sign that saving failed.
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e)
        {
            try
            {
                BitMask.Apply();
            }
            catch (Exception ex)
            {
                try
                {
                    Logger.LogException(ex);
                    InformationPopup.ShowError(Translator.Translate("Fehler beim Speichern"));
                }
                catch (Exception ex2)
                {
                    Logger.LogException(ex2);
                }
            }
            isDeviceList = false;
            Pop();
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            try
            {
                isDeviceList = false;
                Pop();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Opens the on-screen keyboard with the current name. The callback ignores an empty or
        /// unchanged name. It rejects a name already used by a valid test run that is neither Fest
        /// nor Individuell, and otherwise saves the new name on the owning test run.
        /// </summary>
        private void renameButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.BitMask.IsTestRunOwner)
                {
                    TestRun testRun = (TestRun)this.BitMask.Owner;
                    KeyboardForm.GetValue<string>((name) =>
                        {
                            try
                            {
                                if (!string.IsNullOrEmpty(name) && name != testRun.Pruefung_Name)
                                    if (TestRun.AllValid.Where(p => !p.Fest && !p.Individuell && p.Name == name).Count() > 0)
                                    {
                                        InformationPopup.ShowError(Translator._("Dieser Name ist bereits vergeben! Bitte wählen Sie einen anderen."));
                                    }
                                    else
                                    {
                                        testRun.Pruefung_Name = name;
                                        testRun.Save();
                                    }
                            }
                            catch (Exception ex2)
                            {
                                Logger.LogException(ex2);
                            }
                        },
                    "Name", testRun.Pruefung_Name);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Applies the mask first, so that the procedures read below reflect the edits. Then it
        /// activates the test run's own threshold list, or the default list if there is none,
        /// before ThresholdList.Create and InitFromCurrentSetting build a working copy from that
        /// active setting.
        /// </summary>
        private void thresholdButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.TestRun != null)
                {
                    this.BitMask.Apply();
                    ThresholdList list = null;
                    if (this.TestRun.ThresholdList != null)
                    {
                        this.TestRun.ThresholdList.Activate();
                    }
                    else
                    {
                        ThresholdList.DefaultList.Activate();
                    }
                    list = ThresholdList.Create();
                    if (Constants.ShowFixedSequences)
                    {
                        // When fixed sequences are shown, the working list uses the "admin" data
                        // manager.
                        list.DataManager = Telveren.Core.Data.DataManager.GetInstance("admin");
                    }
                    list.InitFromCurrentSetting();
                    var form = (ThresholdForm)RegisteredForms["ThresholdForm"].Form;
                    // Delete detaches the thresholds from the test run, and save stores the edited
                    // working list on it. Both persist the change with TestRun.Save.
                    form.OnDelete += new EventHandler((object o, EventArgs e2) =>
                          {
                              try
                              {
                                  TestRun.ThresholdList = null;
                                  TestRun.Save();
                              }
                              catch (Exception ex)
                              {
                                  Logger.LogException(ex);
                              }
                          });
                    form.OnSave += new EventHandler((object o, EventArgs e2) =>
                   {
                       try
                       {
                           TestRun.ThresholdList = form.WorkingList;
                           TestRun.ThresholdList.InitFromCurrentSetting();
                           TestRun.Save();
                       }
                       catch (Exception ex)
                       {
                           Logger.LogException(ex);
                       }
                   });
                    form.WorkingList = list;
                    // Without a PRCD procedure on the mask, the threshold form falls back to the
                    // allowed currents 10, 30, 100 and 300.
                    form.PRCDCurrentAllowedValues = this.TestRun == null || this.TestRun.TestBitMask.PrcdProcedure == null ? new List<float> { 10.0f, 30.0f, 100.0f, 300.0f } : this.TestRun.TestBitMask.PrcdProcedure.PRCDAllowedCurrents;
                    form.ListName = null;
                    form.Device = null;
                    form.RuleSet = this.TestRun == null ? null : this.TestRun.RuleSet;
                    form.ProtectionClass = this.TestRun == null ? null : this.TestRun.ProtectionClass;
                    // The procedure list is taken from the mask before Procedure.ResetProcedures
                    // runs.
                    form.Procedures = this.TestRun.TestBitMask.AutoTestProcedures.Select(t => t.Procedure).ToList();
                    Procedure.ResetProcedures();
                    form.ShowSaveDialog = false;
                    form.AllowDelete = true;
                    form.AllowWrite = false;
                    form.AllowSave = true;
                    this.SwitchTo("ThresholdForm");
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Gives the EV failure-test form the same BitMask object, not a copy, so its edits land on
        /// the mask edited here. The rule set and protection class chosen in this form are stamped
        /// onto the mask first.
        /// </summary>
        private void failureTestButton_Click(object sender, EventArgs e)
        {
            try
            {
                var form = (EditEVFailureTestBitMaskForm)RegisteredForms["EditEVFailureTestBitMaskForm"].Form;
                form.isDeviceList = true;
                form.BitMask = BitMask;
                form.BitMask.RuleSet = RuleSet;
                form.BitMask.ProtectionClass = ProtectionClass;
                this.SwitchTo("EditEVFailureTestBitMaskForm");
            }
            catch(Exception ex)
            {
                Logger.LogException(ex);
            }
        }
    }
}
