/*
 * Builds and runs an editor for limit values and test times. The constructor registers one
 * ChangeAbleValue per editable setting, each tied by Approval entries to a list name, rule set,
 * protection class and procedure. Extra VDE 0701 and VDE 0702 variants are added only when
 * Constants.ShowNormVDE0701VDE0702 is set. Refresh shows either an overview of category labels or,
 * after SwitchPage, the rows of one category in mainList, filtered by RuleSet, ProtectionClass,
 * Procedures and Device. Edits go to the ThresholdList held in mainList.PersistentObject
 * (WorkingList), which the caller must assign before the form is shown. The footer buttons save
 * the list and raise OnSave, raise OnDelete, send a system reset and reload factory limits, or
 * write the shown limits as new defaults.
 */
using System;
using System.Windows.Forms;
using Telveren.Gui.Forms;
using Telveren.Gui.Controls;
using System.Collections.Generic;
using RENRIDOR.Core;
using RENRIDOR.Core.Model.Admin;
using Telveren.Gui.Forms.Popup;
using RENRIDOR.Core.Application.Procedure;
using System.Linq;
using Telveren.Core.Data;
using RENRIDOR.Core.Model.App;
using Telveren.Core.Util;
using RENRIDOR.Core.Application.GaugeMessage;
using RENRIDOR.Core.Gui.Masks;
using Telveren;
using RENRIDOR.Core.Gui.Ratings;
using RENRIDOR.Core.Application.Remote;
using static RENRIDOR.Core.Application.Remote.RemoteProtocol;
using System.Threading;
using RENRIDOR.Core.Util;

namespace RENRIDOR.App.Forms.Tests
{
    /// <summary>
    /// Page form whose content is rebuilt by Refresh on every page switch, reset or save. ListName
    /// and SwitchedPage together decide whether the overview or a single category is on screen.
    /// </summary>
    public class ThresholdForm : TelverenForm
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Holds the generated rows and also carries the edited ThresholdList as its
        /// PersistentObject, which WorkingList reads and writes.
        /// </summary>
        private TelverenList mainList;
        private TelverenButtonSmallDark backButton;
        private TelverenButton resetButton;
        private TelverenButton writeDefaultsButton;
        private TelverenButton deleteButton;
        private TelverenButton saveButton;

        /// <summary>
        /// Null means the overview page of category labels. Otherwise it is the category whose rows
        /// Refresh generates. It is set by SwitchPage and cleared by the back and save buttons.
        /// </summary>
        public string ListName { get; set; }
        /// <summary>
        /// Passed together with ProtectionClass to every ChangeAbleValue.Check in Refresh, so only
        /// values approved for this rule set and protection class appear.
        /// </summary>
        public RuleSet RuleSet { get; set; }
        public ProtectionClass ProtectionClass { get; set; }
        /// <summary>
        /// Null is treated by Refresh as a single null procedure, so Check still runs exactly once
        /// per value.
        /// </summary>
        public List<Procedure> Procedures { get; set; }
        /// <summary>
        /// When set, Refresh appends "_Device" to the list name it checks against, the save
        /// confirmation is skipped, and a reset writes cable defaults taken from its
        /// ProtectionClass.
        /// </summary>
        public Device Device { get; set; }
        public bool AllowWrite { get; set; }
        /// <summary>
        /// The WorkingList setter forces this to false, so a caller must assign it after
        /// WorkingList for the delete button to show.
        /// </summary>
        public bool AllowDelete { get; set; }
        public bool ShowSaveDialog { get; set; }
        /// <summary>
        /// Set by any row's ValueChanged and cleared at the end of OnSwitchTo, so it records edits
        /// made since the form was last shown.
        /// </summary>
        public bool ChangedList { get; set; }
        public bool AllowSave { get; set; }
        /// <summary>
        /// Filled once in the constructor and never rebuilt. Refresh only toggles each entry's Used
        /// flag and regenerates rows from these objects.
        /// </summary>
        public List<ChangeAbleValue> ChangeAbleValues { get; set; }
        /// <summary>
        /// Kept as properties so callers can replace the offered trip currents through
        /// PRCDCurrentAllowedValues. The DC variant works the same way.
        /// </summary>
        public ChangeAbleValue PRCDCurrent { get; set; }
        public ChangeAbleValue PRCDDCCurrent { get; set; }

        /// <summary>
        /// The three EV entries are kept as properties so CheckEvThresholds can mark them Used
        /// directly, without a lookup.
        /// </summary>
        public ChangeAbleValue EVMode3CableCurrent { get; set; }
        public ChangeAbleValue EVMode2MainsPlug { get; set; }
        public ChangeAbleValue EVMode2CarPlug { get; set; }

        /// <summary>
        /// UaAC and UaDC are each other's counterpart: changing one zeroes the other through
        /// pelvACChangedCheck and pelvDCChangedCheck.
        /// </summary>
        public ChangeAbleValue UaAC { get; set; }
        public ChangeAbleValue UaDC { get; set; }
        /// <summary>
        /// Both pass-throughs dereference PRCDCurrent and PRCDDCCurrent. Those are assigned in
        /// every branch of the constructor, so they are non-null once construction finishes.
        /// </summary>
        public List<float> PRCDCurrentAllowedValues { get { return PRCDCurrent.AllowedValues; } set { PRCDCurrent.AllowedValues = value; } }
        public List<float> PRCDDCCurrentAllowedValues { get { return PRCDDCCurrent.AllowedValues; } set { PRCDDCCurrent.AllowedValues = value; } }

        public ThresholdForm()
        {
            // InitializeComponent must run before any ChangeAbleValue is built, because UaAC and
            // UaDC read WorkingList, which goes through mainList.
            _OnDelete = null;
            _OnSave = null;
            components = null;

            InitializeComponent();

            ChangeAbleValues = new List<ChangeAbleValue>();

            // Reused local for the entries that need a mask, an extra event or later configuration
            // before they are added to the list.
            ChangeAbleValue threshold = null;



            //RPE 701-702
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RSL_gw_rsl_701", "RPE VDE 0701-0702 (Ω)", new Approval(RPEProcedure.Instance.Name, RuleSet.VDE_0701_0702, null, RPEProcedure.Instance)));


            //RPE 701
            if (Constants.ShowNormVDE0701VDE0702)
            {
                // The VDE 0701 and VDE 0702 variants bind the same property name as the VDE
                // 0701-0702 entry and differ only in their Approval rule set. Whichever entry
                // Check lets through edits the same stored limit.
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RSL_gw_rsl_701", "RPE VDE 0701 (Ω)", new Approval(RPEProcedure.Instance.Name, RuleSet.VDE_0701, null, RPEProcedure.Instance)));
            }

            //RPE 702
            if (Constants.ShowNormVDE0701VDE0702)
            {
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RSL_gw_rsl_701", "RPE VDE 0702 (Ω)", new Approval(RPEProcedure.Instance.Name, RuleSet.VDE_0702, null, RPEProcedure.Instance)));
            }


            //RPE 751
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RSL_gw_rsl_751", "RPE VDE 0751-1 (Ω)", new Approval(RPEProcedure.Instance.Name, RuleSet.VDE_0751_1, null, RPEProcedure.Instance)));


            //RPE 544
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RSL_gw_rsl_544", "RPE VDE 0544-4 (Ω)", new Approval(RPEProcedure.Instance.Name, RuleSet.VDE_0544_4, null, RPEProcedure.Instance)));


            //RPE 7.5m
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RSL_gw_rslx", "RPE pro 7,5m Leitungsl. (Ω)", new Approval(RPEProcedure.Instance.Name, null, null, RPEProcedure.Instance)));

            //RPE cable length
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "CableLength", "Leitungslänge (m)", new Approval(RPEProcedure.Instance.Name + "_Device", null, null, RPEProcedure.Instance)));

            //RPE cable crosssection
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "CableCrossSection", "Leitungsquerschnitt (mm²)", new Approval(RPEProcedure.Instance.Name + "_Device", null, null, RPEProcedure.Instance)));

            //RISO 1 701
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO1_gw_sk1_701", "RISO-1 VDE 0701-0702 SK I LN-PE (MΩ)", new Approval("RISO", RuleSet.VDE_0701_0702, ProtectionClass.SK_1, RISOProcedure.RISO_1.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
            // RISO rows pass LowerIsWeaker as their rating, while the RPE rows above pass none.
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO1_gw_sk2_701", "RISO-1 VDE 0701-0702 SK II LN-Körper (MΩ)", new Approval("RISO", RuleSet.VDE_0701_0702, ProtectionClass.SK_2, RISOProcedure.RISO_1.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO1_gw_sk3_701", "RISO-1 VDE 0701-0702 SK III Eing.-Körper (MΩ)", new Approval("RISO", RuleSet.VDE_0701_0702, ProtectionClass.SK_3, RISOProcedure.RISO_1.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));

            //RISO 1 701 only if norm enabled
            if (Constants.ShowNormVDE0701VDE0702)
            {
                // Added only under the norm flag, so the row count and order of ChangeAbleValues
                // depend on Constants.ShowNormVDE0701VDE0702.
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO1_gw_sk1_701", "RISO-1 VDE 0701 SK I LN-PE (MΩ)", new Approval("RISO", RuleSet.VDE_0701, ProtectionClass.SK_1, RISOProcedure.RISO_1.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO1_gw_sk2_701", "RISO-1 VDE 0701 SK II LN-Körper (MΩ)", new Approval("RISO", RuleSet.VDE_0701, ProtectionClass.SK_2, RISOProcedure.RISO_1.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO1_gw_sk3_701", "RISO-1 VDE 0701 SK III Eing.-Körper (MΩ)", new Approval("RISO", RuleSet.VDE_0701, ProtectionClass.SK_3, RISOProcedure.RISO_1.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));

                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO1_gw_sk1_701", "RISO-1 VDE 0702 SK I LN-PE (MΩ)", new Approval("RISO", RuleSet.VDE_0702, ProtectionClass.SK_1, RISOProcedure.RISO_1.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO1_gw_sk2_701", "RISO-1 VDE 0702 SK II LN-Körper (MΩ)", new Approval("RISO", RuleSet.VDE_0702, ProtectionClass.SK_2, RISOProcedure.RISO_1.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO1_gw_sk3_701", "RISO-1 VDE 0702 SK III Eing.-Körper (MΩ)", new Approval("RISO", RuleSet.VDE_0702, ProtectionClass.SK_3, RISOProcedure.RISO_1.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
            }

            //RISO 1 751
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO1_gw_sk1_751", "RISO-1 VDE 0751-1 SK I LN-PE (MΩ)", new Approval("RISO", RuleSet.VDE_0751_1, ProtectionClass.SK_1, RISOProcedure.RISO_1.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO1_gw_sk2_751", "RISO-1 VDE 0751-1 SK II LN-Körper (MΩ)", new Approval("RISO", RuleSet.VDE_0751_1, ProtectionClass.SK_2, RISOProcedure.RISO_1.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));

            //RISO 1 544
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO1_gw_sk1_544", "RISO-1 VDE 0544-4 SK I LN-PE (MΩ)", new Approval("RISO", RuleSet.VDE_0544_4, ProtectionClass.SK_1, RISOProcedure.RISO_1.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO1_gw_sk2_544", "RISO-1 VDE 0544-4 SK II LN-Körper (MΩ)", new Approval("RISO", RuleSet.VDE_0544_4, ProtectionClass.SK_2, RISOProcedure.RISO_1.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));

            //RISO 2 701
            if (Constants.ShowNormVDE0701VDE0702)
            {
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO2_gw_sk1_701", "RISO-2 VDE 0701-0702 SK I Sek.-PE (MΩ)", new List<Approval> { new Approval("RISO", RuleSet.VDE_0701_0702, ProtectionClass.SK_1, RISOProcedure.RISO_2.Instance), new Approval("RISO", RuleSet.VDE_0701_0702, ProtectionClass.SK_1, RISOProcedure.RISO_Out.Instance), new Approval("RISO", RuleSet.VDE_0701, ProtectionClass.SK_1, RISOProcedure.RISO_2.Instance), new Approval("RISO", RuleSet.VDE_0701, ProtectionClass.SK_1, RISOProcedure.RISO_Out.Instance), new Approval("RISO", RuleSet.VDE_0702, ProtectionClass.SK_1, RISOProcedure.RISO_2.Instance), new Approval("RISO", RuleSet.VDE_0702, ProtectionClass.SK_1, RISOProcedure.RISO_Out.Instance) }, null, RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
            }
            else
            {
                // Without the flag, only the two VDE 0701-0702 approvals remain, for RISO_2 and
                // RISO_Out.
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO2_gw_sk1_701", "RISO-2 VDE 0701-0702 SK I Sek.-PE (MΩ)", new List<Approval> { new Approval("RISO", RuleSet.VDE_0701_0702, ProtectionClass.SK_1, RISOProcedure.RISO_2.Instance), new Approval("RISO", RuleSet.VDE_0701_0702, ProtectionClass.SK_1, RISOProcedure.RISO_Out.Instance) }, null, RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
            }
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO2_gw_sk2_701", "RISO-2 VDE 0701-0702 SK II Sek.-Körper (MΩ)", new Approval("RISO", RuleSet.VDE_0701_0702, ProtectionClass.SK_2, RISOProcedure.RISO_2.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO2_gw_sk3_701", "RISO-2 VDE 0701-0702 SK III Ausg.-Körper (MΩ)", new Approval("RISO", RuleSet.VDE_0701_0702, ProtectionClass.SK_3, RISOProcedure.RISO_2.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));


            //RISO 2 701 only if norm enabled
            if (Constants.ShowNormVDE0701VDE0702)
            {
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO2_gw_sk2_701", "RISO-2 VDE 0701 SK II Sek.-Körper (MΩ)", new Approval("RISO", RuleSet.VDE_0701, ProtectionClass.SK_2, RISOProcedure.RISO_2.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO2_gw_sk3_701", "RISO-2 VDE 0701 SK III Ausg.-Körper (MΩ)", new Approval("RISO", RuleSet.VDE_0701, ProtectionClass.SK_3, RISOProcedure.RISO_2.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));

                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO2_gw_sk2_701", "RISO-2 VDE 0702 SK II Sek.-Körper (MΩ)", new Approval("RISO", RuleSet.VDE_0702, ProtectionClass.SK_2, RISOProcedure.RISO_2.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO2_gw_sk3_701", "RISO-2 VDE 0702 SK III Ausg.-Körper (MΩ)", new Approval("RISO", RuleSet.VDE_0702, ProtectionClass.SK_3, RISOProcedure.RISO_2.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
            }

            //RISO 2 751
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO2_gw_sk1_751", "RISO-2 VDE 0751-1 SK I Sek.-PE (MΩ)", new Approval("RISO", RuleSet.VDE_0751_1, ProtectionClass.SK_1, RISOProcedure.RISO_2.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO2_gw_sk2_751", "RISO-2 VDE 0751-1 SK II Sek.-Körper (MΩ)", new Approval("RISO", RuleSet.VDE_0751_1, ProtectionClass.SK_2, RISOProcedure.RISO_2.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));

            //RISO 2 544
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO2_gw_sk1_544", "RISO-2 VDE 0544-4 SK I Sek.-PE (MΩ)", new Approval("RISO", RuleSet.VDE_0544_4, ProtectionClass.SK_1, RISOProcedure.RISO_2.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO2_gw_sk2_544", "RISO-2 VDE 0544-4 SK II Sek.-Körper (MΩ)", new Approval("RISO", RuleSet.VDE_0544_4, ProtectionClass.SK_2, RISOProcedure.RISO_2.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));

            //RISO 3 701
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO3_gw_sk1_701", "RISO-3 VDE 0701-0702 SK I LN-Sek. (MΩ)", new Approval("RISO", RuleSet.VDE_0701_0702, ProtectionClass.SK_1, RISOProcedure.RISO_3.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO3_gw_sk2_701", "RISO-3 VDE 0701-0702 SK II LN-Sek. (MΩ)", new Approval("RISO", RuleSet.VDE_0701_0702, ProtectionClass.SK_2, RISOProcedure.RISO_3.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO3_gw_sk3_701", "RISO-3 VDE 0701-0702 SK III Eing.-Ausg. (MΩ)", new Approval("RISO", RuleSet.VDE_0701_0702, ProtectionClass.SK_3, RISOProcedure.RISO_3.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));

            //RISO 3 701 only if norm enabled
            if (Constants.ShowNormVDE0701VDE0702)
            {
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO3_gw_sk1_701", "RISO-3 VDE 0701 SK I LN-Sek. (MΩ)", new Approval("RISO", RuleSet.VDE_0701, ProtectionClass.SK_1, RISOProcedure.RISO_3.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO3_gw_sk2_701", "RISO-3 VDE 0701 SK II LN-Sek. (MΩ)", new Approval("RISO", RuleSet.VDE_0701, ProtectionClass.SK_2, RISOProcedure.RISO_3.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO3_gw_sk3_701", "RISO-3 VDE 0701 SK III Eing.-Ausg. (MΩ)", new Approval("RISO", RuleSet.VDE_0701, ProtectionClass.SK_3, RISOProcedure.RISO_3.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));

                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO3_gw_sk1_701", "RISO-3 VDE 0702 SK I LN-Sek. (MΩ)", new Approval("RISO", RuleSet.VDE_0702, ProtectionClass.SK_1, RISOProcedure.RISO_3.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO3_gw_sk2_701", "RISO-3 VDE 0702 SK II LN-Sek. (MΩ)", new Approval("RISO", RuleSet.VDE_0702, ProtectionClass.SK_2, RISOProcedure.RISO_3.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO3_gw_sk3_701", "RISO-3 VDE 0702 SK III Eing.-Ausg. (MΩ)", new Approval("RISO", RuleSet.VDE_0702, ProtectionClass.SK_3, RISOProcedure.RISO_3.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
            }

            //RISO 3 751
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO3_gw_sk1_751_b", "RISO-3 VDE 0751-1 SK I Typ B LN-Sek. (MΩ)", new Approval("RISO", RuleSet.VDE_0751_1, ProtectionClass.SK_1, RISOProcedure.RISO_3.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
            // VDE 0751-1 RISO-3 splits each protection class into three rows with separate
            // property names (the _b, _bf and _cf suffixes) that share the same Approval.
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO3_gw_sk1_751_bf", "RISO-3 VDE 0751-1 SK I Typ BF LN-Sek. (MΩ)", new Approval("RISO", RuleSet.VDE_0751_1, ProtectionClass.SK_1, RISOProcedure.RISO_3.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO3_gw_sk1_751_cf", "RISO-3 VDE 0751-1 SK I Typ CF LN-Sek. (MΩ)", new Approval("RISO", RuleSet.VDE_0751_1, ProtectionClass.SK_1, RISOProcedure.RISO_3.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));

            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO3_gw_sk2_751_b", "RISO-3 VDE 0751-1 SK II Typ B LN-Sek. (MΩ)", new Approval("RISO", RuleSet.VDE_0751_1, ProtectionClass.SK_2, RISOProcedure.RISO_3.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO3_gw_sk2_751_bf", "RISO-3 VDE 0751-1 SK II Typ BF LN-Sek. (MΩ)", new Approval("RISO", RuleSet.VDE_0751_1, ProtectionClass.SK_2, RISOProcedure.RISO_3.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO3_gw_sk2_751_cf", "RISO-3 VDE 0751-1 SK II Typ CF LN-Sek. (MΩ)", new Approval("RISO", RuleSet.VDE_0751_1, ProtectionClass.SK_2, RISOProcedure.RISO_3.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));

            //RISO 3 544  
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO3_gw_sk1_544", "RISO-3 VDE 0544-4 SK I LN-Sek. (MΩ)", new Approval("RISO", RuleSet.VDE_0544_4, ProtectionClass.SK_1, RISOProcedure.RISO_3.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO3_gw_sk2_544", "RISO-3 VDE 0544-4 SK II LN-Sek. (MΩ)", new Approval("RISO", RuleSet.VDE_0544_4, ProtectionClass.SK_2, RISOProcedure.RISO_3.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));

            //RISO 4 0701
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO4_gw_sk1_701", "RISO-4 VDE 0701-0702 SK I LN- ber. Teile ohne PE (MΩ)", new Approval("RISO", RuleSet.VDE_0701_0702, ProtectionClass.SK_1, RISOProcedure.RISO_4.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));

            //RISO 4 0701 only if norm enabled
            if (Constants.ShowNormVDE0701VDE0702)
            {
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO4_gw_sk1_701", "RISO-4 VDE 0701 SK I LN- ber. Teile ohne PE (MΩ)", new Approval("RISO", RuleSet.VDE_0701, ProtectionClass.SK_1, RISOProcedure.RISO_4.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO4_gw_sk1_701", "RISO-4 VDE 0702 SK I LN- ber. Teile ohne PE (MΩ)", new Approval("RISO", RuleSet.VDE_0702, ProtectionClass.SK_1, RISOProcedure.RISO_4.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));
            }

            //RISO 4 751
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO4_gw_sk1_751", "RISO-4 VDE 0751-1 SK I LN- ber. Teile ohne PE (MΩ)", new Approval("RISO", RuleSet.VDE_0751_1, ProtectionClass.SK_1, RISOProcedure.RISO_4.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));

            //RISO 4 544  
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RISO4_gw_sk1_544", "RISO-4 VDE 0544-4 SK I LN- ber. Teile ohne PE (MΩ)", new Approval("RISO", RuleSet.VDE_0544_4, ProtectionClass.SK_1, RISOProcedure.RISO_4.Instance), RENRIDOR.Core.Gui.Ratings.LowerIsWeaker.Instance));



            //RISO prüfspannungen
            threshold = new ChangeAbleValue("Threshold", "RISO_gw_uiso", "Prüfspannung LN/Eing.-PE/Körp. (V)", new List<Approval> { new Approval("RISO", null, null, RISOProcedure.RISO_1.Instance) }, null, null);
            // Each of the three test-voltage entries gets its own IntegerMask instance with the
            // same arguments.
            threshold.Mask = new RENRIDOR.Core.Gui.Masks.IntegerMask(1000, 100);
            ChangeAbleValues.Add(threshold);
            // One test-voltage value serves two procedures, RISO_2 and RISO_Out, so it appears
            // wherever either procedure is selected.
            threshold = new ChangeAbleValue("Threshold", "RISO_gw_uiso_sek_pe", "Prüfspannung Sek./Ausg.-PE/Körp. (V)", new List<Approval> { new Approval("RISO", null, null, RISOProcedure.RISO_2.Instance), new Approval("RISO", null, null, RISOProcedure.RISO_Out.Instance) }, null, null);
            threshold.Mask = new RENRIDOR.Core.Gui.Masks.IntegerMask(1000, 100);
            ChangeAbleValues.Add(threshold);
            threshold = new ChangeAbleValue("Threshold", "RISO_gw_uiso_prim_sek", "Prüfspannung LN/Eing.-Sek./Ausg. (V)", new List<Approval> { new Approval("RISO", null, null, RISOProcedure.RISO_3.Instance), new Approval("RISO", null, null, RISOProcedure.RISO_4.Instance) }, null, null);
            threshold.Mask = new RENRIDOR.Core.Gui.Masks.IntegerMask(1000, 100);
            ChangeAbleValues.Add(threshold);



            //IABL 701
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "IABL_gw_sk1_701", "IPE VDE 0701-0702 SK I (mA)", new List<Approval> { new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, IAblProcedure.Instance), new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, IPEProcedure.Instance), new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, FunctionalProcedure.Instance) }));
            //IABL 701 only if norm enabled
            if (Constants.ShowNormVDE0701VDE0702)
            {
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "IABL_gw_sk1_701", "IPE VDE 0701 SK I (mA)", new List<Approval> { new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0701, ProtectionClass.SK_1, IAblProcedure.Instance), new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0701, ProtectionClass.SK_1, IPEProcedure.Instance), new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0701, ProtectionClass.SK_1, FunctionalProcedure.Instance) }));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "IABL_gw_sk1_701", "IPE VDE 0702 SK I (mA)", new List<Approval> { new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0702, ProtectionClass.SK_1, IAblProcedure.Instance), new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0702, ProtectionClass.SK_1, IPEProcedure.Instance), new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0702, ProtectionClass.SK_1, FunctionalProcedure.Instance) }));
            }
            //IABL 751
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "IABL_gw_sk1_751", "IAbl VDE 0751-1 SK I (mA)", new List<Approval> { new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0751_1, ProtectionClass.SK_1, IAblProcedure.Instance), new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0751_1, ProtectionClass.SK_1, PAblProcedure.Instance), new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0751_1, ProtectionClass.SK_1, FunctionalProcedure.Instance) }));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "IABL_gw_sk2_751", "IAbl VDE 0751-1 SK II (mA)", new List<Approval> { new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0751_1, ProtectionClass.SK_2, IAblProcedure.Instance), new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0751_1, ProtectionClass.SK_2, FunctionalProcedure.Instance), new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0751_1, ProtectionClass.SK_2, PAblProcedure.Instance) }));
            //IABL 544
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "IABL_gw_sk1_544", "IAbl VDE 0544-4 SK I (mA)", new List<Approval> { new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0544_4, ProtectionClass.SK_1, IAblProcedure.Instance), new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0544_4, ProtectionClass.SK_1, IPEProcedure.Instance), new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0544_4, ProtectionClass.SK_1, FunctionalProcedure.Instance) }));

            //IBER-Test
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "IBER_gw_ib_701", "IBer VDE 0701-0702 (mA)", new List<Approval> { new Approval(IBerProcedure.Instance.Name, RuleSet.VDE_0701_0702, null, IBerProcedure.Instance), new Approval(IBerProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_2, FunctionalProcedure.Instance) }));
            //IBER-Test only if norm enabled
            if (Constants.ShowNormVDE0701VDE0702)
            {
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "IBER_gw_ib_701", "IBer VDE 0701 (mA)", new List<Approval> { new Approval(IBerProcedure.Instance.Name, RuleSet.VDE_0701, null, IBerProcedure.Instance), new Approval(IBerProcedure.Instance.Name, RuleSet.VDE_0701, ProtectionClass.SK_2, FunctionalProcedure.Instance) }));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "IBER_gw_ib_701", "IBer VDE 0702 (mA)", new List<Approval> { new Approval(IBerProcedure.Instance.Name, RuleSet.VDE_0702, null, IBerProcedure.Instance), new Approval(IBerProcedure.Instance.Name, RuleSet.VDE_0702, ProtectionClass.SK_2, FunctionalProcedure.Instance) }));
            }
            //IBER-Test 544
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "IBER_gw_ib_544", "IBer VDE 0544-4 (mA)", new List<Approval> { new Approval(IBerProcedure.Instance.Name, RuleSet.VDE_0544_4, null, IBerProcedure.Instance), new Approval(IBerProcedure.Instance.Name, RuleSet.VDE_0544_4, ProtectionClass.SK_2, FunctionalProcedure.Instance) }));

            //IBER-Ausgangstest
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "IBER_gw_ib_544_ausg", "IBer VDE 0544-4 Schweißausgang (mA)", new Approval(IBerProcedure.Instance.Name, RuleSet.VDE_0544_4, null, IBerAusgProcedure.Instance)));

            //IPABL_gw_sk1_bf_ac_751
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "IPABL_gw_sk1_bf_ac_751", "IPAbl VDE 0751-1 SK I Typ BF (mA) (AC)", new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0751_1, ProtectionClass.SK_1, PAblProcedure.Instance)));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "IPABL_gw_sk1_cf_ac_751", "IPAbl VDE 0751-1 SK I Typ CF (mA) (AC)", new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0751_1, ProtectionClass.SK_1, PAblProcedure.Instance)));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "IPABL_gw_sk1_bf_dc_751", "IPAbl VDE 0751-1 SK I Typ BF (mA) (DC)", new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0751_1, ProtectionClass.SK_1, PAblProcedure.Instance)));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "IPABL_gw_sk1_cf_dc_751", "IPAbl VDE 0751-1 SK I Typ CF (mA) (DC)", new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0751_1, ProtectionClass.SK_1, PAblProcedure.Instance)));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "IPABL_gw_sk2_bf_ac_751", "IPAbl VDE 0751-1 SK II Typ BF (mA) (AC)", new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0751_1, ProtectionClass.SK_2, PAblProcedure.Instance)));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "IPABL_gw_sk2_cf_ac_751", "IPAbl VDE 0751-1 SK II Typ CF (mA) (AC)", new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0751_1, ProtectionClass.SK_2, PAblProcedure.Instance)));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "IPABL_gw_sk2_bf_dc_751", "IPAbl VDE 0751-1 SK II Typ BF (mA) (DC)", new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0751_1, ProtectionClass.SK_2, PAblProcedure.Instance)));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "IPABL_gw_sk2_cf_dc_751", "IPAbl VDE 0751-1 SK II Typ CF (mA) (DC)", new Approval(IAblProcedure.Instance.Name, RuleSet.VDE_0751_1, ProtectionClass.SK_2, PAblProcedure.Instance)));

            //PELV-Test 701-702
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "UA_gw_701", "Max. Ausgangsspg. VDE 0701-0702 (V)", new List<Approval> { new Approval(PELVProcedure.Instance.Name, RuleSet.VDE_0701_0702, null, PELVProcedure.Instance), new Approval(PELVProcedure.Instance.Name, RuleSet.VDE_0701_0702, null, SchwProcedure.Instance) }));
            //PELV-Test 701 only if norm enabled
            if (Constants.ShowNormVDE0701VDE0702)
            {
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "UA_gw_701", "Max. Ausgangsspg. VDE 0701 (V)", new List<Approval> { new Approval(PELVProcedure.Instance.Name, RuleSet.VDE_0701, null, PELVProcedure.Instance), new Approval(PELVProcedure.Instance.Name, RuleSet.VDE_0701, null, SchwProcedure.Instance) }));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "UA_gw_701", "Max. Ausgangsspg. VDE 0702 (V)", new List<Approval> { new Approval(PELVProcedure.Instance.Name, RuleSet.VDE_0702, null, PELVProcedure.Instance), new Approval(PELVProcedure.Instance.Name, RuleSet.VDE_0702, null, SchwProcedure.Instance) }));
            }
            //PELV-Test 544
            UaAC = new ChangeAbleValue("Threshold", "UA_gw_544_ac", "Max. (U0, US, UR) VDE 0544-4 (V) (AC)", new List<Approval> { new Approval(PELVProcedure.Instance.Name, RuleSet.VDE_0544_4, null, PELVProcedure.Instance), new Approval(PELVProcedure.Instance.Name, RuleSet.VDE_0544_4, null, SchwProcedure.Instance) }, null, OnlyHigher.Instance, WorkingList, "UA_gw_544_u0_ac");
            // Attached before the generic ValueChanged handler added in the loop below, so on each
            // change this runs first, then ChangedList is set.
            UaAC.ValueChanged += pelvACChangedCheck;
            ChangeAbleValues.Add(UaAC);
            UaDC = new ChangeAbleValue("Threshold", "UA_gw_544_dc", "Max. (U0, US, UR) VDE 0544-4 (V) (DC)", new List<Approval> { new Approval(PELVProcedure.Instance.Name, RuleSet.VDE_0544_4, null, PELVProcedure.Instance), new Approval(PELVProcedure.Instance.Name, RuleSet.VDE_0544_4, null, SchwProcedure.Instance) }, null, OnlyHigher.Instance, WorkingList, "UA_gw_544_upeak");
            UaDC.ValueChanged += pelvDCChangedCheck;
            ChangeAbleValues.Add(UaDC);
            // When the AC hazard limit changes, UaAC is refreshed, since UaAC was built with this
            // property name as its companion.
            threshold = new ChangeAbleValue("Threshold", "UA_gw_544_u0_ac", "Max. Grenzwert Gefährdung AC (48 V / 80 V)", new List<Approval> { new Approval(PELVProcedure.Instance.Name, RuleSet.VDE_0544_4, null, PELVProcedure.Instance), new Approval(PELVProcedure.Instance.Name, RuleSet.VDE_0544_4, null, SchwProcedure.Instance) }, null, Irrelevant.Instance);
            threshold.ValueChanged += (o, e) => { UaAC.Refresh(); };
            ChangeAbleValues.Add(threshold);
            threshold = new ChangeAbleValue("Threshold", "UA_gw_544_upeak", "Max. Peakwert VDE 0544-4 (V)", new List<Approval> { new Approval(PELVProcedure.Instance.Name, RuleSet.VDE_0544_4, null, PELVProcedure.Instance), new Approval(PELVProcedure.Instance.Name, RuleSet.VDE_0544_4, null, SchwProcedure.Instance) }, null, Irrelevant.Instance);
            // Same coupling for the DC side: changing the peak limit refreshes UaDC.
            threshold.ValueChanged += (o, e) => { UaDC.Refresh(); };
            ChangeAbleValues.Add(threshold);


            //RCD AUSLÖSEZEIT TEST               
            if (Constants.ShowNormVDE0701VDE0702)
            {
                // dynamisch gewählt <<
                PRCDCurrent = new ChangeAbleValue("Threshold", "RCD_gw_iausl", "Auslösestrom I-Nenn (mA)", new List<Approval> { new Approval(PRCDProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, PRCDProcedure.Instance), new Approval(PRCDProcedure.Instance.Name, RuleSet.VDE_0701, ProtectionClass.SK_1, PRCDProcedure.Instance), new Approval(PRCDProcedure.Instance.Name, RuleSet.VDE_0702, ProtectionClass.SK_1, PRCDProcedure.Instance) }, new List<float> { 10f, 30f, 100f, 300f } );
                PRCDDCCurrent = new ChangeAbleValue("Threshold", "RCD_gw_iausl_DC", "Auslösestrom I-Nenn DC (mA)", new List<Approval> { new Approval(PRCDDCProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, PRCDDCProcedure.Instance), new Approval(PRCDDCProcedure.Instance.Name, RuleSet.VDE_0701, ProtectionClass.SK_1, PRCDDCProcedure.Instance), new Approval(PRCDDCProcedure.Instance.Name, RuleSet.VDE_0702, ProtectionClass.SK_1, PRCDDCProcedure.Instance) }, new List<float> { 6f, 10f, 30f } );
                // >>
            }
            else
            {
                // dynamisch gewählt <<
                PRCDCurrent = new ChangeAbleValue("Threshold", "RCD_gw_iausl", "Auslösestrom I-Nenn (mA)", new List<Approval> { new Approval(PRCDProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, PRCDProcedure.Instance) }, new List<float> { 10f, 30f, 100f, 300f });
                PRCDDCCurrent = new ChangeAbleValue("Threshold", "RCD_gw_iausl_DC", "Auslösestrom I-Nenn DC (mA)", new List<Approval> { new Approval(PRCDDCProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, PRCDDCProcedure.Instance) }, new List<float> { 6f, 10f, 30f });
                // >>
            }
            // PRCDCurrent is added here, after the if/else, so its position in the list is the
            // same whichever branch built it.
            ChangeAbleValues.Add(PRCDCurrent);
            // The trip-time and touch-voltage rows outside the flag are approved only for VDE
            // 0701-0702. Their VDE 0701 and 0702 copies follow inside the flag block, reusing the
            // same property names.
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RCD_gw_tausl_1I", "Auslösezeit 1xI-Nenn (ms)", new Approval(PRCDProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, PRCDProcedure.Instance)));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RCD_gw_tausl_5I", "Auslösezeit 5xI-Nenn (ms)", new Approval(PRCDProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, PRCDProcedure.Instance)));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RCD_gw_tausl_1_2I", "Auslösezeit 1/2xI-Nenn (ms)", new Approval(PRCDProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, PRCDProcedure.Instance)));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RCD_gw_u_ber", "Max. Berührungsspannung (V)", new Approval(PRCDProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, PRCDProcedure.Instance)));
            // The DC current row sits after the AC trip-time rows and before the DC trip-time row,
            // which fixes their display order on the PRCD-DC page.
            ChangeAbleValues.Add(PRCDDCCurrent);
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RCD_gw_tausl_1I_DC", "Auslösezeit 1xI-Nenn DC (ms)", new Approval(PRCDDCProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, PRCDDCProcedure.Instance)));
            if (Constants.ShowNormVDE0701VDE0702)
            {
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RCD_gw_tausl_1I", "Auslösezeit 1xI-Nenn (ms)", new Approval(PRCDProcedure.Instance.Name, RuleSet.VDE_0701, ProtectionClass.SK_1, PRCDProcedure.Instance)));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RCD_gw_tausl_5I", "Auslösezeit 5xI-Nenn (ms)", new Approval(PRCDProcedure.Instance.Name, RuleSet.VDE_0701, ProtectionClass.SK_1, PRCDProcedure.Instance)));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RCD_gw_tausl_1_2I", "Auslösezeit 1/2xI-Nenn (ms)", new Approval(PRCDProcedure.Instance.Name, RuleSet.VDE_0701, ProtectionClass.SK_1, PRCDProcedure.Instance)));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RCD_gw_u_ber", "Max. Berührungsspannung (V)", new Approval(PRCDProcedure.Instance.Name, RuleSet.VDE_0701, ProtectionClass.SK_1, PRCDProcedure.Instance)));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RCD_gw_tausl_1I", "Auslösezeit 1xI-Nenn (ms)", new Approval(PRCDProcedure.Instance.Name, RuleSet.VDE_0702, ProtectionClass.SK_1, PRCDProcedure.Instance)));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RCD_gw_tausl_5I", "Auslösezeit 5xI-Nenn (ms)", new Approval(PRCDProcedure.Instance.Name, RuleSet.VDE_0702, ProtectionClass.SK_1, PRCDProcedure.Instance)));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RCD_gw_tausl_1_2I", "Auslösezeit 1/2xI-Nenn (ms)", new Approval(PRCDProcedure.Instance.Name, RuleSet.VDE_0702, ProtectionClass.SK_1, PRCDProcedure.Instance)));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RCD_gw_u_ber", "Max. Berührungsspannung (V)", new Approval(PRCDProcedure.Instance.Name, RuleSet.VDE_0702, ProtectionClass.SK_1, PRCDProcedure.Instance)));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RCD_gw_tausl_1I_DC", "Auslösezeit 1xI-Nenn DC (ms)", new Approval(PRCDDCProcedure.Instance.Name, RuleSet.VDE_0701, ProtectionClass.SK_1, PRCDDCProcedure.Instance)));
                ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "RCD_gw_tausl_1I_DC", "Auslösezeit 1xI-Nenn DC (ms)", new Approval(PRCDDCProcedure.Instance.Name, RuleSet.VDE_0702, ProtectionClass.SK_1, PRCDDCProcedure.Instance)));

            }

            //EV AUSLÖSEZEIT TEST
            if (Constants.ShowNormVDE0701VDE0702)
            {
                // Mode 2 mains plug offers eight currents (6 to 63 A), while the car plug and Mode
                // 3 cable offer four (13 to 63 A). These lists are the only choices the rows
                // present.
                EVMode2MainsPlug = new ChangeAbleValue("Threshold", "Ev_gw_Imax_AC_Mains_Plug", "Mode 2: Steckertyp Netzseite (A)", new List<Approval> { new Approval(EVProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, EVProcedure.Instance), new Approval(EVProcedure.Instance.Name, RuleSet.VDE_0701, ProtectionClass.SK_1, EVProcedure.Instance), new Approval(EVProcedure.Instance.Name, RuleSet.VDE_0702, ProtectionClass.SK_1, EVProcedure.Instance) }, new List<float> { 6f, 8f, 10f, 13f, 16f, 20f, 32f, 63f });
                EVMode2CarPlug = new ChangeAbleValue("Threshold", "Ev_gw_Imax_AC_Car_Plug", "Mode 2: Steckertyp Fahrzeugseite (A)", new List<Approval> { new Approval(EVProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, EVProcedure.Instance), new Approval(EVProcedure.Instance.Name, RuleSet.VDE_0701, ProtectionClass.SK_1, EVProcedure.Instance), new Approval(EVProcedure.Instance.Name, RuleSet.VDE_0702, ProtectionClass.SK_1, EVProcedure.Instance) }, new List<float> { 13f, 20f, 32f, 63f });
                EVMode3CableCurrent = new ChangeAbleValue("Threshold", "Ev_gw_Imax_AC", "Mode 3: Ladekabeltyp (A)", new List<Approval> { new Approval(EVProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, EVProcedure.Instance), new Approval(EVProcedure.Instance.Name, RuleSet.VDE_0701, ProtectionClass.SK_1, EVProcedure.Instance), new Approval(EVProcedure.Instance.Name, RuleSet.VDE_0702, ProtectionClass.SK_1, EVProcedure.Instance) }, new List<float> { 13f, 20f, 32f, 63f });
            }
            else
            {
                EVMode2MainsPlug = new ChangeAbleValue("Threshold", "Ev_gw_Imax_AC_Mains_Plug", "Mode 2: Steckertyp Netzseite (A)", new List<Approval> { new Approval(EVProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, EVProcedure.Instance)}, new List<float> { 6f, 8f, 10f, 13f, 16f, 20f, 32f, 63f });
                EVMode2CarPlug = new ChangeAbleValue("Threshold", "Ev_gw_Imax_AC_Car_Plug", "Mode 2: Steckertyp Fahrzeugseite (A)", new List<Approval> { new Approval(EVProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, EVProcedure.Instance)}, new List<float> { 13f, 20f, 32f, 63f });
                EVMode3CableCurrent = new ChangeAbleValue("Threshold", "Ev_gw_Imax_AC", "Mode 3: Ladekabeltyp (A)", new List<Approval> { new Approval(EVProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, EVProcedure.Instance)}, new List<float> { 13f, 20f, 32f, 63f });
            }
            ChangeAbleValues.Add(EVMode2MainsPlug);
            ChangeAbleValues.Add(EVMode2CarPlug);
            ChangeAbleValues.Add(EVMode3CableCurrent);
            // These six EV timing rows are approved only for VDE 0701-0702 and have no 0701 or
            // 0702 variants. CheckEvThresholds looks them up by property name, so renaming one
            // here breaks its Find call.
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "Ev_gw_MinTimeModeA", "Verweilzeit CP-State A (s)", new Approval(EVProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, EVProcedure.Instance)));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "Ev_gw_MinTimeModeB", "Verweilzeit CP-State B (s)", new Approval(EVProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, EVProcedure.Instance)));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "Ev_gw_MinTimeAfterFailure", "Reset-Zeit nach Fehler (s)", new Approval(EVProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, EVProcedure.Instance)));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "Ev_gw_ErrorModeEDisconTime", "Auslösezeit CP short (ms)", new Approval(EVProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, EVProcedure.Instance)));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "Ev_gw_ErrorPeOpenDisconTime", "Auslösezeit PE open (ms)", new Approval(EVProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, EVProcedure.Instance)));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "Ev_gw_ErrorDiShDisconTime", "Auslösezeit Diode Short (ms)", new Approval(EVProcedure.Instance.Name, RuleSet.VDE_0701_0702, ProtectionClass.SK_1, EVProcedure.Instance)));


            //KABEL-TEST
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "KABEL_gw_r_leit", "R-Leitung  pro Leiter (Ω)", new Approval(KabelProcedure.Instance.Name, null, null, KabelProcedure.Instance)));
            // Reuses the CableLength and CableCrossSection property names of the RPE entries, with
            // a "_Device" list name under KabelProcedure, so both pages edit the same values.
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "CableLength", "Leitungslänge (m)", new Approval(KabelProcedure.Instance.Name + "_Device", null, null, KabelProcedure.Instance)));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "CableCrossSection", "Leitungsquerschnitt (mm²)", new Approval(KabelProcedure.Instance.Name + "_Device", null, null, KabelProcedure.Instance)));
            ChangeAbleValues.Add(new ChangeAbleValue("Threshold", "CableConductorCount", "Anzahl Leiter", new Approval(KabelProcedure.Instance.Name + "_Device", null, null, KabelProcedure.Instance), new IntegerMask(null, 0)));


            //TIMING
            ChangeAbleValues.Add(new ChangeAbleValue("Timing", "GW_Testzeit_rsl", "Testzeit RPE-Test (s)", new Approval(new List<string> { Timings.Instance.Name }, null, null, new List<Procedure>{RPEProcedure.Instance})));

            ChangeAbleValues.Add(new ChangeAbleValue("Timing", "GW_Testzeit_riso", "Testzeit RISO-Test (s)", new Approval(new List<string> { Timings.Instance.Name }, null, null, new List<Procedure>{
            RISOProcedure.RISO_1.Instance, RISOProcedure.RISO_2.Instance, RISOProcedure.RISO_3.Instance, RISOProcedure.RISO_4.Instance, RISOProcedure.RISO_Out.Instance})));

            ChangeAbleValues.Add(new ChangeAbleValue("Timing", "GW_Testzeit_iabl", "Testzeit IABL-Test (s)", new Approval(new List<string> { Timings.Instance.Name }, null, null, new List<Procedure>{
            IAblProcedure.Instance, IPEProcedure.Instance})));

            ChangeAbleValues.Add(new ChangeAbleValue("Timing", "GW_Testzeit_pabl", "Testzeit PABL-Test (s)", new Approval(new List<string> { Timings.Instance.Name }, null, null, new List<Procedure>{
            PAblProcedure.Instance})));

            ChangeAbleValues.Add(new ChangeAbleValue("Timing", "GW_Testzeit_iber", "Testzeit IBER-Test (s)", new Approval(new List<string> { Timings.Instance.Name }, null, null, new List<Procedure>{
            IBerProcedure.Instance})));

            ChangeAbleValues.Add(new ChangeAbleValue("Timing", "GW_Testzeit_iber_ausg", "Testzeit IBER-Ausgangstest (s)", new Approval(new List<string> { Timings.Instance.Name }, null, null, new List<Procedure>{
            IBerAusgProcedure.Instance})));

            ChangeAbleValues.Add(new ChangeAbleValue("Timing", "GW_Testzeit_funkt", "Testzeit Funktionstest (s)", new Approval(new List<string> { Timings.Instance.Name }, null, null, new List<Procedure>{
            FunctionalProcedure.Instance})));

            ChangeAbleValues.Add(new ChangeAbleValue("Timing", "GW_Testzeit_pelv", "Testzeit Ua-Test (s)", new Approval(new List<string> { Timings.Instance.Name }, null, null, new List<Procedure>{
            PELVProcedure.Instance})));

            ChangeAbleValues.Add(new ChangeAbleValue("Timing", "GW_Testzeit_u_schw", "Testzeit U-Schweiß-Test (s)", new Approval(new List<string> { Timings.Instance.Name }, null, null, new List<Procedure>{
            SchwProcedure.Instance})));

            ChangeAbleValues.Add(new ChangeAbleValue("Timing", "GW_Testzeit_prcd", "Testzeit PRCD-Test (s)", new Approval(new List<string> { Timings.Instance.Name }, null, null, new List<Procedure>{
            PRCDProcedure.Instance})));

            ChangeAbleValues.Add(new ChangeAbleValue("Timing", "GW_Testzeit_kabel", "Testzeit Kabel-Test (s)", new Approval(new List<string> { Timings.Instance.Name }, null, null, new List<Procedure>{
            KabelProcedure.Instance})));

            // Instead of a procedure list, this row is listed under two names and filtered by a
            // predicate on AllowPolarityChanges.
            threshold = new ChangeAbleValue("Timing", "GW_Testzeit_umpolung", "Verzögerungszeit Netzumpolung (ms)", new Approval(new List<string> { Timings.Instance.Name, "Umpolzeit" }, null, null, procedures: null, 
                expression: (p) => p.AllowPolarityChanges
                ));
            threshold.Mask = new IntegerMask(65535, 0);
            ChangeAbleValues.Add(threshold);

            //Attach events
            foreach (ChangeAbleValue value in ChangeAbleValues)
            {
                // Each row change only sets ChangedList. Nothing is written to the device until
                // save or overwrite.
                value.ValueChanged += ValueChanged;
                // One subscription per row is added to Changed, and Refresh raises Changed. The
                // try/catch keeps a failing row from throwing through the event, so the remaining
                // rows still reload.
                Changed += (o,e) =>
                {
                    try
                    {
                        value.Refresh();
                    }
                    catch (Exception ex)
                    {
                        Telveren.Globals.Logger.LogException(ex);
                    }
                };
            }

            // KeyPreview makes the form see key presses before the focused row control.
            KeyPreview = true;
            KeyPress += ThresholdForm_KeyPress;
            // Must come after UaAC and UaDC are built, because the setter writes their DefaultObj.
            // It also forces AllowDelete to false.
            WorkingList = null;
            // Builds the initial overview, since ListName is still null and Device unset at this
            // point.
            Refresh();
        }

        /// <summary>
        /// Makes AC and DC output limits exclusive. Any DC value other than zero (null included)
        /// zeroes the AC limit and rebuilds the page so the change shows. The AC handler below
        /// mirrors this.
        /// </summary>
        public void pelvDCChangedCheck(object sender, EventArgs e)
        {
            if (WorkingList.UA_gw_544_dc != 0 || WorkingList.UA_gw_544_dc == null)
            {
                WorkingList.UA_gw_544_ac = 0;
                Refresh();
            }
        }
        public void pelvACChangedCheck(object sender, EventArgs e)
        {
            if (WorkingList.UA_gw_544_ac != 0 || WorkingList.UA_gw_544_ac == null)
            {
                WorkingList.UA_gw_544_dc = 0;
                Refresh();
            }
        }

        /// <summary>
        /// The setter also retargets UaAC and UaDC at the new list and resets AllowDelete to false.
        /// Getting it before any list is assigned returns null, and the PELV handlers and
        /// OnSwitchTo then dereference null.
        /// </summary>
        public ThresholdList WorkingList { get { return (ThresholdList)mainList.PersistentObject; } set { mainList.PersistentObject = value; UaAC.DefaultObj = value; UaDC.DefaultObj = value; AllowDelete = false; } }

        /// <summary>
        /// Backing delegate for Changed. It is private so only Refresh can raise it.
        /// </summary>
        private EventHandler _Changed { get; set; }

        public event EventHandler Changed { add { _Changed += value; } remove { _Changed -= value; } }

        /// <summary>
        /// doRefresh false lets Refresh add all labels and spacers first, then redraw once through
        /// mainList.FullRefresh.
        /// </summary>
        public void AddLabelToList(TelverenList list,string text, EventHandler clickEvent = null, bool doRefresh = true)
        {
            list.AddItem(new RENRIDOR.Core.Gui.Controls.TelverenListText(list, text, "", clickEvent), doRefresh);
            list.AddSpacer(doRefresh);
        }

        void ValueChanged(object sender, EventArgs e)
        {
            // Only marks the list dirty. It reads no value and does not refresh.
            ChangedList = true;
        }

        /// <summary>
        /// Because 36/37/38 have back 39/40/41 and vice versa, create new decision making.
        /// </summary>
        void CheckEvThresholds()
        {
            // Setting Used to true before the generation loop in Refresh hides a row, because the
            // loop skips entries already Used. EV procedure ids 36, 37 and 38 hide the Mode 3
            // cable row. Ids 39, 40 and 41 hide both Mode 2 plug rows and the six EV timing rows.
            // Any other id, or no device, hides nothing.
            if(Device!=null && Device.EvProcedure != null)
            {
                if(Device.EvProcedure.Id.Equals(36) || Device.EvProcedure.Id.Equals(37) || 
                    Device.EvProcedure.Id.Equals(38))
                {
                    EVMode3CableCurrent.Used = true;
                } else if (Device.EvProcedure.Id.Equals(39) || Device.EvProcedure.Id.Equals(40) || 
                    Device.EvProcedure.Id.Equals(41))
                {
                    EVMode2CarPlug.Used = true;
                    EVMode2MainsPlug.Used = true;
                    // Find relies on each of these property names having been added once in the
                    // constructor. A missing name would return null and throw here.
                    ChangeAbleValues.Find(x => x.Property.Equals("Ev_gw_MinTimeModeA")).Used = true;
                    ChangeAbleValues.Find(x => x.Property.Equals("Ev_gw_MinTimeModeB")).Used = true;
                    ChangeAbleValues.Find(x => x.Property.Equals("Ev_gw_MinTimeAfterFailure")).Used = true;
                    ChangeAbleValues.Find(x => x.Property.Equals("Ev_gw_ErrorModeEDisconTime")).Used = true;
                    ChangeAbleValues.Find(x => x.Property.Equals("Ev_gw_ErrorPeOpenDisconTime")).Used = true;
                    ChangeAbleValues.Find(x => x.Property.Equals("Ev_gw_ErrorDiShDisconTime")).Used = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds mainList from scratch on each call. It then raises Changed so every row reloads
        /// its value, and sets the footer buttons for the current page.
        /// </summary>
        public override void Refresh()
        {
            mainList.Clear();

            // Example: Procedures null gives { null }, so each value is checked once with a null
            // procedure. Two procedures mean up to two checks per value.
            List<Procedure> procedures = Procedures != null ? Procedures : new List<Procedure> { null };


            if(ListName == null)
            {
                // Fixed order of the overview labels. A category shows only if at least one value
                // passes Check for it.
                List<string> lists = new List<string> { RPEProcedure.Instance.Name, "RISO", KabelProcedure.Instance.Name,
                    PELVProcedure.Instance.Name, PRCDProcedure.Instance.Name, IBerProcedure.Instance.Name,
                    IAblProcedure.Instance.Name, PRCDDCProcedure.Instance.Name, EVProcedure.Instance.Name,
                    Timings.Instance.Name
                };

                if (ChangeAbleValues != null)
                {
                    foreach (string defaultListName in lists)
                    {


                        foreach (Procedure procedure in procedures)
                        {
                            // The list name gets "_Device" when a Device is set. So the cable rows
                            // registered under "_Device" names are matched only in device mode.
                            if (ChangeAbleValues.Where
                                (
                                    c => c.Check(defaultListName + (Device!= null ? "_Device" : ""), RuleSet, ProtectionClass, procedure)
                                ).Count() > 0)
                            {

                                // The label's click handler calls SwitchPage with that category
                                // name. Each iteration captures its own defaultListName.
                                AddLabelToList(mainList, defaultListName, (o, e) => { SwitchPage(defaultListName); }, false);
                                // Stops after the first matching procedure so a category is
                                // labelled once, however many procedures match.
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                if (ChangeAbleValues != null)
                {
                    foreach (var c in ChangeAbleValues)
                    {
                        // Clears the marks from the previous build so every value can be generated
                        // again. CheckEvThresholds then re-marks the EV rows to hide.
                        c.Used = false;
                    }

                    CheckEvThresholds();

                    foreach (var c in ChangeAbleValues)
                    {

                        foreach (Procedure procedure in procedures)
                        {
                            // Used also stops one value from being generated twice when several
                            // procedures in Procedures pass its Check.
                            if (!c.Used && c.Check(ListName + (Device != null ? "_Device" : ""), RuleSet, ProtectionClass, procedure))
                            {
                                // The PRCD-DC page shows only values whose Name contains "DC".
                                // Others that pass Check are skipped and stay unmarked.
                                if (ListName.Equals("PRCD-DC"))
                                {
                                    if (c.Name.Contains("DC"))
                                    {
                                        c.Generate(mainList, false);
                                        c.Used = true;
                                    }
                                } else if (ListName.Equals("PRCD"))
                                {
                                    // On the PRCD page of a device with an EV procedure, the 1x
                                    // and 1/2x trip-time rows are left out. The 5x row and touch
                                    // voltage remain.
                                    if (Device != null && Device.EvProcedure != null)
                                    {
                                        if ( !c.Property.ToString().Equals("RCD_gw_tausl_1I") &&
                                            !c.Property.ToString().Equals("RCD_gw_tausl_1_2I"))
                                        {
                                            c.Generate(mainList, false);
                                            c.Used = true;
                                        }
                                    }
                                    else
                                    {
                                        c.Generate(mainList, false);
                                        c.Used = true;
                                    }
                                }
                                else
                                {
                                    c.Generate(mainList, false);
                                    c.Used = true;
                                }
                            }
                        }
                    }
                }
            }
            // Raises Changed after the rows exist, so each row's Refresh handler from the
            // constructor runs on the new content.
            if (_Changed != null)
            {
                _Changed(this, EventArgs.Empty);
            }
            // On a category page only the save button shows, labelled "Ok", and it returns to the
            // overview.
            if(SwitchedPage)
            {
                writeDefaultsButton.Visible = false;
                deleteButton.Visible = false;
                resetButton.Visible = false;
                backButton.Visible = false;
                saveButton.Visible = true;
                saveButton.Text = Telveren.Globals.Translator._("Ok");
                saveButton.Refresh();
            }
            else
            {
                // Reset is shown exactly when delete is hidden, so the two never appear together.
                writeDefaultsButton.Visible = AllowWrite;
                deleteButton.Visible = AllowDelete;
                resetButton.Visible = !AllowDelete;
                backButton.Visible = true;
                saveButton.Visible = AllowSave;
                saveButton.Text = Telveren.Globals.Translator._("Speichern");
                saveButton.Refresh();
            }
            // Draws the list once after all rows were added with doRefresh false.
            mainList.FullRefresh();
            base.Refresh();
        }

        public void SwitchPage(string page)
        {
            // Marks the category view so the back and save buttons return to the overview instead
            // of closing the form.
            SwitchedPage = true;
            ListName = page;
            Refresh();
        }

        private bool SwitchedPage { get; set; }

        private void backButton_Click(object sender, System.EventArgs e)
        {
            // On a category page this only returns to the overview. On the overview it closes the
            // form without saving.
            if(SwitchedPage)
            {
                SwitchedPage = false;
                ListName = null;
                Refresh();
            } else
            {
                Pop(1);
            }
        }

        public override void OnSwitchTo()
        {
            base.OnSwitchTo();
            // Copies the active device's cable values into the list being edited, so the cable
            // rows start from the device's data. WorkingList must already be assigned.
            WorkingList.CableLength = CableLength;
            WorkingList.CableCrossSection = CableCrossSection;
            WorkingList.CableConductorCount = CableConductorCount;
            Refresh();
            // Cleared after Refresh, so whatever the reload triggers, the form starts out with
            // ChangedList false.
            ChangedList = false;
        }

        private void resetButton_Click(object sender, EventArgs e)
        {
            // Runs only after the user confirms the warning about returning limits to their
            // delivery state.
            if (QuestionPopup.ShowDialog(Telveren.Globals.Translator._("Warnung"), Telveren.Globals.Translator._("Die Grenzwerte werden auf den Auslieferungszustand gesetzt. Wollen Sie fortfahren?"), "Ja", "", "Nein"))
            {
                try
                {
                    Telveren.Globals.ShowWait(Telveren.Globals.Translator._("Wird zurückgesetzt..."));

                    //Reset-Befehl
                    for (int i = 0; i < 3; i++)
                    {
                        if (Procedure.SystemReset.SyncSend())
                        {
                            break;
                        }
                    }

                    // The event is never signalled, so this is a fixed five-second pause after the
                    // reset command before communication is reinitialised.
                    new ManualResetEvent(false).WaitOne(5000);

                    //Komm. neu init.
                    Procedure.InitDevice();


                    //Grenzwert Werkseinstellungen schreiben und lesen
                    ThresholdList.ResetToDefault();

                    // With a device, cable defaults of 5 m and 1.5 mm² and the protection class's
                    // wire count go both to the active device and to WorkingList, so the two
                    // match.
                    if (Device != null)
                    {
                        CableLength = 5;
                        CableCrossSection = 1.5;
                        CableConductorCount = Device.ProtectionClass.WireCount;
                        WorkingList.CableLength = 5;
                        WorkingList.CableCrossSection = 1.5;
                        WorkingList.CableConductorCount = Device.ProtectionClass.WireCount;
                    }

                    // Reloads WorkingList from the factory settings just restored, then rebuilds
                    // the page to show them.
                    WorkingList.InitFromCurrentSetting();

                    Refresh();

                }
                catch (Exception ex)
                {
                    Telveren.Globals.Logger.LogException(ex);
                    // If any step above throws, this repeats the reinitialisation and
                    // factory-reload sequence without the reset command and pause. A second
                    // failure is only logged.
                    try
                    {
                        //Komm. neu init.
                        Procedure.InitDevice();


                        //Grenzwert Werkseinstellungen schreiben und lesen
                        ThresholdList.ResetToDefault();

                        if (Device != null)
                        {
                            CableLength = 5;
                            CableCrossSection = 1.5;
                            CableConductorCount = Device.ProtectionClass.WireCount;
                            WorkingList.CableLength = 5;
                            WorkingList.CableCrossSection = 1.5;
                            WorkingList.CableConductorCount = Device.ProtectionClass.WireCount;
                        }

                        WorkingList.InitFromCurrentSetting();

                        Refresh();
                    } catch (Exception ex2)
                    {
                        Telveren.Globals.Logger.LogException(ex2);
                    }
                }
                finally
                {
                    // The wait indicator closes whether the reset succeeded, recovered or failed.
                    Telveren.Globals.CloseWait();
                }
            }
        }

        private void writeDefaultsButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (Telveren.Globals.Ask("Warnung", "Möchten Sie wirklich die Standard-Grenzwerte dauerhaft überschreiben? Die Änderung wird ab sofort für alle neu angelegten Kunden-Prüfabläufe und die manuelle Messung gültig!"))
                {
                    try
                    {
                        Telveren.Globals.ShowWait(Telveren.Globals.Translator._("Überschreibe..."));
                        // Activates the edited list first. The three global lists are then
                        // reloaded from the current settings before the defaults are written.
                        WorkingList.Activate();

                        ThresholdList.DefaultList.InitFromCurrentSetting();
                        ThresholdList.SessionList.InitFromCurrentSetting();
                        ThresholdList.DeviceList.InitFromCurrentSetting();

                        // The page is chosen by exact, case-sensitive match of ListName. Each case
                        // sends only that group's default write and turns a failed send into an
                        // exception.
                        switch (ListName)
                        {
                            case "RPE":
                                if (!RPEThreshold.Instance.DefaultThreshold.WriteRequest.SyncSend())
                                    throw new Exception();
                                break;
                            case "IAbl.":
                                if (!IABLThreshold.Instance.DefaultThreshold.WriteRequest.SyncSend())
                                    throw new Exception();
                                break;
                            case "IBer.":
                                if (!IBERThreshold.Instance.DefaultThreshold.WriteRequest.SyncSend())
                                    throw new Exception();
                                break;
                            case "Kabel":
                                if (!KabelThreshold.Instance.DefaultThreshold.WriteRequest.SyncSend())
                                    throw new Exception();
                                break;
                            case "Ua":
                                if (!UAThreshold.Instance.DefaultThreshold.WriteRequest.SyncSend())
                                    throw new Exception();
                                break;
                            case "PRCD":
                                if (!PRCDThreshold.Instance.DefaultThreshold.WriteRequest.SyncSend())
                                    throw new Exception();
                                break;
                            case "RISO":
                                if (!RISOThreshold.Instance.DefaultThreshold.WriteRequest.SyncSend())
                                    throw new Exception();
                                break;
                            case "Testzeiten":
                                if (!Timings.Instance.DefaultThreshold.WriteRequest.SyncSend())
                                    throw new Exception();
                                break;
                            case "PRCD-DC":
                                if (!PRCDDCThreshold.Instance.DefaultThreshold.WriteRequest.SyncSend())
                                    throw new Exception();
                                break;
                            case "EV":
                                if (!EVThreshold.Instance.DefaultThreshold.WriteRequest.SyncSend())
                                    throw new Exception();
                                break;
                            // Reached on the overview (ListName null) or any unmatched name. It
                            // writes the RPE, RISO, IAbl, IBer, Ua, Kabel, PRCD and Timings
                            // defaults in that order with 250 ms pauses. PRCD-DC and EV defaults
                            // are written only from their own pages.
                            default:
                                if (!RPEThreshold.Instance.DefaultThreshold.WriteRequest.SyncSend())
                                    throw new Exception();
                                new ManualResetEvent(false).WaitOne(250);
                                if (!RISOThreshold.Instance.DefaultThreshold.WriteRequest.SyncSend())
                                    throw new Exception();
                                new ManualResetEvent(false).WaitOne(250);
                                if (!IABLThreshold.Instance.DefaultThreshold.WriteRequest.SyncSend())
                                    throw new Exception();
                                new ManualResetEvent(false).WaitOne(250);
                                if (!IBERThreshold.Instance.DefaultThreshold.WriteRequest.SyncSend())
                                    throw new Exception();
                                new ManualResetEvent(false).WaitOne(250);
                                if (!UAThreshold.Instance.DefaultThreshold.WriteRequest.SyncSend())
                                    throw new Exception();
                                new ManualResetEvent(false).WaitOne(250);
                                if (!KabelThreshold.Instance.DefaultThreshold.WriteRequest.SyncSend())
                                    throw new Exception();
                                new ManualResetEvent(false).WaitOne(250);
                                if (!PRCDThreshold.Instance.DefaultThreshold.WriteRequest.SyncSend())
                                    throw new Exception();
                                new ManualResetEvent(false).WaitOne(250);
                                if (!Timings.Instance.DefaultThreshold.WriteRequest.SyncSend())
                                    throw new Exception();
                                new ManualResetEvent(false).WaitOne(250);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // When controlled remotely, the error goes back over the remote channel as
                        // well as to the log. Locally it goes to the global exception handler.
                        if (RemoteController.Instance.IsRemote())
                        {
                            Error.Send("Look at screen:" + ex.Message);
                            Telveren.Globals.Logger.LogException(ex);
                        }
                        else
                            Telveren.Globals.HandleException(ex);
                    }
                    finally
                    {
                        Telveren.Globals.CloseWait();
                    }
                }
            }
            catch (Exception ex)
            {
                Telveren.Globals.Logger.LogException(ex);
            }

        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (Telveren.Globals.Ask("Grenzwerte wirklich löschen?", "Wenn Sie das Löschen bestätigen, werden die Grenzwerte des Prüfablaufs oder die Standard-Grenzwerte verwendet. Bestätigen?"))
            {
                try
                {
                    // Subscribers do the actual removal. If one throws, the exception is logged
                    // and the form stays open because Pop is skipped.
                    if (_OnDelete != null)
                    {
                        _OnDelete(this, EventArgs.Empty);
                    }
                    Pop(1);
                }
                catch (Exception ex)
                {
                    Telveren.Globals.Logger.LogException(ex);
                }
            }
        }

        public override void OnLeaveFrom()
        {
            // Both handlers are dropped whenever the form is left. A caller must subscribe to
            // OnDelete and OnSave again each time it shows the form.
            _OnDelete = null;
            _OnSave = null;
            base.OnLeaveFrom();
        }

        EventHandler _OnDelete;
        public event EventHandler OnDelete { add { this._OnDelete += value; } remove { this._OnDelete -= value; } }

        EventHandler _OnSave;

        private void saveButton_Click(object sender, EventArgs e)
        {
            try
            {
                // On a category page the save button is labelled "Ok" and only returns to the
                // overview, keeping the edits in WorkingList.
                if (SwitchedPage)
                {
                    SwitchedPage = false;
                    ListName = null;
                    Refresh();
                } else
                {
                    // The confirmation is skipped when a Device is set or ShowSaveDialog is false.
                    // Otherwise declining leaves the form open and nothing is saved.
                    if (Device != null || !ShowSaveDialog || Telveren.Globals.Ask("Warnung", "Möchten Sie temporär die Standard-Grenzwerte für die manuelle Prüfung bis zum Neustart speichern?"))
                    {
                        WorkingList.Activate();

                        // After activation, the cable values edited in WorkingList are copied back
                        // to the active device, reversing the copy made in OnSwitchTo.
                        CableLength = WorkingList.CableLength;
                        CableCrossSection = WorkingList.CableCrossSection;
                        CableConductorCount = WorkingList.CableConductorCount;

                        if (_OnSave != null)
                        {
                            _OnSave(this, EventArgs.Empty);
                        }
                        Pop(1);
                    }
                }
            }
            catch (Exception ex)
            {
                Telveren.Globals.Logger.LogException(ex);
            }
        }
        public event EventHandler OnSave { add { this._OnSave += value; } remove { this._OnSave -= value; } }

        /// <summary>
        /// Reads through to the active device. It returns null when there is none or its value is
        /// null, and the setter ignores writes when there is no active device.
        /// </summary>
        public double? CableLength
        {
            get
            {
                double? retval = null;

                if (Device.ActiveDevice != null && Device.ActiveDevice.Geraete_Leitungslaenge != null)
                {
                    retval = Device.ActiveDevice.Geraete_Leitungslaenge;
                }

                return retval;
            }
            set
            {
                if (Device.ActiveDevice != null)
                {
                    Device.ActiveDevice.Geraete_Leitungslaenge = value;
                }
            }
        }

        public double? CableCrossSection
        {
            get
            {
                double? retval = null;

                if (Device.ActiveDevice != null && Device.ActiveDevice.Geraete_Leitungsquerschnitt != null)
                {
                    retval = Device.ActiveDevice.Geraete_Leitungsquerschnitt;
                }

                return retval;
            }
            set
            {
                if (Device.ActiveDevice != null)
                {
                    Device.ActiveDevice.Geraete_Leitungsquerschnitt = value;
                }
            }
        }


        /// <summary>
        /// Same read-through pattern as CableLength, for the conductor count. It stays a double?
        /// because it mirrors Geraete_Anz_Leiter.
        /// </summary>
        public double? CableConductorCount
        {
            get
            {
                double? retval = null;

                if (Device.ActiveDevice != null && Device.ActiveDevice.Geraete_Anz_Leiter != null)
                {
                    retval = Device.ActiveDevice.Geraete_Anz_Leiter;
                }

                return retval;
            }
            set
            {
                if (Device.ActiveDevice != null)
                {
                    Device.ActiveDevice.Geraete_Anz_Leiter = value;
                }
            }
        }


        private void ThresholdForm_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r' || e.KeyChar == '\n')
            {

            }
            if (e.KeyChar == '\t')
            {
                
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components stays null unless designer-created components were added, so normally
            // only the base class disposes.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the page: mainList fills the main panel. The five footer buttons sit left to
        /// right as reset, overwrite, delete, save and back, each 120 by 44 and each wired to its
        /// click handler. mainList starts with a null PersistentObject, so WorkingList is null
        /// until assigned.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThresholdForm));
            this.mainList = new TelverenList();
            this.backButton = new TelverenButtonSmallDark();
            this.resetButton = new TelverenButton();
            this.writeDefaultsButton = new TelverenButton();
            this.deleteButton = new TelverenButton();
            this.saveButton = new TelverenButton();
            this.mainPanel.SuspendLayout();
            this.footerPanel.SuspendLayout();
            this.footerTelverenPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.mainList);
            this.mainPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.mainPanel.Size = new System.Drawing.Size(800, 339);
            this.mainPanel.Controls.SetChildIndex(this.mainList, 0);
            // 
            // footerPanel
            // 
            this.footerPanel.Controls.Add(this.saveButton);
            this.footerPanel.Controls.Add(this.deleteButton);
            this.footerPanel.Controls.Add(this.writeDefaultsButton);
            this.footerPanel.Controls.Add(this.resetButton);
            this.footerPanel.Controls.Add(this.backButton);
            this.footerPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular);
            this.footerPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // footerTelverenPanel
            // 
            this.footerTelverenPanel.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            this.footerTelverenPanel.Location = new System.Drawing.Point(0, 391);
            this.footerTelverenPanel.Size = new System.Drawing.Size(800, 64);
            // 
            // mainList
            // 
            this.mainList.Angle = 90;
            this.mainList.AutoTranslate = false;
            this.mainList.BackColor = System.Drawing.Color.FromArgb(236, 236, 236);
            this.mainList.BackColor2 = null;
            this.mainList.BackgroundImage = null;
            this.mainList.Border = false;
            this.mainList.BorderColor = System.Drawing.Color.Black;
            this.mainList.BorderWidth = 0;
            this.mainList.ControlAlign = TelverenHorizontalAlign.Left;
            this.mainList.DisabledRefresh = false;
            this.mainList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainList.DoubleBuffered = false;
            this.mainList.IgnoreClickEvent = false;
            this.mainList.ImagePath = null;
            this.mainList.IsVisible = true;
            this.mainList.Location = new System.Drawing.Point(0, 0);
            this.mainList.Maximum = null;
            this.mainList.Minimum = null;
            this.mainList.MinWidth = 0;
            this.mainList.Name = "mainList";
            this.mainList.PerformClickEvent = true;
            this.mainList.PersistentObject = null;
            this.mainList.ReadOnly = false;
            this.mainList.Scrollable = true;
            this.mainList.SelectableItems = false;
            this.mainList.SelectedItem = null;
            this.mainList.SelectedItemsValue = null;
            this.mainList.SelectedObject = null;
            this.mainList.SelectedObject2 = null;
            this.mainList.Size = new System.Drawing.Size(800, 339);
            this.mainList.SoftBorder = false;
            this.mainList.StyleClass = null;
            this.mainList.StyleId = null;
            this.mainList.TabIndex = 1;
            this.mainList.Text = "mainList";
            this.mainList.Transparent = true;
            // 
            // backButton
            // 
            this.backButton.AlignDivisor = 1.5F;
            this.backButton.Angle = 90;
            this.backButton.AutoTranslate = true;
            this.backButton.BackColor2 = null;
            this.backButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("backButton.BackgroundImage")));
            this.backButton.Border = false;
            this.backButton.BorderColor = System.Drawing.Color.Black;
            this.backButton.BorderWidth = 0;
            this.backButton.ButtonStyle = TelverenButtonStyle.Back;
            this.backButton.ControlAlign = TelverenHorizontalAlign.Left;
            this.backButton.DoubleBuffered = false;
            this.backButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.backButton.ForeColor = System.Drawing.Color.White;
            this.backButton.IgnoreClickEvent = false;
            this.backButton.Image = null;
            this.backButton.ImagePath = "Resources.Buttons.smallButtonDarkBackgroundBack.png";
            this.backButton.IsVisible = true;
            this.backButton.Location = new System.Drawing.Point(511, 6);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(120, 44);
            this.backButton.StyleClass = null;
            this.backButton.StyleId = "button";
            this.backButton.TabIndex = 3;
            this.backButton.Text = " Zurück";
            this.backButton.TextHAlign = TelverenHorizontalAlign.Center;
            this.backButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            this.backButton.Transparent = false;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // resetButton
            // 
            this.resetButton.AlignDivisor = 1.5F;
            this.resetButton.Angle = 90;
            this.resetButton.AutoTranslate = true;
            this.resetButton.BackColor2 = null;
            this.resetButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("resetButton.BackgroundImage")));
            this.resetButton.Border = false;
            this.resetButton.BorderColor = System.Drawing.Color.Black;
            this.resetButton.BorderWidth = 0;
            this.resetButton.ButtonStyle = TelverenButtonStyle.Normal;
            this.resetButton.ControlAlign = TelverenHorizontalAlign.Left;
            this.resetButton.DoubleBuffered = false;
            this.resetButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.resetButton.ForeColor = System.Drawing.Color.White;
            this.resetButton.IgnoreClickEvent = false;
            this.resetButton.Image = null;
            this.resetButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.resetButton.IsVisible = true;
            this.resetButton.Location = new System.Drawing.Point(7, 6);
            this.resetButton.Name = "resetButton";
            this.resetButton.Size = new System.Drawing.Size(120, 44);
            this.resetButton.StyleClass = null;
            this.resetButton.StyleId = "button";
            this.resetButton.TabIndex = 4;
            this.resetButton.Text = "Zurücksetzen";
            this.resetButton.TextHAlign = TelverenHorizontalAlign.Center;
            this.resetButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            this.resetButton.Transparent = false;
            this.resetButton.Click += new System.EventHandler(this.resetButton_Click);
            // 
            // writeDefaultsButton
            // 
            this.writeDefaultsButton.AlignDivisor = 1.5F;
            this.writeDefaultsButton.Angle = 90;
            this.writeDefaultsButton.AutoTranslate = true;
            this.writeDefaultsButton.BackColor2 = null;
            this.writeDefaultsButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("writeDefaultsButton.BackgroundImage")));
            this.writeDefaultsButton.Border = false;
            this.writeDefaultsButton.BorderColor = System.Drawing.Color.Black;
            this.writeDefaultsButton.BorderWidth = 0;
            this.writeDefaultsButton.ButtonStyle = TelverenButtonStyle.Normal;
            this.writeDefaultsButton.ControlAlign = TelverenHorizontalAlign.Left;
            this.writeDefaultsButton.DoubleBuffered = false;
            this.writeDefaultsButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.writeDefaultsButton.ForeColor = System.Drawing.Color.White;
            this.writeDefaultsButton.IgnoreClickEvent = false;
            this.writeDefaultsButton.Image = null;
            this.writeDefaultsButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.writeDefaultsButton.IsVisible = true;
            this.writeDefaultsButton.Location = new System.Drawing.Point(133, 6);
            this.writeDefaultsButton.Name = "writeDefaultsButton";
            this.writeDefaultsButton.Size = new System.Drawing.Size(120, 44);
            this.writeDefaultsButton.StyleClass = null;
            this.writeDefaultsButton.StyleId = "button";
            this.writeDefaultsButton.TabIndex = 5;
            this.writeDefaultsButton.Text = "Überschreiben";
            this.writeDefaultsButton.TextHAlign = TelverenHorizontalAlign.Center;
            this.writeDefaultsButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            this.writeDefaultsButton.Transparent = false;
            this.writeDefaultsButton.Click += new System.EventHandler(this.writeDefaultsButton_Click);
            // 
            // deleteButton
            // 
            this.deleteButton.AlignDivisor = 1.5F;
            this.deleteButton.Angle = 90;
            this.deleteButton.AutoTranslate = true;
            this.deleteButton.BackColor2 = null;
            this.deleteButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("deleteButton.BackgroundImage")));
            this.deleteButton.Border = false;
            this.deleteButton.BorderColor = System.Drawing.Color.Black;
            this.deleteButton.BorderWidth = 0;
            this.deleteButton.ButtonStyle = TelverenButtonStyle.Normal;
            this.deleteButton.ControlAlign = TelverenHorizontalAlign.Left;
            this.deleteButton.DoubleBuffered = false;
            this.deleteButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.deleteButton.ForeColor = System.Drawing.Color.White;
            this.deleteButton.IgnoreClickEvent = false;
            this.deleteButton.Image = null;
            this.deleteButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.deleteButton.IsVisible = true;
            this.deleteButton.Location = new System.Drawing.Point(259, 6);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(120, 44);
            this.deleteButton.StyleClass = null;
            this.deleteButton.StyleId = "button";
            this.deleteButton.TabIndex = 6;
            this.deleteButton.Text = "Löschen";
            this.deleteButton.TextHAlign = TelverenHorizontalAlign.Center;
            this.deleteButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            this.deleteButton.Transparent = false;
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // saveButton
            // 
            this.saveButton.AlignDivisor = 1.5F;
            this.saveButton.Angle = 90;
            this.saveButton.AutoTranslate = true;
            this.saveButton.BackColor2 = null;
            this.saveButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("saveButton.BackgroundImage")));
            this.saveButton.Border = false;
            this.saveButton.BorderColor = System.Drawing.Color.Black;
            this.saveButton.BorderWidth = 0;
            this.saveButton.ButtonStyle = TelverenButtonStyle.Normal;
            this.saveButton.ControlAlign = TelverenHorizontalAlign.Left;
            this.saveButton.DoubleBuffered = false;
            this.saveButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold);
            this.saveButton.ForeColor = System.Drawing.Color.White;
            this.saveButton.IgnoreClickEvent = false;
            this.saveButton.Image = null;
            this.saveButton.ImagePath = "Resources.Buttons.smallButtonDarkBackground.png";
            this.saveButton.IsVisible = true;
            this.saveButton.Location = new System.Drawing.Point(385, 6);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(120, 44);
            this.saveButton.StyleClass = null;
            this.saveButton.StyleId = "button";
            this.saveButton.TabIndex = 7;
            this.saveButton.Text = "Speichern";
            this.saveButton.TextHAlign = TelverenHorizontalAlign.Center;
            this.saveButton.TextVAlign = TelverenTextVerticalAlign.Middle;
            this.saveButton.Transparent = false;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // ThresholdForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(800, 455);
            this.HeaderSubImage = "Settings.png";
            this.Ident = "ThresholdForm";
            this.Name = "ThresholdForm";
            this.Text = "Grenzwerte";
            this.mainPanel.ResumeLayout(false);
            this.footerPanel.ResumeLayout(false);
            this.footerTelverenPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
