/*
 * Maps one row of the "TestProcedures" table into a tree of test procedures: each node has a
 * parent, children and options. Several getters read the shared Runtime.ActiveSequence state.
 * Instructions builds a "Preview-Text" key and translates it. SmallInstructionImage and
 * BigInstructionImage each derive adapter and EV flags from the device bit mask and from the
 * selected options (ClawMeasure, ThreePhases, MA3Specific), build an "Image-Small" or "Image-Big"
 * key, and pass both to getInstructionImage. That method picks a fixed picture file name or falls
 * back to the German translation of the key. Procedure maps Id to a procedure singleton. Both
 * Procedure and SelectedTestProcedure redirect to a runtime-assigned SubTest first.
 */
using System;
using System.Collections.Generic;

using Telveren.Core.Data;

using RENRIDOR.Core.Application;
using RENRIDOR.Core.Application.Procedure;
using RENRIDOR.Core.Model;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.UserDB;
using static Telveren.Globals; using DataManager = Telveren.Core.Data.DataManager;
using Newtonsoft.Json;

namespace RENRIDOR.Core.Model.Admin
{
    /// <summary>
    /// Column, reference and list attributes on the properties below bind the private fields to
    /// this table. Fields with no attribute, such as subTest and step, exist only in memory.
    /// </summary>
    [DbTable( Name = "TestProcedures" )]
    public class TestProcedure : PersistentObject
    {
        /// <summary>
        /// These constants are compared with Id in the Procedure getter. PRCD, the PRCDAC through
        /// PRCDSPlus group and the EV_MODE_* values have no case there. Unless a SubTest redirect
        /// applies first, an Id equal to one of them makes Procedure throw NotSupportedException.
        /// </summary>
        public const int RPE        = 1;
        public const int PRCD       = 2;
        public const int PRCDAC     = 3;
        public const int PRCDA      = 4;
        public const int PRCDF      = 5;
        public const int PRCDB      = 6;
        public const int PRCDBPlus  = 7;
        public const int PRCD2Pol   = 8;
        public const int PRCD3Pol   = 9;
        public const int PRCDK      = 10;
        public const int PRCDS      = 11;
        public const int PRCDSPlus  = 12;
        public const int PRCDProcedure = 13;
        public const int RISO       = 14;
        public const int RISO1      = 15;
        public const int RISO2      = 16;
        public const int RISO3      = 17;
        public const int RISOOut    = 18;
        /// <summary>
        /// The numbering is not contiguous. RISO4 is 32 and no constant uses 34, so a constant's
        /// position in this list says nothing about its value.
        /// </summary>
        public const int RISO4      = 32;
        public const int IPE        = 19;
        public const int IBER       = 20;
        public const int IAbl       = 21;
        public const int PAbl       = 22;
        public const int IBERAUSG   = 23;
        public const int PELV       = 24;
        public const int SCHWEISS   = 25;
        public const int KABEL      = 26;
        public const int LNPE       = 27;
        public const int DURCHGANG  = 28;
        public const int VERBR      = 29;
        public const int SPGPE      = 30;
        public const int FUNKT      = 31;
        public const int PRCDDC     = 33;
        /// <summary>
        /// This constant has the same name as the EVProcedure class. That is why the Procedure
        /// getter writes the class with its full namespace.
        /// </summary>
        public const int EVProcedure = 35;
        /// <summary>
        /// The image getters do not use these numeric EV mode values. They compare
        /// Device.EvProcedure.Ident against strings spelled exactly like these constant names.
        /// </summary>
        public const int EV_MODE2_1PH_TYP1 = 36;
        public const int EV_MODE2_1PH_TYP2 = 37;
        public const int EV_MODE2_3PH_TYP2 = 38;
        public const int EV_MODE3_1PH_2TYP1 = 39;
        public const int EV_MODE3_1PH_2TYP2 = 40;
        public const int EV_MODE3_3PH_2TYP2 = 41;
        // --------------------- member variables --------------------- //

        long id;
        /// <summary>
        /// Self-reference loaded through the parentId column; it is null for a root. AllOptions,
        /// SelectedTestProcedure and Procedure all walk up through it.
        /// </summary>
        TestProcedure parent;
        string ident;
        string name;
        /// <summary>
        /// The Specific and Instructions flags below only decide which suffixes the Instructions
        /// and image getters append to their translation keys.
        /// </summary>
        bool autoInstructions;
        bool prcdSpecificInstructions;
        bool ruleSetSpecificInstructions;
        bool protectionClassSpecificInstructions;
        bool clawSpecific;
        bool treePhasesSpecific;
        bool isDistributionBoard;
        bool isMA3Specific;
        bool evSpecific;
        /// <summary>
        /// Inverse of Parent: rows whose parentId equals this id. Nothing in this class reads it.
        /// </summary>
        List<TestProcedure> children;
        /// <summary>
        /// Rows whose testId equals this id. AllOptions passes the list to AddRange, so it must be
        /// non-null. Instructions reads Options[0] for the "FUNKT" ident.
        /// </summary>
        List<TestOption> options;
        /// <summary>
        /// In-memory only, since the SubTest property carries no column attribute. When set, it
        /// redirects SelectedTestProcedure and Procedure away from this record.
        /// </summary>
        TestProcedure subTest;

        // --------------------- referential methods --------------------- //

        protected override void AfterResolve()
        {
            base.AfterResolve();
        }

        // --------------------- public properties --------------------- //

        [DbColumn( IsPrimaryKey = true, IsGeneratedKey = true, ReadOnly = true)]
        public long Id
        {
            // Generated primary key. Besides identifying the row, its value selects the singleton
            // returned by Procedure.
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Joins this row's parentId column to another row's id. A null parent makes this node a
        /// root of the tree.
        /// </summary>
        [DbReference( MyField = "parentId", ToField = "id")]
        public TestProcedure Parent
        {
            get { return parent; }
            set { parent = value; }
        }


        /// <summary>
        /// Ident is compared with exact literals elsewhere ("RPE", "FUNKT", "RISO-2", "PRCD S" and
        /// others) and prefix-matched in getInstructionImage. Changing stored idents therefore
        /// changes which branches and keys are chosen.
        /// </summary>
        [DbColumn( Name = "ident")]
        public string Ident
        {
            get { return ident; }
            set { ident = value; }
        }

        [DbColumn( Name = "name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Adds the " AUTO" key suffix in Instructions, and only while the active sequence is an
        /// auto test.
        /// </summary>
        [DbColumn( Name = "autoInstructions")]
        public bool AutoInstructions
        {
            get { return autoInstructions; }
            set { autoInstructions = value; }
        }

        /// <summary>
        /// Adds " PRCD" to instruction and image keys, but only when the device has a
        /// PrcdProcedure.
        /// </summary>
        [DbColumn(Name = "prcdSpecificInstructions")]
        public bool PrcdSpecificInstructions
        {
            get { return prcdSpecificInstructions; }
            set { prcdSpecificInstructions = value; }
        }

        /// <summary>
        /// When set, the rule set ident (or " 0701" for two specific idents) is appended to every
        /// key built here.
        /// </summary>
        [DbColumn(Name = "ruleSetSpecificInstructions")]
        public bool RuleSetSpecificInstructions
        {
            get { return ruleSetSpecificInstructions; }
            set { ruleSetSpecificInstructions = value; }
        }

        [DbColumn(Name = "protectionClassSpecificInstructions")]
        public bool ProtectionClassSpecificInstructions
        {
            get { return protectionClassSpecificInstructions; }
            set { protectionClassSpecificInstructions = value; }
        }

        /// <summary>
        /// Only adds " CLAW" to image keys when ClawMeasure also finds a "Zangenmessung" selection.
        /// </summary>
        [DbColumn(Name = "clawSpecific")]
        public bool ClawSpecific
        {
            get { return clawSpecific; }
            set { clawSpecific = value; }
        }

        /// <summary>
        /// Only adds " 3PH" to image keys when ThreePhases also finds a "Dreiphasenmessung"
        /// selection.
        /// </summary>
        [DbColumn(Name = "treePhasesSpecific")]
        public bool TreePhasesSpecific
        {
            get { return treePhasesSpecific; }
            set { treePhasesSpecific = value; }
        }

        [DbColumn(Name = "isDistributionBoard")]
        public bool IsDistributionBoard
        {
            get { return isDistributionBoard; }
            set { isDistributionBoard = value; }
        }

        /// <summary>
        /// Only adds " MA3" to image keys when MA3Specific also finds a "CEE-Leitungsadapter"
        /// selection.
        /// </summary>
        [DbColumn(Name = "isMA3Specific")]
        public bool IsMA3Specific
        {
            get { return isMA3Specific; }
            set { isMA3Specific = value; }
        }

        /// <summary>
        /// Mapped to the column "EvSpecific", written with a capital E unlike the other columns. It
        /// adds " EV" to the Instructions key when the device has an EvProcedure.
        /// </summary>
        [DbColumn(Name = "EvSpecific")]
        public bool EvSpecific
        {
            get { return evSpecific; }
            set { evSpecific = value; }
        }

        /// <summary>
        /// Filled from rows whose parentId points at this id.
        /// </summary>
        [DbList( MyField = "id", ToField = "parentId")]
        public List<TestProcedure> Children
        {
            get { return children; }
            set { children = value; }
        }


        /// <summary>
        /// Holds only this node's own options. Use AllOptions to include every option inherited
        /// from the ancestors.
        /// </summary>
        [DbList( MyField = "id", ToField = "testId")]
        public List<TestOption> Options
        {
            get { return options; }
            set { options = value; }
        }
        #region Sub-TestProcedures
        /// <summary>
        /// Separate from the subTest field behind SubTest. Assigning this field has no effect on
        /// SubTest, SelectedTestProcedure or Procedure.
        /// </summary>
        public TestProcedure subTestProcedure = null;
        #endregion
        #region Constructors
        /// <summary>
        /// Leaves every field at its default. Parent, Children and Options stay null until
        /// something assigns them.
        /// </summary>
        public TestProcedure()
        {
        }
        #endregion

        #region properties
        /// <summary>
        /// Builds the key in a fixed order: "Preview-Text &lt;Ident&gt;", then AUTO, PRCD, EV, MA3,
        /// the rule set part and the protection class ident. The translation keys must follow that
        /// same order. Example: Ident "RPE" in an auto test with AutoInstructions set, and no other
        /// flag applying, gives "Preview-Text RPE AUTO".
        /// </summary>
        public string Instructions
        {
            get
            {
                string sKey = "Preview-Text " + this.Ident;
                // Reads Runtime.ActiveSequence and its Device directly, so an active sequence must
                // exist whenever this getter runs.
                if (Runtime.ActiveSequence.IsAutoTest && this.AutoInstructions)
                {
                    sKey += " AUTO";
                }
                if (Runtime.ActiveSequence.Device.PrcdProcedure != null && this.PrcdSpecificInstructions)
                {
                    sKey += " PRCD";
                }
                if (Runtime.ActiveSequence.Device.EvProcedure != null && this.EvSpecific)
                {
                    sKey += " EV";
                }
                // Only for the "FUNKT" ident. It compares the first option's selected value, using
                // ==, with the TestValue that DataManager.Get returns for key 90. It fails if
                // Options is null or empty.
                if (this.Ident == "FUNKT" && this.Options[0].SelectedValue == DataManager.Get<TestValue>(90))
                {
                    // MA3 Funktion
                    sKey += " MA3";
                }
                if (this.RuleSetSpecificInstructions)
                {
                    // Rule set idents "50678" and "50699" both collapse to the suffix " 0701"; any
                    // other ident is appended as is. A null ident appends only a space, because
                    // concatenating null adds nothing.
                    if ((Runtime.ActiveSequence.RuleSet.Ident != null && (Runtime.ActiveSequence.RuleSet.Ident.Equals("50678") || Runtime.ActiveSequence.RuleSet.Ident.Equals("50699"))))sKey += " 0701";
                    else sKey += " " + Runtime.ActiveSequence.RuleSet.Ident;
                }
                if (this.ProtectionClassSpecificInstructions)
                {
                    // ProtectionClass must be non-null when this flag is set, because its Ident is
                    // read without a check.
                    sKey += " " + Runtime.ActiveSequence.ProtectionClass.Ident;
                }
                // The composed key is the only input to the translation. If a suffix combination
                // has no entry, the result depends entirely on how Translator handles unknown
                // keys.
                string s = Translator.Translate(sKey);
                return s;
            }
        }

        /// <summary>
        /// First the Ident prefix chooses a branch. Within that branch, the first true flag in that
        /// branch's own order wins. size is appended as the file name suffix ("240" or "640"). When
        /// no flag matches, the German translation of key is used as the file name. Example: Ident
        /// "RISO-2" with only zange true yields
        /// "BILD_41_Messadapter_Passiv_Pruefling_mit_Sonde_640.png" for the big size.
        /// </summary>
        private string getInstructionImage(string size, string key, bool ma3_Extension, bool ma3_Ers, bool threePhasenAdapter, bool zange, bool verteiler, bool evMode2_1Ph_Typ1, bool evMode2_1Ph_Typ2, bool evMode2_3Ph_Typ2, bool evMode3_1Ph_2Typ1, bool evMode3_1Ph_2Typ2, bool evMode3_3Ph_2Typ2)
        {
            string name = "";
            // In the RPE branch the order is ma3_Ers, ma3_Extension, threePhasenAdapter, zange,
            // verteiler, then the EV modes. A device with both ma3_Ers and an EV mode therefore
            // gets the BILD_29 picture.
            if (Ident.StartsWith("RPE"))
            {
                if (ma3_Ers) name = "BILD_29_Messadapter_MA3_Pruefling_" + size + ".png";
                else if (ma3_Extension)
                {
                    // The system-wide MA4HelpDefaultPicture setting swaps between two fixed
                    // pictures here. Neither choice falls back to translation.
                    if (SystemData.Active.MA4HelpDefaultPicture) name = "BILD_32_Messadapter_MA4_Kabelpruefung_mit_Sonde_" + size + ".png"; else name = "BILD_28_Messadapter_MA3_" + size + ".png";
                }
                else if (threePhasenAdapter)
                {
                    // Inside the three-phase case, verteiler is checked before the
                    // MA4HelpDefaultPicture setting, so a distribution board always gets BILD_35.
                    if (verteiler) name = "BILD_35_Messadapter_MA4_Stromverteiler_mit_Sonde_" + size + ".png"; else
                    {
                        if (SystemData.Active.MA4HelpDefaultPicture) name = "BILD_31_Messadapter_MA4_Geraetepruefung_mit_Sonde_" + size + ".png"; else name = "BILD_27b_3Phasenadapter_Sonde_" + size + ".png";
                    }
                }
                else if (zange)
                {
                    name = "BILD_41_Messadapter_Passiv_Pruefling_mit_Sonde_" + size + ".png";
                }
                else if (verteiler)
                {
                    name = "BILD_35_Messadapter_MA4_Stromverteiler_mit_Sonde_" + size + ".png";
                }
                else if (evMode2_1Ph_Typ1 || evMode2_1Ph_Typ2)
                {
                    name = "BILD_56_MA_EV_1_1P_Mode2_ohne_Sonde_" + size + ".png";
                }
                else if (evMode2_3Ph_Typ2)
                {
                    name = "BILD_58_MA_EV_1_3P_Mode2_ohne_Sonde_" + size + ".png";
                }
                else if (evMode3_1Ph_2Typ1 || evMode3_1Ph_2Typ2)
                {
                    name = "BILD_50_MA_EV_1_1P_Mode3_RPE_" + size + ".png";
                }
                else if (evMode3_3Ph_2Typ2)
                {
                    name = "BILD_53_MA_EV_1_3P_Mode3_RPE_" + size + ".png";
                }
                else
                {
                    name = RENRIDOR.Core.Model.Admin.Language.German.Translate(key);
                }
            }
            else if (Ident.StartsWith("RISO"))
            {
                // Only the exact idents "RISO-2" and "RISO-3" get the "mit_Sonde" variants. Every
                // other RISO ident, such as "RISO-1", gets the "ohne_Sonde" picture.
                if (ma3_Ers)
                {
                    if (Ident == "RISO-2" || Ident == "RISO-3") name = "BILD_29_Messadapter_MA3_Pruefling_" + size + ".png"; else name = "BILD_29b_Messadapter_MA3_Pruefling_ohne_Sonde_" + size + ".png";
                }
                else if (ma3_Extension)
                {
                    if (SystemData.Active.MA4HelpDefaultPicture) name = "BILD_32_Messadapter_MA4_Kabelpruefung_mit_Sonde_" + size + ".png"; else name = "BILD_28_Messadapter_MA3_" + size + ".png";
                }
                else if (threePhasenAdapter)
                {
                    // Here verteiler wins over the RISO-2/RISO-3 split. With a three-phase adapter
                    // and a distribution board, every RISO ident shows BILD_34.
                    if (verteiler) name = "BILD_34_Messadapter_MA4_Stromverteiler_ohne_Sonde_" + size + ".png"; else
                    {
                        if (Ident == "RISO-2" || Ident == "RISO-3")
                        {
                            if (SystemData.Active.MA4HelpDefaultPicture) name = "BILD_31_Messadapter_MA4_Geraetepruefung_mit_Sonde_" + size + ".png"; else name = "BILD_27b_3Phasenadapter_Sonde_" + size + ".png";
                        }
                        else
                        {
                            if (SystemData.Active.MA4HelpDefaultPicture) name = "BILD_30_Messadapter_MA4_Geraetepruefung_ohne_Sonde_" + size + ".png"; else name = "BILD_27a_3Phasenadapter_" + size + ".png";
                        }
                    }
                }
                else if (zange)
                {
                    if (Ident == "RISO-2" || Ident == "RISO-3") name = "BILD_41_Messadapter_Passiv_Pruefling_mit_Sonde_" + size + ".png"; else name = "BILD_40_Messadapter_Passiv_Pruefling_ohne_Sonde_" + size + ".png";
                }
                else if (verteiler) name = "BILD_34_Messadapter_MA4_Stromverteiler_ohne_Sonde_" + size + ".png";
                else if (evMode2_1Ph_Typ1 || evMode2_1Ph_Typ2)
                {
                    name = "BILD_56_MA_EV_1_1P_Mode2_ohne_Sonde_" + size + ".png";
                }
                else if (evMode2_3Ph_Typ2)
                {
                    name = "BILD_58_MA_EV_1_3P_Mode2_ohne_Sonde_" + size + ".png";
                }
                else if (evMode3_1Ph_2Typ1 || evMode3_1Ph_2Typ2)
                {
                    name = "BILD_50_MA_EV_1_1P_Mode3_RPE_" + size + ".png";
                }
                else if (evMode3_3Ph_2Typ2)
                {
                    name = "BILD_53_MA_EV_1_3P_Mode3_RPE_" + size + ".png";
                }
                else name = Language.German.Translate(key);
            }
            else if (Ident.StartsWith("FUNKT"))
            {
                // This branch has no ma3_Ers check, so ma3_Ers alone does not pick a picture for
                // FUNKT idents.
                if (ma3_Extension)
                {
                    if (SystemData.Active.MA4HelpDefaultPicture) name = "BILD_33_Messadapter_MA4_Kabelpruefung_ohne_Sonde_" + size + ".png"; else name = Language.German.Translate(key);
                }
                else if (zange) name = Language.German.Translate(key);
                else if (threePhasenAdapter)
                {
                    if (verteiler) name = "BILD_34_Messadapter_MA4_Stromverteiler_ohne_Sonde_" + size + ".png"; else
                    {
                        if (SystemData.Active.MA4HelpDefaultPicture) name = "BILD_30_Messadapter_MA4_Geraetepruefung_ohne_Sonde_" + size + ".png"; else name = Language.German.Translate(key);
                    }
                }
                else if (verteiler)
                {
                    name = "BILD_34_Messadapter_MA4_Stromverteiler_ohne_Sonde_" + size + ".png";
                }
                else if (evMode2_1Ph_Typ1 || evMode2_1Ph_Typ2)
                {
                    name = "BILD_56_MA_EV_1_1P_Mode2_ohne_Sonde_" + size + ".png";
                }
                else if (evMode2_3Ph_Typ2)
                {
                    name = "BILD_58_MA_EV_1_3P_Mode2_ohne_Sonde_" + size + ".png";
                }
                else if (evMode3_1Ph_2Typ1 || evMode3_1Ph_2Typ2)
                {
                    name = "BILD_50_MA_EV_1_1P_Mode3_RPE_" + size + ".png";
                }
                else if (evMode3_3Ph_2Typ2)
                {
                    name = "BILD_53_MA_EV_1_3P_Mode3_RPE_" + size + ".png";
                }
                else name = Language.German.Translate(key);
            }
            else if (Ident.StartsWith("IPE"))
            {
                // For IPE, ma3_Ers always gives the "ohne_Sonde" picture, and zange goes straight
                // to the translated key.
                if (ma3_Ers)
                {
                    name = "BILD_29b_Messadapter_MA3_Pruefling_ohne_Sonde_" + size + ".png";
                }
                else if(ma3_Extension)
                {
                    if (SystemData.Active.MA4HelpDefaultPicture) name = "BILD_30_Messadapter_MA4_Geraetepruefung_ohne_Sonde_" + size + ".png"; else name = Language.German.Translate(key);
                }
                else if (zange) name = Language.German.Translate(key);
                else if (threePhasenAdapter)
                {
                    if (verteiler)
                    {
                        name = "BILD_34_Messadapter_MA4_Stromverteiler_ohne_Sonde_" + size + ".png";
                    }
                    else
                    {
                        if (SystemData.Active.MA4HelpDefaultPicture) name = "BILD_30_Messadapter_MA4_Geraetepruefung_ohne_Sonde_" + size + ".png"; else name = Language.German.Translate(key);
                    }
                }
                else if (verteiler)
                {
                    name = "BILD_34_Messadapter_MA4_Stromverteiler_ohne_Sonde_" + size + ".png";
                }
                else if (evMode2_1Ph_Typ1 || evMode2_1Ph_Typ2)
                {
                    name = "BILD_56_MA_EV_1_1P_Mode2_ohne_Sonde_" + size + ".png";
                }
                else if (evMode2_3Ph_Typ2)
                {
                    name = "BILD_58_MA_EV_1_3P_Mode2_ohne_Sonde_" + size + ".png";
                }
                else if (evMode3_1Ph_2Typ1 || evMode3_1Ph_2Typ2)
                {
                    name = "BILD_50_MA_EV_1_1P_Mode3_RPE_" + size + ".png";
                }
                else if (evMode3_3Ph_2Typ2)
                {
                    name = "BILD_53_MA_EV_1_3P_Mode3_RPE_" + size + ".png";
                }
                else name = Language.German.Translate(key);
            }
            else if (Ident.StartsWith("IBERAUS"))
            {
                // This test must stay ahead of the "IBER" branch, because an ident starting with
                // "IBERAUS" also starts with "IBER". For example, "IBERAUSG" ends up here. Only
                // the ma3 and three-phase flags and zange are checked in this branch; verteiler
                // and the EV modes fall through to the translated key.
                if (ma3_Ers)
                {
                    name = "BILD_29_Messadapter_MA3_Pruefling_" + size + ".png";
                }
                else if (ma3_Extension)
                {
                    if (SystemData.Active.MA4HelpDefaultPicture) name = "BILD_31_Messadapter_MA4_Geraetepruefung_mit_Sonde_" + size + ".png"; else name = Language.German.Translate(key);
                }
                else if (threePhasenAdapter && (Runtime.ActiveSequence.Device.BitMask.RuleSet.IsVDE_0701_0702 || Runtime.ActiveSequence.Device.BitMask.RuleSet.IsVDE_0751 || Runtime.ActiveSequence.Device.BitMask.RuleSet.IsVDE_0701 || Runtime.ActiveSequence.Device.BitMask.RuleSet.IsVDE_0702))
                {
                    if (SystemData.Active.MA4HelpDefaultPicture) name = "BILD_31_Messadapter_MA4_Geraetepruefung_mit_Sonde_" + size + ".png"; else name = Language.German.Translate(key);
                }
                else if (threePhasenAdapter && Runtime.ActiveSequence.Device.BitMask.RuleSet.IsVDE_0544)
                {
                    if (SystemData.Active.MA4HelpDefaultPicture) name = "BILD_37_Messadapter_MA4_Schweissgeraet_IBER_AUSG_" + size + ".png"; else name = "BILD_39_Messadapter_MA2_Schweissgeraet_IBER_AUSG_" + size + ".png";
                }
                else if(zange)
                {
                    name = "BILD_44_Schweissgeraet_3ph_IBER_AUSG_" + size + ".png";
                }
                else name = Language.German.Translate(key);
            }
            else if (Ident.StartsWith("IBER"))
            {
                // Unlike the other branches, the EV modes here map to "mit_Sonde" and IBER
                // pictures. Both the three-phase and ma3_Extension cases depend on
                // MA4HelpDefaultPicture.
                if (ma3_Ers)
                {
                    name = "BILD_29_Messadapter_MA3_Pruefling_" + size + ".png";
                }
                else if (ma3_Extension)
                {
                    if (SystemData.Active.MA4HelpDefaultPicture) name = "BILD_31_Messadapter_MA4_Geraetepruefung_mit_Sonde_" + size + ".png"; else name = Language.German.Translate(key);
                }
                else if (threePhasenAdapter)
                {
                    if (SystemData.Active.MA4HelpDefaultPicture) name = "BILD_31_Messadapter_MA4_Geraetepruefung_mit_Sonde_" + size + ".png"; else name = Language.German.Translate(key);
                }
                else if(zange)
                {
                    name = Language.German.Translate(key);
                }
                else if(verteiler)
                {
                    name = "BILD_35_Messadapter_MA4_Stromverteiler_mit_Sonde_" + size + ".png";
                }
                else if (evMode2_1Ph_Typ1 || evMode2_1Ph_Typ2)
                {
                    name = "BILD_57_MA_EV_1_1P_Mode2_mit_Sonde_" + size + ".png";
                }
                else if (evMode2_3Ph_Typ2)
                {
                    name = "BILD_59_MA_EV_1_3P_Mode2_mit_Sonde_" + size + ".png";
                }
                else if (evMode3_1Ph_2Typ1 || evMode3_1Ph_2Typ2)
                {
                    name = "BILD_51_MA_EV_1_1P_Mode3_IBER_" + size + ".png";
                }
                else if (evMode3_3Ph_2Typ2)
                {
                    name = "BILD_53_MA_EV_1_3P_Mode3_IBER_" + size + ".png";
                }
                else name = Language.German.Translate(key);
            }
            else if (Ident.StartsWith("SCHWEISS"))
            {
                // SCHWEISS checks only ma3_Ers, the three-phase adapter and zange. Every other
                // flag combination uses the translated key.
                if (ma3_Ers)
                {
                    name = "BILD_29_Messadapter_MA3_Pruefling_" + size + ".png";
                }
                else if (threePhasenAdapter)
                {
                    if (SystemData.Active.MA4HelpDefaultPicture) name = "BILD_36_Messadapter_MA4_Schweissgeraet_UA_" + size + ".png"; else name = "BILD_38_Messadapter_MA2_Schweissgeraet_UA_" + size + ".png";
                }
                else if(zange)
                {
                    name = "BILD_43_Schweissgeraet_3ph_UA_" + size + ".png";
                }
                else name = Language.German.Translate(key);
            }
            else if (Ident.StartsWith("PRCD"))
            {
                // A three-phase adapter and a distribution board share BILD_34 here. Only the
                // Mode2 EV flags are tested, so Mode3 EV devices with a PRCD ident get the
                // translated key.
                if (threePhasenAdapter || verteiler) name = "BILD_34_Messadapter_MA4_Stromverteiler_ohne_Sonde_" + size + ".png"; else if (evMode2_1Ph_Typ1 || evMode2_1Ph_Typ2)
                {
                    name = "BILD_56_MA_EV_1_1P_Mode2_ohne_Sonde_" + size + ".png";
                }
                else if (evMode2_3Ph_Typ2)
                {
                    name = "BILD_58_MA_EV_1_3P_Mode2_ohne_Sonde_" + size + ".png";
                }
                else name = Language.German.Translate(key);
                
            }
            else if (Ident.StartsWith("EV"))
                if (evMode2_1Ph_Typ1 || evMode2_1Ph_Typ2)
                {
                    // This EV branch has no braces, so its whole inner if/else chain is the branch
                    // body. The inner chain's final else consumes the first trailing else, and the
                    // second trailing else pairs with the StartsWith("EV") test.
                    name = "BILD_56_MA_EV_1_1P_Mode2_ohne_Sonde_" + size + ".png";
                }
                else if (evMode2_3Ph_Typ2)
                {
                    name = "BILD_58_MA_EV_1_3P_Mode2_ohne_Sonde_" + size + ".png";
                }
                else if (evMode3_1Ph_2Typ1 || evMode3_1Ph_2Typ2)
                {
                    name = "BILD_50_MA_EV_1_1P_Mode3_RPE_" + size + ".png";
                }
                else if (evMode3_3Ph_2Typ2)
                {
                    name = "BILD_53_MA_EV_1_3P_Mode3_RPE_" + size + ".png";
                }
                else name = Language.German.Translate(key);
            else name = Language.German.Translate(key);

            // An Ident that matches none of the prefixes reaches the last else above and gets the
            // German translation of the key. An empty string is returned only if that translation
            // yields one.
            return name;
        }
        /// <summary>
        /// Computes all flags fresh on every read, builds the "Image-Small" key and asks
        /// getInstructionImage for the size "240" picture. Option-based flags (MA3Specific,
        /// ThreePhases, ClawMeasure) count only outside auto tests, while device bit mask flags
        /// always count.
        /// </summary>
        public string SmallInstructionImage
        {
            get
            {
                string name = "";
                // The device bit mask is tested first, so MA3Specific, which reads every option's
                // SelectedValue, is only evaluated when the mask bit is false.
                bool ma3_Extension = Runtime.ActiveSequence.Device.BitMask.HasMA3_Extension || (this.MA3Specific && !Runtime.ActiveSequence.IsAutoTest);
                // Comes only from the device bit mask; no option selection can set it.
                bool ma3_Ers = Runtime.ActiveSequence.Device.BitMask.HasMA3_ERS;
                bool threePhasenAdapter = Runtime.ActiveSequence.Device.BitMask.Has3PhasenAdapter || (this.ThreePhases && !Runtime.ActiveSequence.IsAutoTest);
                bool zange = Runtime.ActiveSequence.Device.BitMask.HasClaw || (this.ClawMeasure && !Runtime.ActiveSequence.IsAutoTest);
                // For the small image, verteiler needs all of the following: the bit mask's
                // PrcdProcedure marked as a distribution board, a Geraete_Pruefablauf_Name
                // containing "Stromverteiler", and a TestRun whose Fest is true.
                // BigInstructionImage uses a different rule, so the same device can get different
                // pictures in the two sizes.
                bool verteiler = Runtime.ActiveSequence.Device.BitMask.PrcdProcedure != null && Runtime.ActiveSequence.Device.BitMask.PrcdProcedure.IsDistributionBoard && Runtime.ActiveSequence.Device.Geraete_Pruefablauf_Name != null && Runtime.ActiveSequence.Device.Geraete_Pruefablauf_Name.Contains("Stromverteiler") && Runtime.ActiveSequence.Device.TestRun != null && Runtime.ActiveSequence.Device.TestRun.Fest;
                // Each EV flag is true if either the bit mask bit is set or the device's
                // EvProcedure ident equals the given string. Equals is called on that Ident, so an
                // EvProcedure with a null Ident throws here.
                bool evMode2_1Ph_Typ1 = Runtime.ActiveSequence.Device.BitMask.HasEvMode2_1Ph_Typ1 || (Runtime.ActiveSequence.Device.EvProcedure != null && Runtime.ActiveSequence.Device.EvProcedure.Ident.Equals("EV_MODE2_1PH_TYP1"));
                bool evMode2_1Ph_Typ2 = Runtime.ActiveSequence.Device.BitMask.HasEvMode2_1Ph_Typ2 || (Runtime.ActiveSequence.Device.EvProcedure != null && Runtime.ActiveSequence.Device.EvProcedure.Ident.Equals("EV_MODE2_1PH_TYP2"));
                bool evMode2_3Ph_Typ2 = Runtime.ActiveSequence.Device.BitMask.HasEvMode2_3Ph_Typ2 || (Runtime.ActiveSequence.Device.EvProcedure != null && Runtime.ActiveSequence.Device.EvProcedure.Ident.Equals("EV_MODE2_3PH_TYP2"));
                bool evMode3_1Ph_2Typ1 = Runtime.ActiveSequence.Device.BitMask.HasEvMode3_1Ph_2Typ1 || (Runtime.ActiveSequence.Device.EvProcedure != null && Runtime.ActiveSequence.Device.EvProcedure.Ident.Equals("EV_MODE3_1PH_2TYP1"));
                bool evMode3_1Ph_2Typ2 = Runtime.ActiveSequence.Device.BitMask.HasEvMode3_1Ph_2Typ2 || (Runtime.ActiveSequence.Device.EvProcedure != null && Runtime.ActiveSequence.Device.EvProcedure.Ident.Equals("EV_MODE3_1PH_2TYP2"));
                bool evMode3_3Ph_2Typ2 = Runtime.ActiveSequence.Device.BitMask.HasEvMode3_3Ph_2Typ2 || (Runtime.ActiveSequence.Device.EvProcedure != null && Runtime.ActiveSequence.Device.EvProcedure.Ident.Equals("EV_MODE3_3PH_2TYP2"));

                string sKey = "Image-Small " + Ident;
                // Both the per-record column flag and the current option selection must hold
                // before " CLAW" is added. The same pattern applies to 3PH and MA3 below.
                if (this.ClawSpecific && this.ClawMeasure)
                {
                    sKey += " CLAW";
                }
               
                if (this.TreePhasesSpecific && this.ThreePhases)
                {
                    sKey += " 3PH";
                }
                if (this.IsMA3Specific && this.MA3Specific)
                {
                    sKey += " MA3";
                }
                if (Runtime.ActiveSequence.Device.PrcdProcedure != null && this.PrcdSpecificInstructions)
                {
                    // An RPE test on a distribution-board PRCD gets no " PRCD" suffix. For
                    // example, the key stays "Image-Small RPE" followed by any later suffixes.
                    // This reads Device.PrcdProcedure, not the bit mask's PrcdProcedure used for
                    // verteiler.
                    sKey += (Ident=="RPE" && Runtime.ActiveSequence.Device.PrcdProcedure.IsDistributionBoard) ? "" : " PRCD";
                }
                if (this.RuleSetSpecificInstructions)
                {
                    if ((Runtime.ActiveSequence.RuleSet.Ident != null && (Runtime.ActiveSequence.RuleSet.Ident.Equals("50678") || Runtime.ActiveSequence.RuleSet.Ident.Equals("50699"))))sKey += " 0701";
                    else sKey += " " + Runtime.ActiveSequence.RuleSet.Ident;
                }
                if (this.ProtectionClassSpecificInstructions)
                {
                    sKey += " " + Runtime.ActiveSequence.ProtectionClass.Ident;
                }

                // The size suffix goes into the file name. For example, evMode2_3Ph_Typ2 in the
                // RPE branch gives "BILD_58_MA_EV_1_3P_Mode2_ohne_Sonde_240.png".
                string s = "240";
                name = getInstructionImage(s, sKey, ma3_Extension, ma3_Ers, threePhasenAdapter, zange, verteiler, evMode2_1Ph_Typ1, evMode2_1Ph_Typ2, evMode2_3Ph_Typ2, evMode3_1Ph_2Typ1, evMode3_1Ph_2Typ2, evMode3_3Ph_2Typ2);
                return name;
            }
        }

        

        /// <summary>
        /// Mirrors SmallInstructionImage, but uses the "Image-Big" key prefix, the size "640" and a
        /// different verteiler rule. The key suffixes must stay in the same order as the small
        /// variant so both sizes resolve matching translations.
        /// </summary>
        public string BigInstructionImage
        {
            get
            {
                string name = "";
                bool ma3_Extension = Runtime.ActiveSequence.Device.BitMask.HasMA3_Extension || (this.MA3Specific && !Runtime.ActiveSequence.IsAutoTest);
                bool ma3_Ers = Runtime.ActiveSequence.Device.BitMask.HasMA3_ERS;
                bool evMode2_1Ph_Typ1 = Runtime.ActiveSequence.Device.BitMask.HasEvMode2_1Ph_Typ1 || (Runtime.ActiveSequence.Device.EvProcedure != null && Runtime.ActiveSequence.Device.EvProcedure.Ident.Equals("EV_MODE2_1PH_TYP1"));
                bool evMode2_1Ph_Typ2 = Runtime.ActiveSequence.Device.BitMask.HasEvMode2_1Ph_Typ2 || (Runtime.ActiveSequence.Device.EvProcedure != null && Runtime.ActiveSequence.Device.EvProcedure.Ident.Equals("EV_MODE2_1PH_TYP2"));
                bool evMode2_3Ph_Typ2 = Runtime.ActiveSequence.Device.BitMask.HasEvMode2_3Ph_Typ2 || (Runtime.ActiveSequence.Device.EvProcedure != null && Runtime.ActiveSequence.Device.EvProcedure.Ident.Equals("EV_MODE2_3PH_TYP2"));
                bool evMode3_1Ph_2Typ1 = Runtime.ActiveSequence.Device.BitMask.HasEvMode3_1Ph_2Typ1 || (Runtime.ActiveSequence.Device.EvProcedure != null && Runtime.ActiveSequence.Device.EvProcedure.Ident.Equals("EV_MODE3_1PH_2TYP1"));
                bool evMode3_1Ph_2Typ2 = Runtime.ActiveSequence.Device.BitMask.HasEvMode3_1Ph_2Typ2 || (Runtime.ActiveSequence.Device.EvProcedure != null && Runtime.ActiveSequence.Device.EvProcedure.Ident.Equals("EV_MODE3_1PH_2TYP2"));
                bool evMode3_3Ph_2Typ2 = Runtime.ActiveSequence.Device.BitMask.HasEvMode3_3Ph_2Typ2 || (Runtime.ActiveSequence.Device.EvProcedure != null && Runtime.ActiveSequence.Device.EvProcedure.Ident.Equals("EV_MODE3_3PH_2TYP2"));
                // For the big image, verteiler needs only a distribution-board PrcdProcedure in
                // the bit mask and no active EV mode. The EV flags are therefore computed first.
                // Stromverteiler naming and TestRun.Fest are not consulted here.
                bool verteiler = Runtime.ActiveSequence.Device.BitMask.PrcdProcedure != null && Runtime.ActiveSequence.Device.BitMask.PrcdProcedure.IsDistributionBoard && (!evMode2_1Ph_Typ1 && !evMode2_1Ph_Typ2 && !evMode3_1Ph_2Typ1 && !evMode3_1Ph_2Typ2 && !evMode2_3Ph_Typ2 && !evMode3_3Ph_2Typ2);
                bool threePhasenAdapter = Runtime.ActiveSequence.Device.BitMask.Has3PhasenAdapter || (this.ThreePhases && !Runtime.ActiveSequence.IsAutoTest);
               
              
                // As in the small variant, ClawMeasure may write default values into options that
                // have no selection. Reading this property can therefore change option state.
                bool zange = Runtime.ActiveSequence.Device.BitMask.HasClaw || (this.ClawMeasure && !Runtime.ActiveSequence.IsAutoTest);
                string sKey = "Image-Big " + Ident;
                if (this.ClawSpecific && this.ClawMeasure)
                {
                    sKey += " CLAW";
                }
                
                if (this.TreePhasesSpecific && this.ThreePhases)
                {
                    sKey += " 3PH";
                }
                if ( this.IsMA3Specific && this.MA3Specific)
                {
                    sKey += " MA3";
                }
                if (Runtime.ActiveSequence.Device.PrcdProcedure != null && this.PrcdSpecificInstructions)
                {
                    sKey += (Ident == "RPE" && Runtime.ActiveSequence.Device.PrcdProcedure.IsDistributionBoard) ? "" : " PRCD";
                }
                if (this.RuleSetSpecificInstructions)
                {
                    if ((Runtime.ActiveSequence.RuleSet.Ident != null && (Runtime.ActiveSequence.RuleSet.Ident.Equals("50678") || Runtime.ActiveSequence.RuleSet.Ident.Equals("50699"))))sKey += " 0701";
                    else sKey += " " + Runtime.ActiveSequence.RuleSet.Ident;
                }
                if (this.ProtectionClassSpecificInstructions)
                {
                    sKey += " " + Runtime.ActiveSequence.ProtectionClass.Ident;
                }

                // Selects the larger picture set through the file name suffix; everything else
                // matches the small variant.
                string s = "640";
                name = getInstructionImage(s, sKey, ma3_Extension, ma3_Ers, threePhasenAdapter, zange, verteiler, evMode2_1Ph_Typ1, evMode2_1Ph_Typ2, evMode2_3Ph_Typ2, evMode3_1Ph_2Typ1, evMode3_1Ph_2Typ2, evMode3_3Ph_2Typ2);
                return name;
            }
        }

        #endregion

        /// <summary>
        /// Returns a new list on each read: this node's options first, then the parent's
        /// AllOptions, recursively up to the root. Example: 1 own option, 2 on the parent and 3 on
        /// the root give 6 entries in that order. Duplicates are not removed, and a null Options
        /// anywhere in the chain makes AddRange throw.
        /// </summary>
        public List<TestOption> AllOptions
        {
            get
            {
                List<TestOption> res = new List<TestOption>();
                res.AddRange(this.Options);
                if (this.Parent != null)
                {
                    res.AddRange(this.Parent.AllOptions);
                }
                return res;
            }
        }

        /// <summary>
        /// Returns Ident as is, which may be null.
        /// </summary>
        public override string ToString()
        {
            return Ident;
        }

        /// <summary>
        /// Runtime-only selection. Setting it redirects SelectedTestProcedure and Procedure for
        /// this node and for its direct children.
        /// </summary>
        public TestProcedure SubTest
        {
            get { return subTest; }
            set { subTest = value; }
        }

        /// <summary>
        /// Resolves at most one level of redirection. Its own SubTest is returned as is, without
        /// following that SubTest's own SubTest. If only the parent has a SubTest, the recursive
        /// call returns the parent's SubTest. A grandparent's SubTest is never consulted.
        /// </summary>
        public TestProcedure SelectedTestProcedure
        {
            get
            {
                if (this.SubTest != null)
                {
                    return this.SubTest;
                }
                else if (this.Parent != null && this.Parent.SubTest != null)
                {
                    return Parent.SelectedTestProcedure;
                }
                else
                {
                    return this;
                }
            }
        }
        /// <summary>
        /// Determines whether this procedure measures with claw instead of probe
        /// </summary>
        public bool ClawMeasure
        {
            // Scans every option from AllOptions, and one level of options under each selected
            // value's SubTest, for a value named "Zangenmessung". A null top-level selection is
            // replaced by DefaultValue, so this getter writes to the options. If DefaultValue is
            // also null, reading .Name throws. Null sub-option selections are skipped. The loop
            // keeps running after a match, but the result stays true.
            get
            {
                bool res = false;
                foreach (TestOption option in this.AllOptions)
                {
                    if (option.SelectedValue == null) option.SelectedValue = option.DefaultValue;
                    if (option.SelectedValue.Name == "Zangenmessung")
                    {
                        res = true;
                    }
                    if (option.SelectedValue.SubTest != null)
                    {
                        foreach (TestOption subOption in option.SelectedValue.SubTest.AllOptions)
                        {
                            if (subOption.SelectedValue == null) continue;
                            if (subOption.SelectedValue.Name == "Zangenmessung")
                            {
                            	res = true;
                            }
                        }
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// Looks for "Dreiphasenmessung" in the same two levels as ClawMeasure. The result is true
        /// if any one option or sub-option matches.
        /// </summary>
        public bool ThreePhases
        {
            get
            {
                bool res = false;
                foreach (TestOption option in this.AllOptions)
                {
                    // Every option must already have a SelectedValue here, because this loop
                    // fills in no defaults. Sub-options left empty are skipped.
                    if (option.SelectedValue.Name == "Dreiphasenmessung")
                    {
                        res = true;
                    }
                    if (option.SelectedValue.SubTest != null)
                    {
                        foreach (TestOption subOption in option.SelectedValue.SubTest.AllOptions)
                        {
                            if (subOption.SelectedValue == null) continue;
                            if (subOption.SelectedValue.Name == "Dreiphasenmessung")
                            {
                            	res = true;
                            }
                        }
                    }
                }
                return res;
            }
        }
        /// <summary>
        /// Looks for "CEE-Leitungsadapter" at the top level and one sub-test level. As in
        /// ThreePhases, a null top-level SelectedValue throws.
        /// </summary>
        public bool MA3Specific
        {
            get
            {
                bool res = false;
                foreach (TestOption option in this.AllOptions)
                {
                    if (option.SelectedValue.Name == "CEE-Leitungsadapter")
                    {
                        res = true;
                    }
                    if (option.SelectedValue.SubTest != null)
                    {
                        foreach (TestOption subOption in option.SelectedValue.SubTest.AllOptions)
                        {
                            if (subOption.SelectedValue == null) continue;
                            if (subOption.SelectedValue.Name == "CEE-Leitungsadapter")
                            {
                            	res = true;
                            }
                        }
                    }
                }
				return res;
            }
        }

        /// <summary>
        /// Applies exactly the same test as MA3Specific, matching "CEE-Leitungsadapter", so for the
        /// same options both return the same value.
        /// </summary>
        public bool EvCableSpecific
        {
            get
            {
                bool res = false;
                foreach (TestOption option in this.AllOptions)
                {
                    if (option.SelectedValue.Name == "CEE-Leitungsadapter")
                    {
                        res = true;
                    }
                    if (option.SelectedValue.SubTest != null)
                    {
                        foreach (TestOption subOption in option.SelectedValue.SubTest.AllOptions)
                        {
                            if (subOption.SelectedValue == null) continue;
                            if (subOption.SelectedValue.Name == "CEE-Leitungsadapter")
                            {
                            	res = true;
                            }
                        }
                    }
                }
				return res;
            }
        }


        /// <summary>
        /// A SubTest on this node or on its parent takes precedence over this record's Id. The
        /// parent case calls Parent.Procedure, which in turn resolves through the parent's SubTest.
        /// Otherwise Id picks a singleton. Id RISO returns null, and any Id without a case throws
        /// NotSupportedException.
        /// </summary>
        public RENRIDOR.Core.Application.Procedure.Procedure Procedure
        {
            get
            {
                RENRIDOR.Core.Application.Procedure.Procedure proc = null;
                 if (this.SubTest != null)
                {
                    proc = this.SubTest.Procedure;
                }
               else if (this.Parent != null && this.Parent.SubTest != null)
                {
                    proc = Parent.Procedure;
                }
                else switch (this.Id)
                {
                    case RPE: proc = RPEProcedure.Instance; break;
                    // Written with its full namespace because the constant PRCDProcedure in this
                    // class hides the class name.
                    case PRCDProcedure: proc = RENRIDOR.Core.Application.Procedure.PRCDProcedure.Instance; break;
                    // Unlike unknown ids, RISO yields null, so callers must handle a null
                    // Procedure for this id.
                    case RISO: proc = null; break;
                    case RISO1: proc = RISOProcedure.RISO_1.Instance; break;
                    case RISO2: proc = RISOProcedure.RISO_2.Instance; break;
                    case RISO3: proc = RISOProcedure.RISO_3.Instance; break;
                    case RISO4: proc = RISOProcedure.RISO_4.Instance; break;
                    case RISOOut: proc = RISOProcedure.RISO_Out.Instance; break;
                    case IPE: proc = IPEProcedure.Instance; break;
                    case IBER: proc = IBerProcedure.Instance; break;
                    case IAbl: proc = IAblProcedure.Instance; break;
                    case PAbl: proc = PAblProcedure.Instance; break;
                    case IBERAUSG: proc = IBerAusgProcedure.Instance; break;
                    case PELV: proc = PELVProcedure.Instance; break;
                    case SCHWEISS: proc = SchwProcedure.Instance; break;
                    case KABEL: proc = KabelProcedure.Instance; break;
                    case LNPE:  proc = LNPEProcedure.Instance; break;
                    case DURCHGANG: proc = ContinuityProcedure.Instance; break;
                    case VERBR: proc = VerbrProcedure.Instance; break;
                    case SPGPE: proc = SPGPEProcedure.Instance; break;
                    case FUNKT: proc = FunctionalProcedure.Instance; break;
                    case PRCDDC: proc = PRCDDCProcedure.Instance; break;
                    case EVProcedure: proc = RENRIDOR.Core.Application.Procedure.EVProcedure.Instance; break;
                    default: throw new NotSupportedException();

                }
                return proc;
            }
        }
        /// <summary>
        /// Built fresh on each read. It always starts with 10 and 30, and adds 100 and 300 unless
        /// Ident is exactly "PRCD S", "PRCD S+", "PRCD K", "PRCD 3 Pol" or "PRCD 2 Pol". For
        /// example, "PRCD S" gives [10, 30], while "PRCD" gives [10, 30, 100, 300].
        /// </summary>
        public List<float> PRCDAllowedCurrents
        {
            get
            {
                
                    
                    List<float> _prcdAllowedCurrents = new List<float>();
                    _prcdAllowedCurrents.Add(10);
                    _prcdAllowedCurrents.Add(30);
                    if (Ident != "PRCD S" && Ident != "PRCD S+" && Ident != "PRCD K" && Ident != "PRCD 3 Pol" && Ident != "PRCD 2 Pol")
                    {
                        _prcdAllowedCurrents.Add(100);
                        _prcdAllowedCurrents.Add(300);
                    }
                return _prcdAllowedCurrents;
            }
        }

        /// <summary>
        /// Has no column attribute, so it is not stored with the record. This class only holds the
        /// value and never reads or changes it itself.
        /// </summary>
        int step = 0;
        public int Step
        {
            get { return step; }
            set { step = value; }
        }
    }
}
