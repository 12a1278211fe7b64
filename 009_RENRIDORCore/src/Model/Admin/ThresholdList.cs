/*
 * Holds one persisted set of measurement limits and test times as a row of the Grenzwerte table,
 * and moves those values between the database and the live threshold singletons. Activate pushes a
 * list's values into the ten singletons, and InitFromCurrentSetting pulls them back while clearing
 * the cached hash and the comparison snapshot. The static methods combine those two calls to
 * switch between the default, session, backup and device lists. Each list is identified by a
 * content hash over all column values. Save stores that hash, the template lookups match on it
 * before an element-wise IsEqual check, and CopyTo uses it to reuse an equal row in another data
 * manager instead of writing a duplicate.
 */
using Telveren.Core.Data;
using RENRIDOR.Core.Application.GaugeMessage;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace RENRIDOR.Core.Model.Admin
{
    /// <summary>
    /// Maps to the Grenzwerte table, with one row per distinct set of values. Implements
    /// ITemplateable so lists can be compared with and copied into another data manager.
    /// </summary>
    [DbTable(Name = "Grenzwerte")]
    public class ThresholdList : PersistentObject, ITemplateable
    {
        /// <summary>
        /// Prefix of every computed hash. Changing it changes CurrentHash for every list, so stored
        /// Hash values no longer match freshly computed ones.
        /// </summary>
        public static string Version = "V1";
        /// <summary>
        /// Created empty by the static constructor. ResetToDefault activates it, but none of the
        /// static methods here refill it from the singletons.
        /// </summary>
        public static ThresholdList DefaultList { get; set; }
        /// <summary>
        /// Kept in step with the singletons by ResetToDefault and RestoreSessionFromBackup, and
        /// activated by ResetToSession.
        /// </summary>
        public static ThresholdList SessionList { get; set; }
        /// <summary>
        /// Stays null until BackupSessionFromCurrent first runs. RestoreSessionFromBackup does
        /// nothing while it is null.
        /// </summary>
        public static ThresholdList SessionListBackup { get; set; }
        /// <summary>
        /// Refilled from the singletons after each of the reset and restore operations, so it
        /// mirrors whatever was last activated.
        /// </summary>
        public static ThresholdList DeviceList { get; set; }

        /// <summary>
        /// Runs once before the first use of the type. It creates the three main lists through the
        /// "admin" data manager, so they start with the constructor defaults and are not filled
        /// from the singletons.
        /// </summary>
        static ThresholdList()
        {
            DefaultList = DataManager.GetInstance("admin").Create<ThresholdList>();
            SessionList = DataManager.GetInstance("admin").Create<ThresholdList>();
            DeviceList = DataManager.GetInstance("admin").Create<ThresholdList>();
        }

        /// <summary>
        /// The order matters. Activate writes the default values into the singletons first, and
        /// only then do SessionList and DeviceList copy them back. Swapping the steps would make
        /// both lists capture the previous settings.
        /// </summary>
        public static void ResetToDefault()
        {
            DefaultList.Activate();
            SessionList.InitFromCurrentSetting();
            DeviceList.InitFromCurrentSetting();
        }

        /// <summary>
        /// Gets another thresholdlist from parameters
        /// </summary>
        /// <param name="aspirant"></param>
        /// <returns></returns>
        public static ThresholdList GetEqual(ThresholdList aspirant)
        {
            // Loads every row whose stored Hash equals either the aspirant's computed hash or its
            // stored Hash. The instance GetEqual then narrows those rows with IsEqual. A null Hash
            // turns into an empty literal, because concatenating null yields "".
            return aspirant.GetEqual(aspirant.DataManager, aspirant.DataManager.GetWhere<ThresholdList>("Hash = '" + EscapeSqlLiteral(aspirant.CurrentHash) + "' OR Hash = '" + EscapeSqlLiteral(aspirant.Hash) + "'"));
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted SQL literal. For example,
        /// a'b becomes a''b. Null is returned unchanged.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Pushes the session values into the singletons and refreshes only DeviceList. SessionList
        /// itself is left as it was.
        /// </summary>
        public static void ResetToSession()
        {
            SessionList.Activate();
            DeviceList.InitFromCurrentSetting();
        }

        /// <summary>
        /// Lazily creates the backup through the "admin" data manager, then overwrites it with the
        /// current singleton values on every call.
        /// </summary>
        public static void BackupSessionFromCurrent()
        {
            if(SessionListBackup == null)
            {
                SessionListBackup = DataManager.GetInstance("admin").Create<ThresholdList>();
            }
            SessionListBackup.InitFromCurrentSetting();
        }

        /// <summary>
        /// Reapplies the backup to the singletons, then resynchronises the session and device lists
        /// in the same order as ResetToDefault.
        /// </summary>
        public static void RestoreSessionFromBackup()
        {
            if (SessionListBackup != null)
            {
                SessionListBackup.Activate();
                SessionList.InitFromCurrentSetting();
                DeviceList.InitFromCurrentSetting();
            }
        }

        /// <summary>
        /// Unlike the static lists, this binds the new object to the "app" data manager. The
        /// constructor defaults still apply.
        /// </summary>
        public static ThresholdList Create()
        {
            return new ThresholdList()
            {
                DataManager = DataManager.GetInstance("app")
            };
        }

        /// <summary>
        /// Generated key. It is left out of the hash, the comparison cache and CopyTo, so equal
        /// content can live under different keys.
        /// </summary>
        [DbColumn(IsPrimaryKey = true, IsGeneratedKey = true, Name = "Grenzwerte_Index")] public long Grenzwerte_Index { get; set; }
        /// <summary>
        /// Set from CurrentHash by Save(int), or to an explicit string by Save(string). It also
        /// serves as the template Name.
        /// </summary>
        [DbColumn(Name = "Hash")] public string Hash { get; set; }

        /// <summary>
        /// Nullable limits. A null is stored as a database null and enters the hash as the #NULL#
        /// marker.
        /// </summary>
        [DbColumn(Name = "RSL_gw_rsl_701")] public double? RSL_gw_rsl_701 { get; set; }
        [DbColumn(Name = "RSL_gw_rsl_751")] public double? RSL_gw_rsl_751 { get; set; }
        [DbColumn(Name = "RSL_gw_rsl_544")] public double? RSL_gw_rsl_544 { get; set; }
        [DbColumn(Name = "RSL_gw_rslx")] public double? RSL_gw_rslx { get; set; }
        [DbColumn(Name = "RSL_gw_leit_laenge")] public double? RSL_gw_leit_laenge { get; set; }
        [DbColumn(Name = "RSL_gw_leit_quersch")] public double? RSL_gw_leit_quersch { get; set; }
        [DbColumn(Name = "RSL_gw_reserve1")] public double? RSL_gw_reserve1 { get; set; }
        [DbColumn(Name = "RSL_gw_reserve2")] public double? RSL_gw_reserve2 { get; set; }
        [DbColumn(Name = "RSL_gw_reserve3")] public double? RSL_gw_reserve3 { get; set; }
        [DbColumn(Name = "RSL_gw_reserve4")] public double? RSL_gw_reserve4 { get; set; }

        [DbColumn(Name = "RISO1_gw_sk1_701")] public double? RISO1_gw_sk1_701 { get; set; }
        [DbColumn(Name = "RISO2_gw_sk1_701")] public double? RISO2_gw_sk1_701 { get; set; }
        [DbColumn(Name = "RISO3_gw_sk1_701")] public double? RISO3_gw_sk1_701 { get; set; }
        [DbColumn(Name = "RISO4_gw_sk1_701")] public double? RISO4_gw_sk1_701 { get; set; }

        [DbColumn(Name = "RISO1_gw_sk2_701")] public double? RISO1_gw_sk2_701 { get; set; }
        [DbColumn(Name = "RISO2_gw_sk2_701")] public double? RISO2_gw_sk2_701 { get; set; }
        [DbColumn(Name = "RISO3_gw_sk2_701")] public double? RISO3_gw_sk2_701 { get; set; }

        [DbColumn(Name = "RISO1_gw_sk3_701")] public double? RISO1_gw_sk3_701 { get; set; }
        [DbColumn(Name = "RISO2_gw_sk3_701")] public double? RISO2_gw_sk3_701 { get; set; }
        [DbColumn(Name = "RISO3_gw_sk3_701")] public double? RISO3_gw_sk3_701 { get; set; }

        [DbColumn(Name = "RISO1_gw_sk1_751")] public double? RISO1_gw_sk1_751 { get; set; }
        [DbColumn(Name = "RISO2_gw_sk1_751")] public double? RISO2_gw_sk1_751 { get; set; }
        [DbColumn(Name = "RISO3_gw_sk1_751_b")] public double? RISO3_gw_sk1_751_b { get; set; }
        [DbColumn(Name = "RISO3_gw_sk1_751_bf")] public double? RISO3_gw_sk1_751_bf { get; set; }
        [DbColumn(Name = "RISO3_gw_sk1_751_cf")] public double? RISO3_gw_sk1_751_cf { get; set; }
        [DbColumn(Name = "RISO4_gw_sk1_751")] public double? RISO4_gw_sk1_751 { get; set; }

        [DbColumn(Name = "RISO1_gw_sk2_751")] public double? RISO1_gw_sk2_751 { get; set; }
        [DbColumn(Name = "RISO2_gw_sk2_751")] public double? RISO2_gw_sk2_751 { get; set; }
        [DbColumn(Name = "RISO3_gw_sk2_751_b")] public double? RISO3_gw_sk2_751_b { get; set; }
        [DbColumn(Name = "RISO3_gw_sk2_751_bf")] public double? RISO3_gw_sk2_751_bf { get; set; }
        [DbColumn(Name = "RISO3_gw_sk2_751_cf")] public double? RISO3_gw_sk2_751_cf { get; set; }

        [DbColumn(Name = "RISO1_gw_sk1_544")] public double? RISO1_gw_sk1_544 { get; set; }
        [DbColumn(Name = "RISO2_gw_sk1_544")] public double? RISO2_gw_sk1_544 { get; set; }
        [DbColumn(Name = "RISO3_gw_sk1_544")] public double? RISO3_gw_sk1_544 { get; set; }
        [DbColumn(Name = "RISO4_gw_sk1_544")] public double? RISO4_gw_sk1_544 { get; set; }
        [DbColumn(Name = "RISO1_gw_sk2_544")] public double? RISO1_gw_sk2_544 { get; set; }
        [DbColumn(Name = "RISO2_gw_sk2_544")] public double? RISO2_gw_sk2_544 { get; set; }
        [DbColumn(Name = "RISO3_gw_sk2_544")] public double? RISO3_gw_sk2_544 { get; set; }

        [DbColumn(Name = "RISO_gw_uiso")] public double? RISO_gw_uiso { get; set; }
        [DbColumn(Name = "RISO_gw_uiso_sek_pe")] public double? RISO_gw_uiso_sek_pe { get; set; }
        [DbColumn(Name = "RISO_gw_uiso_prim_sek")] public double? RISO_gw_uiso_prim_sek { get; set; }
        [DbColumn(Name = "RISO_gw_reserve1")] public double? RISO_gw_reserve1 { get; set; }
        [DbColumn(Name = "RISO_gw_reserve2")] public double? RISO_gw_reserve2 { get; set; }
        [DbColumn(Name = "RISO_gw_reserve3")] public double? RISO_gw_reserve3 { get; set; }
        [DbColumn(Name = "RISO_gw_reserve4")] public double? RISO_gw_reserve4 { get; set; }

        [DbColumn(Name = "IABL_gw_sk1_701")] public double? IABL_gw_sk1_701 { get; set; }
        [DbColumn(Name = "IABL_gw_sk1_544")] public double? IABL_gw_sk1_544 { get; set; }

        [DbColumn(Name = "IABL_gw_sk1_751")] public double? IABL_gw_sk1_751 { get; set; }
        [DbColumn(Name = "IABL_gw_sk2_751")] public double? IABL_gw_sk2_751 { get; set; }
        [DbColumn(Name = "IPABL_gw_sk1_bf_ac_751")] public double? IPABL_gw_sk1_bf_ac_751 { get; set; }
        [DbColumn(Name = "IPABL_gw_sk1_cf_ac_751")] public double? IPABL_gw_sk1_cf_ac_751 { get; set; }
        [DbColumn(Name = "IPABL_gw_sk1_bf_dc_751")] public double? IPABL_gw_sk1_bf_dc_751 { get; set; }
        [DbColumn(Name = "IPABL_gw_sk1_cf_dc_751")] public double? IPABL_gw_sk1_cf_dc_751 { get; set; }
        [DbColumn(Name = "IPABL_gw_sk2_bf_ac_751")] public double? IPABL_gw_sk2_bf_ac_751 { get; set; }
        [DbColumn(Name = "IPABL_gw_sk2_cf_ac_751")] public double? IPABL_gw_sk2_cf_ac_751 { get; set; }
        [DbColumn(Name = "IPABL_gw_sk2_bf_dc_751")] public double? IPABL_gw_sk2_bf_dc_751 { get; set; }
        [DbColumn(Name = "IPABL_gw_sk2_cf_dc_751")] public double? IPABL_gw_sk2_cf_dc_751 { get; set; }


        [DbColumn(Name = "IABL_gw_reserve1")] public double? IABL_gw_reserve1 { get; set; }
        [DbColumn(Name = "IABL_gw_reserve2")] public double? IABL_gw_reserve2 { get; set; }
        [DbColumn(Name = "IABL_gw_reserve3")] public double? IABL_gw_reserve3 { get; set; }
        [DbColumn(Name = "IABL_gw_reserve4")] public double? IABL_gw_reserve4 { get; set; }

        [DbColumn(Name = "IBER_gw_ib_701")] public double? IBER_gw_ib_701 { get; set; }
        [DbColumn(Name = "IBER_gw_ib_544")] public double? IBER_gw_ib_544 { get; set; }
        [DbColumn(Name = "IBER_gw_ib_544_ausg")] public double? IBER_gw_ib_544_ausg { get; set; }
        [DbColumn(Name = "IBER_gw_reserve1")] public double? IBER_gw_reserve1 { get; set; }
        [DbColumn(Name = "IBER_gw_reserve2")] public double? IBER_gw_reserve2 { get; set; }
        [DbColumn(Name = "IBER_gw_reserve3")] public double? IBER_gw_reserve3 { get; set; }
        [DbColumn(Name = "IBER_gw_reserve4")] public double? IBER_gw_reserve4 { get; set; }

        [DbColumn(Name = "UA_gw_701")] public double? UA_gw_701 { get; set; }
        [DbColumn(Name = "UA_gw_544_ac")] public double? UA_gw_544_ac { get; set; }
        [DbColumn(Name = "UA_gw_544_dc")] public double? UA_gw_544_dc { get; set; }
        [DbColumn(Name = "UA_gw_544_upeak")] public double? UA_gw_544_upeak { get; set; }
        [DbColumn(Name = "UA_gw_544_u0_ac")] public double? UA_gw_544_u0_ac { get; set; }
        [DbColumn(Name = "UA_gw_reserve1")] public double? UA_gw_reserve1 { get; set; }
        [DbColumn(Name = "UA_gw_reserve2")] public double? UA_gw_reserve2 { get; set; }
        [DbColumn(Name = "UA_gw_reserve3")] public double? UA_gw_reserve3 { get; set; }

        [DbColumn(Name = "RCD_gw_iausl")] public double? RCD_gw_iausl { get; set; }
        [DbColumn(Name = "RCD_gw_tausl_1I")] public double? RCD_gw_tausl_1I { get; set; }
        [DbColumn(Name = "RCD_gw_tausl_5I")] public double? RCD_gw_tausl_5I { get; set; }
        [DbColumn(Name = "RCD_gw_tausl_1_2I")] public double? RCD_gw_tausl_1_2I { get; set; }
        [DbColumn(Name = "RCD_gw_u_ber")] public double? RCD_gw_u_ber { get; set; }
        [DbColumn(Name = "RCD_gw_reserve1")] public double? RCD_gw_reserve1 { get; set; }
        [DbColumn(Name = "RCD_gw_reserve2")] public double? RCD_gw_reserve2 { get; set; }
        [DbColumn(Name = "RCD_gw_reserve3")] public double? RCD_gw_reserve3 { get; set; }
        [DbColumn(Name = "RCD_gw_reserve4")] public double? RCD_gw_reserve4 { get; set; }

        [DbColumn(Name = "KABEL_gw_leit_laenge")] public double? KABEL_gw_leit_laenge { get; set; }
        [DbColumn(Name = "KABEL_gw_leit_quersch")] public double? KABEL_gw_leit_quersch { get; set; }
        [DbColumn(Name = "KABEL_gw_anz_leiter")] public double? KABEL_gw_anz_leiter { get; set; }
        [DbColumn(Name = "KABEL_gw_r_leit")] public double? KABEL_gw_r_leit { get; set; }
        [DbColumn(Name = "KABEL_gw_reserve1")] public double? KABEL_gw_reserve1 { get; set; }
        [DbColumn(Name = "KABEL_gw_reserve2")] public double? KABEL_gw_reserve2 { get; set; }
        [DbColumn(Name = "KABEL_gw_reserve3")] public double? KABEL_gw_reserve3 { get; set; }
        [DbColumn(Name = "KABEL_gw_reserve4")] public double? KABEL_gw_reserve4 { get; set; }

        /// <summary>
        /// Test times as nullable longs. The constructor sets most of them to 5 and the rest to 0.
        /// </summary>
        [DbColumn(Name = "GW_Testzeit_rsl")] public long? GW_Testzeit_rsl { get; set; }
        [DbColumn(Name = "GW_Testzeit_riso")] public long? GW_Testzeit_riso { get; set; }
        [DbColumn(Name = "GW_Testzeit_iabl")] public long? GW_Testzeit_iabl { get; set; }
        [DbColumn(Name = "GW_Testzeit_pabl")] public long? GW_Testzeit_pabl { get; set; }
        [DbColumn(Name = "GW_Testzeit_iber")] public long? GW_Testzeit_iber { get; set; }
        [DbColumn(Name = "GW_Testzeit_iber_ausg")] public long? GW_Testzeit_iber_ausg { get; set; }
        [DbColumn(Name = "GW_Testzeit_funkt")] public long? GW_Testzeit_funkt { get; set; }
        [DbColumn(Name = "GW_Testzeit_pelv")] public long? GW_Testzeit_pelv { get; set; }
        [DbColumn(Name = "GW_Testzeit_u_schw")] public long? GW_Testzeit_u_schw { get; set; }
        [DbColumn(Name = "GW_Testzeit_prcd")] public long? GW_Testzeit_prcd { get; set; }
        [DbColumn(Name = "GW_Testzeit_kabel")] public long? GW_Testzeit_kabel { get; set; }
        [DbColumn(Name = "GW_Testzeit_umpolung")] public long? GW_Testzeit_umpolung { get; set; }
        [DbColumn(Name = "GW_Testzeit_reserve1")] public long? GW_Testzeit_reserve1 { get; set; }
        [DbColumn(Name = "GW_Testzeit_reserve2")] public long? GW_Testzeit_reserve2 { get; set; }
        [DbColumn(Name = "GW_Testzeit_reserve3")] public long? GW_Testzeit_reserve3 { get; set; }
        [DbColumn(Name = "GW_Testzeit_reserve4")] public long? GW_Testzeit_reserve4 { get; set; }

        /// <summary>
        /// The property prefix Ev_ differs in case from the column name EV_gw_Imax_AC. Mapping and
        /// SQL use the column name.
        /// </summary>
        [DbColumn(Name = "EV_gw_Imax_AC")] public double? Ev_gw_Imax_AC { get; set; }

        /// <summary>
        /// Although declared as long?, fromRow reads this through ConvertToInt16, so a stored value
        /// outside the Int16 range throws OverflowException.
        /// </summary>
        [DbColumn(Name = "GW_Testzeit_EV")] public long? GW_Testzeit_EV { get; set; }

        [DbColumn(Name = "RCD_gw_iausl_DC")] public double? RCD_gw_iausl_DC { get; set; }
        [DbColumn(Name = "RCD_gw_uber_DC")] public double? RCD_gw_uber_DC { get; set; }
        [DbColumn(Name = "RCD_gw_tausl_1_2I_DC")] public double? RCD_gw_tausl_1_2I_DC { get; set; }
        [DbColumn(Name = "RCD_gw_tausl_1I_DC")] public double? RCD_gw_tausl_1I_DC { get; set; }
        [DbColumn(Name = "RCD_gw_tausl_5I_DC")] public double? RCD_gw_tausl_5I_DC { get; set; }

        /// <summary>
        /// These columns are named with Ev_Gw_ while the properties use Ev_gw_. They are doubles,
        /// but fromRow reads the time values through ConvertToInt16.
        /// </summary>
        [DbColumn(Name = "Ev_Gw_PpPeResistMax")] public double? Ev_gw_PpPeResistMax { get; set; }
        [DbColumn(Name = "Ev_Gw_PpPeResistMin")] public double? Ev_gw_PpPeResistMin { get; set; }
        [DbColumn(Name = "Ev_Gw_ErrorModeEDisconTime")] public double? Ev_gw_ErrorModeEDisconTime { get; set; }
        [DbColumn(Name = "Ev_Gw_ErrorPeOpenDisconTime")] public double? Ev_gw_ErrorPeOpenDisconTime { get; set; }
        /// <summary>
        /// The column name is spelled differently from the property name. fromRow reads it by the
        /// column spelling.
        /// </summary>
        [DbColumn(Name = "Ev_Gw_ErrorDiShDisonTime")] public double? Ev_gw_ErrorDiShDisconTime { get; set; }
        [DbColumn(Name = "Ev_Gw_MinTimeModeA")] public double? Ev_gw_MinTimeModeA { get; set; }
        [DbColumn(Name = "Ev_Gw_MinTimeModeB")] public double? Ev_gw_MinTimeModeB { get; set; }
        [DbColumn(Name = "Ev_Gw_MinTimeAfterFailure")] public double? Ev_gw_MinTimeAfterFailure { get; set; }

        [DbColumn(Name = "EV_gw_Imax_AC_Mains_Plug")] public double? Ev_gw_Imax_AC_Mains_Plug { get; set; }
        [DbColumn(Name = "EV_gw_Imax_AC_Car_Plug")] public double? Ev_gw_Imax_AC_Car_Plug { get; set; }
        [DbColumn(Name = "Ev_gw_Connection_CP_Resist")] public double? Ev_gw_Connection_CP_Resist { get; set; }

        /// <summary>
        /// These have no DbColumn attribute. They are therefore not stored, not hashed, not
        /// compared by same or IsEqual, and not copied by CopyTo.
        /// </summary>
        public double? CableLength { get; set; }
        public double? CableCrossSection { get; set; }
        public double? CableConductorCount { get; set; }

        /// <summary>
        /// The defaults become part of the hash, so a fresh list hashes differently from an
        /// all-null one. Doubles that are not set here start as null.
        /// </summary>
        public ThresholdList()
        {
            // Eleven test times default to 5. Umpolung and the four reserve times default to 0.
            GW_Testzeit_rsl = 5;
            GW_Testzeit_riso = 5;
            GW_Testzeit_iabl = 5;
            GW_Testzeit_pabl = 5;
            GW_Testzeit_iber = 5;
            GW_Testzeit_iber_ausg = 5;
            GW_Testzeit_funkt = 5;
            GW_Testzeit_pelv = 5;
            GW_Testzeit_u_schw = 5;
            GW_Testzeit_prcd = 5;
            GW_Testzeit_kabel = 5;
            GW_Testzeit_umpolung = 0;
            GW_Testzeit_reserve1 = 0;
            GW_Testzeit_reserve2 = 0;
            GW_Testzeit_reserve3 = 0;
            GW_Testzeit_reserve4 = 0;
            // The EV disconnect times default to 3000, 100 and 3000, and the three minimum times
            // default to 0.
            Ev_gw_ErrorModeEDisconTime = 3000;
            Ev_gw_ErrorPeOpenDisconTime = 100;
            Ev_gw_ErrorDiShDisconTime = 3000;
            Ev_gw_MinTimeModeA = 0;
            Ev_gw_MinTimeModeB = 0;
            Ev_gw_MinTimeAfterFailure = 0;
        }

        public double? ConvertToDouble(object obj)
        {
            return obj is System.DBNull || obj == null ? (double?)null : Convert.ToDouble(obj);
        }

        /// <summary>
        /// Same null handling as ConvertToDouble. Convert.ToInt64 rounds a double to the nearest
        /// integer, with halves going to even, so 2.5 becomes 2.
        /// </summary>
        public long? ConvertToInt64(object obj)
        {
            return obj is System.DBNull || obj == null ? (long?)null : Convert.ToInt64(obj);
        }

        /// <summary>
        /// Convert.ToInt16 returns a short that is widened to int?. Values outside -32768..32767
        /// throw OverflowException, and fractions are rounded, so 3000.4 becomes 3000.
        /// </summary>
        public int? ConvertToInt16(object obj)
        {
            return obj is System.DBNull || obj == null ? (int?)null : Convert.ToInt16(obj);
        }

        /// <summary>
        /// Fills the persisted columns from a DataRow by column name. A missing column makes the
        /// DataRow indexer throw. CableLength, CableCrossSection and CableConductorCount are not
        /// touched.
        /// </summary>
        public void fromRow(DataRow dr)
        {
            // Not guarded against DBNull, so a row without a key throws InvalidCastException here.
            Grenzwerte_Index = Convert.ToInt64(dr["Grenzwerte_Index"]);

            RSL_gw_rsl_701 = ConvertToDouble(dr["RSL_gw_rsl_701"]);
            RSL_gw_rsl_751 = ConvertToDouble(dr["RSL_gw_rsl_751"]);
            RSL_gw_rsl_544 = ConvertToDouble(dr["RSL_gw_rsl_544"]);
            RSL_gw_rslx = ConvertToDouble(dr["RSL_gw_rslx"]);
            RSL_gw_leit_laenge = ConvertToDouble(dr["RSL_gw_leit_laenge"]);
            RSL_gw_leit_quersch = ConvertToDouble(dr["RSL_gw_leit_quersch"]);
            RSL_gw_reserve1 = ConvertToDouble(dr["RSL_gw_reserve1"]);
            RSL_gw_reserve2 = ConvertToDouble(dr["RSL_gw_reserve2"]);
            RSL_gw_reserve3 = ConvertToDouble(dr["RSL_gw_reserve3"]);
            RSL_gw_reserve4 = ConvertToDouble(dr["RSL_gw_reserve4"]);

            RISO1_gw_sk1_701 = ConvertToDouble(dr["RISO1_gw_sk1_701"]);
            RISO2_gw_sk1_701 = ConvertToDouble(dr["RISO2_gw_sk1_701"]);
            RISO3_gw_sk1_701 = ConvertToDouble(dr["RISO3_gw_sk1_701"]);
            RISO4_gw_sk1_701 = ConvertToDouble(dr["RISO4_gw_sk1_701"]);
            RISO1_gw_sk2_701 = ConvertToDouble(dr["RISO1_gw_sk2_701"]);
            RISO2_gw_sk2_701 = ConvertToDouble(dr["RISO2_gw_sk2_701"]);
            RISO3_gw_sk2_701 = ConvertToDouble(dr["RISO3_gw_sk2_701"]);
            RISO1_gw_sk3_701 = ConvertToDouble(dr["RISO1_gw_sk3_701"]);
            RISO2_gw_sk3_701 = ConvertToDouble(dr["RISO2_gw_sk3_701"]);
            RISO3_gw_sk3_701 = ConvertToDouble(dr["RISO3_gw_sk3_701"]);
            RISO1_gw_sk1_751 = ConvertToDouble(dr["RISO1_gw_sk1_751"]);
            RISO2_gw_sk1_751 = ConvertToDouble(dr["RISO2_gw_sk1_751"]);
            RISO3_gw_sk1_751_b = ConvertToDouble(dr["RISO3_gw_sk1_751_b"]);
            RISO3_gw_sk1_751_bf = ConvertToDouble(dr["RISO3_gw_sk1_751_bf"]);
            RISO3_gw_sk1_751_cf = ConvertToDouble(dr["RISO3_gw_sk1_751_cf"]);
            RISO4_gw_sk1_751 = ConvertToDouble(dr["RISO4_gw_sk1_751"]);
            RISO1_gw_sk2_751 = ConvertToDouble(dr["RISO1_gw_sk2_751"]);
            RISO2_gw_sk2_751 = ConvertToDouble(dr["RISO2_gw_sk2_751"]);
            RISO3_gw_sk2_751_b = ConvertToDouble(dr["RISO3_gw_sk2_751_b"]);
            RISO3_gw_sk2_751_bf = ConvertToDouble(dr["RISO3_gw_sk2_751_bf"]);
            RISO3_gw_sk2_751_cf = ConvertToDouble(dr["RISO3_gw_sk2_751_cf"]);
            RISO1_gw_sk1_544 = ConvertToDouble(dr["RISO1_gw_sk1_544"]);
            RISO2_gw_sk1_544 = ConvertToDouble(dr["RISO2_gw_sk1_544"]);
            RISO3_gw_sk1_544 = ConvertToDouble(dr["RISO3_gw_sk1_544"]);
            RISO4_gw_sk1_544 = ConvertToDouble(dr["RISO4_gw_sk1_544"]);
            RISO1_gw_sk2_544 = ConvertToDouble(dr["RISO1_gw_sk2_544"]);
            RISO2_gw_sk2_544 = ConvertToDouble(dr["RISO2_gw_sk2_544"]);
            RISO3_gw_sk2_544 = ConvertToDouble(dr["RISO3_gw_sk2_544"]);
            RISO_gw_uiso = ConvertToDouble(dr["RISO_gw_uiso"]);
            RISO_gw_uiso_sek_pe = ConvertToDouble(dr["RISO_gw_uiso_sek_pe"]);
            RISO_gw_uiso_prim_sek = ConvertToDouble(dr["RISO_gw_uiso_prim_sek"]);
            RISO_gw_reserve1 = ConvertToDouble(dr["RISO_gw_reserve1"]);
            RISO_gw_reserve2 = ConvertToDouble(dr["RISO_gw_reserve2"]);
            RISO_gw_reserve3 = ConvertToDouble(dr["RISO_gw_reserve3"]);
            RISO_gw_reserve4 = ConvertToDouble(dr["RISO_gw_reserve4"]);

            IABL_gw_sk1_701 = ConvertToDouble(dr["IABL_gw_sk1_701"]);
            IABL_gw_sk1_544 = ConvertToDouble(dr["IABL_gw_sk1_544"]);
            IABL_gw_sk1_751 = ConvertToDouble(dr["IABL_gw_sk1_751"]);
            IABL_gw_sk2_751 = ConvertToDouble(dr["IABL_gw_sk2_751"]);
            IPABL_gw_sk1_bf_ac_751 = ConvertToDouble(dr["IPABL_gw_sk1_bf_ac_751"]);
            IPABL_gw_sk1_cf_ac_751 = ConvertToDouble(dr["IPABL_gw_sk1_cf_ac_751"]);
            IPABL_gw_sk1_bf_dc_751 = ConvertToDouble(dr["IPABL_gw_sk1_bf_dc_751"]);
            IPABL_gw_sk1_cf_dc_751 = ConvertToDouble(dr["IPABL_gw_sk1_cf_dc_751"]);
            IPABL_gw_sk2_bf_ac_751 = ConvertToDouble(dr["IPABL_gw_sk2_bf_ac_751"]);
            IPABL_gw_sk2_cf_ac_751 = ConvertToDouble(dr["IPABL_gw_sk2_cf_ac_751"]);
            IPABL_gw_sk2_bf_dc_751 = ConvertToDouble(dr["IPABL_gw_sk2_bf_dc_751"]);
            IPABL_gw_sk2_cf_dc_751 = ConvertToDouble(dr["IPABL_gw_sk2_cf_dc_751"]);
            IABL_gw_reserve1 = ConvertToDouble(dr["IABL_gw_reserve1"]);
            IABL_gw_reserve2 = ConvertToDouble(dr["IABL_gw_reserve2"]);
            IABL_gw_reserve3 = ConvertToDouble(dr["IABL_gw_reserve3"]);
            IABL_gw_reserve4 = ConvertToDouble(dr["IABL_gw_reserve4"]);

            IBER_gw_ib_701 = ConvertToDouble(dr["IBER_gw_ib_701"]);
            IBER_gw_ib_544 = ConvertToDouble(dr["IBER_gw_ib_544"]);
            IBER_gw_ib_544_ausg = ConvertToDouble(dr["IBER_gw_ib_544_ausg"]);
            IBER_gw_reserve1 = ConvertToDouble(dr["IBER_gw_reserve1"]);
            IBER_gw_reserve2 = ConvertToDouble(dr["IBER_gw_reserve2"]);
            IBER_gw_reserve3 = ConvertToDouble(dr["IBER_gw_reserve3"]);
            IBER_gw_reserve4 = ConvertToDouble(dr["IBER_gw_reserve4"]);

            UA_gw_701 = ConvertToDouble(dr["UA_gw_701"]);
            UA_gw_544_ac = ConvertToDouble(dr["UA_gw_544_ac"]);
            UA_gw_544_dc = ConvertToDouble(dr["UA_gw_544_dc"]);
            UA_gw_544_upeak = ConvertToDouble(dr["UA_gw_544_upeak"]);
            UA_gw_544_u0_ac = ConvertToDouble(dr["UA_gw_544_u0_ac"]);
            UA_gw_reserve1 = ConvertToDouble(dr["UA_gw_reserve1"]);
            UA_gw_reserve2 = ConvertToDouble(dr["UA_gw_reserve2"]);
            UA_gw_reserve3 = ConvertToDouble(dr["UA_gw_reserve3"]);

            RCD_gw_iausl = ConvertToDouble(dr["RCD_gw_iausl"]);
            RCD_gw_tausl_1I = ConvertToDouble(dr["RCD_gw_tausl_1I"]);
            RCD_gw_tausl_5I = ConvertToDouble(dr["RCD_gw_tausl_5I"]);
            RCD_gw_tausl_1_2I = ConvertToDouble(dr["RCD_gw_tausl_1_2I"]);
            RCD_gw_u_ber = ConvertToDouble(dr["RCD_gw_u_ber"]);
            RCD_gw_reserve1 = ConvertToDouble(dr["RCD_gw_reserve1"]);
            RCD_gw_reserve2 = ConvertToDouble(dr["RCD_gw_reserve2"]);
            RCD_gw_reserve3 = ConvertToDouble(dr["RCD_gw_reserve3"]);
            RCD_gw_reserve4 = ConvertToDouble(dr["RCD_gw_reserve4"]);

            KABEL_gw_leit_laenge = ConvertToDouble(dr["KABEL_gw_leit_laenge"]);
            KABEL_gw_leit_quersch = ConvertToDouble(dr["KABEL_gw_leit_quersch"]);
            KABEL_gw_anz_leiter = ConvertToDouble(dr["KABEL_gw_anz_leiter"]);
            KABEL_gw_r_leit = ConvertToDouble(dr["KABEL_gw_r_leit"]);
            KABEL_gw_reserve1 = ConvertToDouble(dr["KABEL_gw_reserve1"]);
            KABEL_gw_reserve2 = ConvertToDouble(dr["KABEL_gw_reserve2"]);
            KABEL_gw_reserve3 = ConvertToDouble(dr["KABEL_gw_reserve3"]);
            KABEL_gw_reserve4 = ConvertToDouble(dr["KABEL_gw_reserve4"]);

            GW_Testzeit_rsl = ConvertToInt64(dr["GW_Testzeit_rsl"]);
            GW_Testzeit_riso = ConvertToInt64(dr["GW_Testzeit_riso"]);
            GW_Testzeit_iabl = ConvertToInt64(dr["GW_Testzeit_iabl"]);
            GW_Testzeit_pabl = ConvertToInt64(dr["GW_Testzeit_pabl"]);
            GW_Testzeit_iber = ConvertToInt64(dr["GW_Testzeit_iber"]);
            GW_Testzeit_iber_ausg = ConvertToInt64(dr["GW_Testzeit_iber_ausg"]);
            GW_Testzeit_funkt = ConvertToInt64(dr["GW_Testzeit_funkt"]);
            GW_Testzeit_pelv = ConvertToInt64(dr["GW_Testzeit_pelv"]);
            GW_Testzeit_u_schw = ConvertToInt64(dr["GW_Testzeit_u_schw"]);
            GW_Testzeit_prcd = ConvertToInt64(dr["GW_Testzeit_prcd"]);
            GW_Testzeit_kabel = ConvertToInt64(dr["GW_Testzeit_kabel"]);
            GW_Testzeit_umpolung = ConvertToInt64(dr["GW_Testzeit_umpolung"]);
            GW_Testzeit_reserve1 = ConvertToInt64(dr["GW_Testzeit_reserve1"]);
            GW_Testzeit_reserve2 = ConvertToInt64(dr["GW_Testzeit_reserve2"]);
            GW_Testzeit_reserve3 = ConvertToInt64(dr["GW_Testzeit_reserve3"]);
            GW_Testzeit_reserve4 = ConvertToInt64(dr["GW_Testzeit_reserve4"]);

            // The EV maximum current is read as a double, while the EV test time goes through the
            // Int16 conversion.
            Ev_gw_Imax_AC = ConvertToDouble(dr["Ev_gw_Imax_AC"]);
            GW_Testzeit_EV = ConvertToInt16(dr["GW_Testzeit_EV"]);

            RCD_gw_iausl_DC = ConvertToDouble(dr["RCD_gw_iausl_DC"]);
            RCD_gw_uber_DC = ConvertToDouble(dr["RCD_gw_uber_DC"]);
            RCD_gw_tausl_1_2I_DC = ConvertToDouble(dr["RCD_gw_tausl_1_2I_DC"]);
            RCD_gw_tausl_1I_DC = ConvertToDouble(dr["RCD_gw_tausl_1I_DC"]);
            RCD_gw_tausl_5I_DC = ConvertToDouble(dr["RCD_gw_tausl_5I_DC"]);

            // These timing limits are stored as doubles but pass through ConvertToInt16. A stored
            // 2.5 therefore arrives as 2, and a value above 32767 throws.
            Ev_gw_ErrorModeEDisconTime = ConvertToInt16(dr["Ev_gw_ErrorModeEDisconTime"]);
            Ev_gw_ErrorPeOpenDisconTime = ConvertToInt16(dr["Ev_gw_ErrorPeOpenDisconTime"]);
            Ev_gw_ErrorDiShDisconTime = ConvertToInt16(dr["Ev_Gw_ErrorDiShDisonTime"]);
            Ev_gw_MinTimeModeA = ConvertToInt16(dr["Ev_gw_MinTimeModeA"]);
            Ev_gw_MinTimeModeB = ConvertToInt16(dr["Ev_gw_MinTimeModeB"]);
            Ev_gw_MinTimeAfterFailure = ConvertToInt16(dr["Ev_gw_MinTimeAfterFailure"]);

            Ev_gw_Imax_AC_Mains_Plug = ConvertToDouble(dr["Ev_gw_Imax_AC_Mains_Plug"]);
            Ev_gw_Imax_AC_Car_Plug = ConvertToDouble(dr["Ev_gw_Imax_AC_Car_Plug"]);
            Ev_gw_Connection_CP_Resist = ConvertToDouble(dr["Ev_gw_Connection_CP_Resist"]);

            // DBNull.ToString() yields an empty string, so a row without a hash leaves Hash as ""
            // rather than null.
            Hash = dr["Hash"].ToString();
        }

        /// <summary>
        /// Tells if other threshold is the same as this
        /// </summary>
        /// <param name="that">other threshold</param>
        /// <returns>true if they are the same</returns>
        public bool same(ThresholdList that)
        {
            // Compares field by field with lifted nullable ==. Two nulls are equal, null against a
            // value is not, and NaN never equals NaN. Hash is compared too, so identical values
            // under different stored hashes are not the same. Grenzwerte_Index is ignored. A null
            // argument throws NullReferenceException.
            return
                RSL_gw_rsl_701 == that.RSL_gw_rsl_701 &&
                RSL_gw_rsl_751 == that.RSL_gw_rsl_751 &&
                RSL_gw_rsl_544 == that.RSL_gw_rsl_544 &&
                RSL_gw_rslx == that.RSL_gw_rslx &&
                RSL_gw_leit_laenge == that.RSL_gw_leit_laenge &&
                RSL_gw_leit_quersch == that.RSL_gw_leit_quersch &&
                RSL_gw_reserve1 == that.RSL_gw_reserve1 &&
                RSL_gw_reserve2 == that.RSL_gw_reserve2 &&
                RSL_gw_reserve3 == that.RSL_gw_reserve3 &&
                RSL_gw_reserve4 == that.RSL_gw_reserve4 &&
                RISO1_gw_sk1_701 == that.RISO1_gw_sk1_701 &&
                RISO2_gw_sk1_701 == that.RISO2_gw_sk1_701 &&
                RISO3_gw_sk1_701 == that.RISO3_gw_sk1_701 &&
                RISO4_gw_sk1_701 == that.RISO4_gw_sk1_701 &&
                RISO1_gw_sk2_701 == that.RISO1_gw_sk2_701 &&
                RISO2_gw_sk2_701 == that.RISO2_gw_sk2_701 &&
                RISO3_gw_sk2_701 == that.RISO3_gw_sk2_701 &&
                RISO2_gw_sk3_701 == that.RISO2_gw_sk3_701 &&
                RISO1_gw_sk1_751 == that.RISO1_gw_sk1_751 &&
                RISO2_gw_sk1_751 == that.RISO2_gw_sk1_751 &&
                RISO3_gw_sk1_751_b == that.RISO3_gw_sk1_751_b &&
                RISO3_gw_sk1_751_bf == that.RISO3_gw_sk1_751_bf &&
                RISO3_gw_sk1_751_cf == that.RISO3_gw_sk1_751_cf &&
                RISO4_gw_sk1_751 == that.RISO4_gw_sk1_751 &&
                RISO1_gw_sk2_751 == that.RISO1_gw_sk2_751 &&
                RISO2_gw_sk2_751 == that.RISO2_gw_sk2_751 &&
                RISO3_gw_sk2_751_b == that.RISO3_gw_sk2_751_b &&
                RISO3_gw_sk2_751_bf == that.RISO3_gw_sk2_751_bf &&
                RISO3_gw_sk2_751_cf == that.RISO3_gw_sk2_751_cf &&
                RISO1_gw_sk1_544 == that.RISO1_gw_sk1_544 &&
                RISO2_gw_sk1_544 == that.RISO2_gw_sk1_544 &&
                RISO3_gw_sk1_544 == that.RISO3_gw_sk1_544 &&
                RISO4_gw_sk1_544 == that.RISO4_gw_sk1_544 &&
                RISO1_gw_sk2_544 == that.RISO1_gw_sk2_544 &&
                RISO2_gw_sk2_544 == that.RISO2_gw_sk2_544 &&
                RISO3_gw_sk2_544 == that.RISO3_gw_sk2_544 &&
                RISO_gw_uiso == that.RISO_gw_uiso &&
                RISO_gw_uiso_sek_pe == that.RISO_gw_uiso_sek_pe &&
                RISO_gw_uiso_prim_sek == that.RISO_gw_uiso_prim_sek &&
                RISO_gw_reserve1 == that.RISO_gw_reserve1 &&
                RISO_gw_reserve2 == that.RISO_gw_reserve2 &&
                RISO_gw_reserve3 == that.RISO_gw_reserve3 &&
                RISO_gw_reserve4 == that.RISO_gw_reserve4 &&
                IABL_gw_sk1_701 == that.IABL_gw_sk1_701 &&
                IABL_gw_sk1_544 == that.IABL_gw_sk1_544 &&
                IABL_gw_sk1_751 == that.IABL_gw_sk1_751 &&
                IABL_gw_sk2_751 == that.IABL_gw_sk2_751 &&
                IPABL_gw_sk1_bf_ac_751 == that.IPABL_gw_sk1_bf_ac_751 &&
                IPABL_gw_sk1_cf_ac_751 == that.IPABL_gw_sk1_cf_ac_751 &&
                IPABL_gw_sk1_bf_dc_751 == that.IPABL_gw_sk1_bf_dc_751 &&
                IPABL_gw_sk1_cf_dc_751 == that.IPABL_gw_sk1_cf_dc_751 &&
                IPABL_gw_sk2_bf_ac_751 == that.IPABL_gw_sk2_bf_ac_751 &&
                IPABL_gw_sk2_cf_ac_751 == that.IPABL_gw_sk2_cf_ac_751 &&
                IPABL_gw_sk2_bf_dc_751 == that.IPABL_gw_sk2_bf_dc_751 &&
                IPABL_gw_sk2_cf_dc_751 == that.IPABL_gw_sk2_cf_dc_751 &&
                IABL_gw_reserve1 == that.IABL_gw_reserve1 &&
                IABL_gw_reserve2 == that.IABL_gw_reserve2 &&
                IABL_gw_reserve3 == that.IABL_gw_reserve3 &&
                IABL_gw_reserve4 == that.IABL_gw_reserve4 &&
                IBER_gw_ib_701 == that.IBER_gw_ib_701 &&
                IBER_gw_ib_544 == that.IBER_gw_ib_544 &&
                 IBER_gw_ib_544_ausg == that.IBER_gw_ib_544_ausg &&
                IBER_gw_reserve1 == that.IBER_gw_reserve1 &&
                IBER_gw_reserve2 == that.IBER_gw_reserve2 &&
                IBER_gw_reserve3 == that.IBER_gw_reserve3 &&
                IBER_gw_reserve4 == that.IBER_gw_reserve4 &&
                UA_gw_701 == that.UA_gw_701 &&
                UA_gw_544_ac == that.UA_gw_544_ac &&
                UA_gw_544_dc == that.UA_gw_544_dc &&
                UA_gw_544_upeak == that.UA_gw_544_upeak &&
                UA_gw_544_u0_ac == that.UA_gw_544_u0_ac &&
                UA_gw_reserve1 == that.UA_gw_reserve1 &&
                UA_gw_reserve2 == that.UA_gw_reserve2 &&
                UA_gw_reserve3 == that.UA_gw_reserve3 &&
                RCD_gw_iausl == that.RCD_gw_iausl &&
                RCD_gw_tausl_1I == that.RCD_gw_tausl_1I &&
                RCD_gw_tausl_5I == that.RCD_gw_tausl_5I &&
                RCD_gw_tausl_1_2I == that.RCD_gw_tausl_1_2I &&
                RCD_gw_u_ber == that.RCD_gw_u_ber &&
                RCD_gw_reserve1 == that.RCD_gw_reserve1 &&
                RCD_gw_reserve2 == that.RCD_gw_reserve2 &&
                RCD_gw_reserve3 == that.RCD_gw_reserve3 &&
                RCD_gw_reserve4 == that.RCD_gw_reserve4 &&
                KABEL_gw_leit_laenge == that.KABEL_gw_leit_laenge &&
                KABEL_gw_leit_quersch == that.KABEL_gw_leit_quersch &&
                KABEL_gw_anz_leiter == that.KABEL_gw_anz_leiter &&
                KABEL_gw_r_leit == that.KABEL_gw_r_leit &&
                KABEL_gw_reserve1 == that.KABEL_gw_reserve1 &&
                KABEL_gw_reserve2 == that.KABEL_gw_reserve2 &&
                KABEL_gw_reserve3 == that.KABEL_gw_reserve3 &&
                KABEL_gw_reserve4 == that.KABEL_gw_reserve4 &&
                GW_Testzeit_rsl == that.GW_Testzeit_rsl &&
                GW_Testzeit_riso == that.GW_Testzeit_riso &&
                GW_Testzeit_iabl == that.GW_Testzeit_iabl &&
                GW_Testzeit_pabl == that.GW_Testzeit_pabl &&
                GW_Testzeit_iber == that.GW_Testzeit_iber &&
                GW_Testzeit_iber_ausg == that.GW_Testzeit_iber_ausg &&
                GW_Testzeit_funkt == that.GW_Testzeit_funkt &&
                GW_Testzeit_pelv == that.GW_Testzeit_pelv &&
                GW_Testzeit_u_schw == that.GW_Testzeit_u_schw &&
                GW_Testzeit_prcd == that.GW_Testzeit_prcd &&
                GW_Testzeit_kabel == that.GW_Testzeit_kabel &&
                GW_Testzeit_umpolung == that.GW_Testzeit_umpolung &&
                GW_Testzeit_reserve1 == that.GW_Testzeit_reserve1 &&
                GW_Testzeit_reserve2 == that.GW_Testzeit_reserve2 &&
                GW_Testzeit_reserve3 == that.GW_Testzeit_reserve3 &&
                GW_Testzeit_reserve4 == that.GW_Testzeit_reserve4 &&
                Ev_gw_Imax_AC == that.Ev_gw_Imax_AC &&
                GW_Testzeit_EV == that.GW_Testzeit_EV &&
                RCD_gw_iausl_DC == that.RCD_gw_iausl_DC &&
                RCD_gw_uber_DC == that.RCD_gw_uber_DC &&
                RCD_gw_tausl_1_2I_DC == that.RCD_gw_tausl_1_2I_DC &&
                RCD_gw_tausl_1I_DC == that.RCD_gw_tausl_1I_DC &&
                RCD_gw_tausl_5I_DC == that.RCD_gw_tausl_5I_DC &&

                Ev_gw_ErrorModeEDisconTime == that.Ev_gw_ErrorModeEDisconTime &&
                Ev_gw_ErrorPeOpenDisconTime == that.Ev_gw_ErrorPeOpenDisconTime &&
                Ev_gw_ErrorDiShDisconTime == that.Ev_gw_ErrorDiShDisconTime &&
                Ev_gw_MinTimeModeA == that.Ev_gw_MinTimeModeA &&
                Ev_gw_MinTimeModeB == that.Ev_gw_MinTimeModeB &&
                Ev_gw_MinTimeAfterFailure == that.Ev_gw_MinTimeAfterFailure &&

                Ev_gw_Imax_AC_Mains_Plug == that.Ev_gw_Imax_AC_Mains_Plug &&
                Ev_gw_Imax_AC_Car_Plug == that.Ev_gw_Imax_AC_Car_Plug &&

                Hash == that.Hash;
        }

        /// <summary>
        /// An empty string means "not computed yet". InitFromCurrentSetting resets it to empty.
        /// </summary>
        private string fCurrentHash = "";
        /// <summary>
        /// Incremented each time CurrentHash actually computes a new value, not on cached reads.
        /// </summary>
        private int hashCounter = 0;
        /// <summary>
        /// Snapshot of column values used by IsEqual. It is built on first need by BuildCache and
        /// dropped by InitFromCurrentSetting.
        /// </summary>
        private Dictionary<string, object> PersistentObjectCache = null;
        /// <summary>
        /// Returns Version, then "MD5", then 32 lowercase hex digits of an MD5 over all persisted
        /// columns except the key and Hash. With Version "V1", the result is 37 characters long.
        /// </summary>
        public string CurrentHash
        {
            get
            {
                // The hash is computed once and reused until InitFromCurrentSetting. Setting properties,
                // calling fromRow or RoundDoubleValues afterwards does not change the value
                // returned here.
                if (!fCurrentHash.Equals("")) return fCurrentHash;

                string hash = "";

                using (MD5 md5T = MD5.Create())
                {
                    hash = ThresholdList.Version;

                    StringBuilder hashtext = new StringBuilder();
                    StringBuilder sb = new StringBuilder();

                    // Properties are sorted by name, so the hash does not depend on declaration or
                    // reflection order. Renaming or adding a DbColumn property changes the hash of
                    // every list.
                    IEnumerable<PropertyInfo> orderedProperties = GetPersistentType(GetType()).DbColumns.Keys.OrderBy(x => x.Name);

                    foreach (PropertyInfo pinf in orderedProperties)
                    {
                        // The key and Hash are skipped, because the hash must not depend on where
                        // a row is stored or on its own previous value.
                        if (pinf.Name != "Grenzwerte_Index" && pinf.Name != "Hash")
                        {
                            var value = PersistentObject.GetValue(this, pinf.Name);
                            // Uses ToString with the current culture. A double such as 0.5 can
                            // therefore produce "0.5" or "0,5", and the hash depends on the
                            // culture of the process.
                            if (value != null)
                            {
                                hashtext.Append(value.ToString());
                            }
                            else
                            {
                                // The marker keeps a null apart from a value whose text is empty.
                                hashtext.Append("#NULL#");
                            }
                            // The separator keeps neighbouring values from merging. Without it, 1
                            // then 23 and 12 then 3 would both give "123"; with it they give
                            // "1;23;" and "12;3;".
                            hashtext.Append(";");
                        }
                    }

                    // MD5 yields 16 bytes over the UTF-8 text built above.
                    byte[] hashstuff = md5T.ComputeHash(Encoding.UTF8.GetBytes(hashtext.ToString()));

                    foreach (byte b in hashstuff)
                    {
                        // Each byte becomes two lowercase hex digits, so 16 bytes give 32
                        // characters.
                        sb.Append(b.ToString("x2"));
                    }

                    hash = hash + "MD5" + sb.ToString();
                }

                // Caches the result so that later reads skip the reflection and hashing.
                fCurrentHash = hash;
                hashCounter++;

                return hash;
            }
        }

        /// <summary>
        /// Stores the given string as Hash instead of the computed one and saves with depth 0. This
        /// is useful for fixed names such as the "DEFAULT" value that GetEqual_fast checks for.
        /// </summary>
        public void Save(string forceHash)
        {
            if(this.DataManager == null)
            {
                this.DataManager = DataManager.GetInstance("app");
            }

            // The forced hash replaces any earlier Hash, and CurrentHash is not consulted.
            this.Hash = forceHash;

            base.Save(0);
        }

        /// <summary>
        /// Falls back to the "app" data manager when none is set, so lists created by the
        /// parameterless constructor can still be saved.
        /// </summary>
        public override void Save(int depth)
        {
            if (this.DataManager == null)
            {
                this.DataManager = DataManager.GetInstance("app");
            }

            // Stores the cached hash. Values changed after the first CurrentHash read are saved,
            // but the stored Hash still reflects the earlier values.
            this.Hash = CurrentHash;

            base.Save(depth);
        }

        /// <summary>
        /// Pushes this list's values into each of the ten threshold and timing singletons, which
        /// then hold them for the measurements that use them.
        /// </summary>
        public void Activate()
        {
            IABLThreshold.Instance.LoadFrom(this);
            IBERThreshold.Instance.LoadFrom(this);
            KabelThreshold.Instance.LoadFrom(this);
            PRCDThreshold.Instance.LoadFrom(this);
            RISOThreshold.Instance.LoadFrom(this);
            RPEThreshold.Instance.LoadFrom(this);
            UAThreshold.Instance.LoadFrom(this);
            Timings.Instance.LoadFrom(this);
            PRCDDCThreshold.Instance.LoadFrom(this);
            EVThreshold.Instance.LoadFrom(this);
        }

        /// <summary>
        /// The reverse of Activate. Each singleton writes its current values into this list.
        /// </summary>
        public void InitFromCurrentSetting()
        {
            IABLThreshold.Instance.SaveTo(this);
            IBERThreshold.Instance.SaveTo(this);
            KabelThreshold.Instance.SaveTo(this);
            PRCDThreshold.Instance.SaveTo(this);
            RISOThreshold.Instance.SaveTo(this);
            RPEThreshold.Instance.SaveTo(this);
            UAThreshold.Instance.SaveTo(this);
            Timings.Instance.SaveTo(this);
            PRCDDCThreshold.Instance.SaveTo(this);
            EVThreshold.Instance.SaveTo(this);
            // Clearing both caches after the copy lets the next CurrentHash and IsEqual see the
            // new values. Without this, the old hash and snapshot would remain.
            fCurrentHash = "";
            PersistentObjectCache = null;
        }

        /// <summary>
        /// Delete is overridden with an empty body, so calling it leaves the row and the object
        /// untouched.
        /// </summary>
        public override void Delete()
        {
            // Never Ever Never Never Delete this, just forget it!
            // Grenzwert could be used by finished testrun!
        }

        #region ITemlatable

        /// <summary>
        /// The template name is the stored Hash, so renaming a template changes its Hash column.
        /// </summary>
        public string Name
        {
            get { return this.Hash; }
            set { this.Hash = value; }
        }

        /// <summary>
        /// True only when this object's data manager is the same as Telveren.Globals.UserManager,
        /// compared with ==.
        /// </summary>
        public bool IsTemplate
        {
            get { return this.DataManager == Telveren.Globals.UserManager; }
        }

        /// <summary>
        /// Every list is reported as displayable.
        /// </summary>
        public bool Display
        {
            get { return true; }
        }

        /// <summary>
        /// Fills the cache only once. Later calls keep the old snapshot until
        /// InitFromCurrentSetting sets it back to null.
        /// </summary>
        private void BuildCache()
        {
            if (PersistentObjectCache == null)
            {
                PersistentObjectCache = new Dictionary<string, object>();
                var thisType = this.GetType(); // The Type of the Template
                foreach (PropertyInfo pinf in GetPersistentType(thisType).DbColumns.Keys)
                {
                    if (pinf.Name != "Grenzwerte_Index" && pinf.Name != "Hash")
                    {
                        // A boxed double? with a value becomes a plain double, and a missing value
                        // becomes null. That is why IsEqual can test for typeof(double).
                        PersistentObjectCache[pinf.Name] = pinf.GetValue(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// Compares in three stages, each run only while the previous one still says equal: hashes,
        /// then column values, then references. Passing anything that is not a ThresholdList throws
        /// InvalidCastException at the cast.
        /// </summary>
        public bool IsEqual(ITemplateable otherTemplate)
        {
            var thisType = this.GetType(); // The Type of the Template
            var other = (ThresholdList)otherTemplate;
            // Both hashes are computed and cached here if needed. Lists whose hashes differ are
            // rejected without any column check.
            bool isEqual = CurrentHash == other.CurrentHash;
            if (isEqual)
            {
                // Each cache is filled once with the column values at that moment and kept until
                // InitFromCurrentSetting. Other property changes are not seen by further comparisons.
                BuildCache();
                other.BuildCache();
                // Do a ColumnCheck
                foreach (PropertyInfo pinf in GetPersistentType(thisType).DbColumns.Keys)
                {
                    if (pinf.Name != "Grenzwerte_Index" && pinf.Name != "Hash")
                    {
                        // Both caches hold the same keys, because both come from the DbColumns of
                        // ThresholdList with the same two names skipped.
                        var otherValue = other.PersistentObjectCache[pinf.Name];
                        var thisValue = PersistentObjectCache[pinf.Name];

                        // A value on one side and null on the other ends the comparison as
                        // unequal.
                        if ((otherValue == null && thisValue != null) || (otherValue != null && thisValue == null))
                        {
                            isEqual = false;
                            break;
                        }

                        if (otherValue != null && thisValue != null)
                        {
                            // Double columns are compared against Constants.Tolerance instead of
                            // exactly, so small rounding differences can still count as equal.
                            if (otherValue.GetType() == thisValue.GetType() && otherValue.GetType() == typeof(double))
                            {
                                if ((double)otherValue - (double)thisValue > Constants.Tolerance)
                                {
                                    isEqual = false;
                                    break;
                                }
                            }
                            else if (otherValue.GetType() == thisValue.GetType() && otherValue.GetType() == typeof(float))
                            {
                                if ((float)otherValue - (float)thisValue > Constants.Tolerance)
                                {
                                    isEqual = false;
                                    break;
                                }
                            }
                            else if (otherValue.ToString() != thisValue.ToString())
                            {
                                // Non-floating values such as the long test times are compared by
                                // their ToString text. For example, 5 and 5 match, while 5 and 0
                                // do not.
                                isEqual = false;
                                break;
                            }
                        }
                    }

                }
            }
            // References are checked only after the hashes and columns match.
            if (isEqual)
            {
                // Do a ReferenceCheck
                foreach (PropertyInfo pinf in GetPersistentType(thisType).DbReferences.Keys)
                {
                    DbReference reference = Types[thisType].DbReferences[pinf];

                    object otherValue = pinf.GetValue(other, null);
                    object thisValue = pinf.GetValue(this, null);
                    // A reference set on one side only makes the lists unequal.
                    if ((otherValue == null && thisValue != null) || (otherValue != null && thisValue == null))
                    {
                        isEqual = false;
                        break;
                    }
                    else if (otherValue != null && otherValue.GetType().GetInterfaces().Contains(typeof(ITemplateable)))
                    {
                        // A templateable reference is compared recursively through its own
                        // IsEqual.
                        if (!((ITemplateable)otherValue).IsEqual((ITemplateable)thisValue))
                        {
                            isEqual = false;
                            break;
                        }
                    }
                    else if (otherValue != null)
                    {
                        // A reference that names its data manager must be the identical object,
                        // compared with the reference operator.
                        if (!String.IsNullOrEmpty(reference.DataManager))
                        {
                            if (otherValue != thisValue)
                            {
                                isEqual = false;
                                break;
                            }
                        }
                        else
                        {
                            throw new NotImplementedException();
                        }
                    }
                }
            }
            if (isEqual)
            {
                // Do a ListCheck
                foreach (PropertyInfo pinf in GetPersistentType(thisType).DbLists.Keys)
                {
                    throw new NotImplementedException();
                }
            }
            return isEqual;
        }

        /// <summary>
        /// Only candidates sharing either hash are considered, and the first one that also passes
        /// IsEqual is returned. Null is returned when nothing matches, including for an empty list.
        /// </summary>
        public ThresholdList GetEqual(DataManager target, List<ThresholdList> list)
        {
            ThresholdList ret = null;
            // Reading l.CurrentHash computes and caches a hash on each candidate it reaches.
            foreach (ThresholdList t in list.Where(l => l.Hash == this.Hash || l.CurrentHash == this.CurrentHash))
            {
                if (IsEqual(t)) { ret = t; break; }
            }
            return ret;
        }

        /// <summary>
        /// Matches on hashes only, without the column-by-column IsEqual check, and returns the
        /// first hit or null.
        /// </summary>
        public ThresholdList GetEqual_fast(DataManager target, List<ThresholdList> list)
        {
            List<ThresholdList> ret = null;
            // Computed once up front so that each filter comparison reuses the cached value.
            string currenthashvalue = this.CurrentHash;
            // A list stored under the forced name "DEFAULT" is matched by computed content. Any
            // other list is matched by its stored Hash text.
            if (this.Hash != null && this.Hash.Equals("DEFAULT"))
                ret = list.Where(l => l.CurrentHash == currenthashvalue).ToList();
            else
                ret = list.Where(l => l.Hash.Equals(this.Hash)).ToList();

            // When several rows match, the first one in list order wins.
            if (ret.Count > 0)
                return ret[0];
            else
                return null;
        }

        /// <summary>
        /// Scans every ThresholdList of the target data manager. The first one that IsEqual accepts
        /// is returned, or null if none is.
        /// </summary>
        public ITemplateable GetEqual(DataManager target)
        {
            ThresholdList ret = null;
            // The cost grows with the table size, and each row gets its hash computed and cached
            // on first comparison.
            foreach (ThresholdList t in target.GetAll<ThresholdList>())
            {
                if (IsEqual(t)) { ret = t; break; }
            }
            return ret;
        }

        /// <summary>
        /// Builds a copy inside the target data manager, then returns an existing equal row there
        /// if one exists. Otherwise it saves and returns the new copy.
        /// </summary>
        public ITemplateable CopyTo(DataManager target)
        {
            var thisType = this.GetType(); // The Type of the Template
            // The new object belongs to the target data manager. When an equal row is found
            // further down, it is replaced by that row.
            var targetType = target.Create<ThresholdList>();
            foreach (PropertyInfo pinf in Types[thisType].DbColumns.Keys)
            {
                DbColumn column = Types[thisType].DbColumns[pinf];
                // Skips the generated key and read-only columns. Hash and all value columns are
                // copied as they are.
                if (column.IsPrimaryKey == false && column.IsGeneratedKey == false && column.ReadOnly == false)
                {
                    // Values are copied by reference through reflection. Boxed nullables and
                    // strings are immutable, so the two objects do not affect each other
                    // afterwards.
                    pinf.SetValue(targetType, pinf.GetValue(this, null), null);
                }
            }
            foreach (PropertyInfo pinf in Types[thisType].DbReferences.Keys)
            {
                DbReference reference = Types[thisType].DbReferences[pinf];
                // A reference that names its data manager is shared rather than copied.
                if (reference.DataManager != null)
                {
                    pinf.SetValue(targetType, pinf.GetValue(this, null), null);
                }
                else if (pinf.GetValue(this, null) == null)
                {
                    pinf.SetValue(targetType, null, null);
                }
                else if (pinf.PropertyType.GetInterfaces().Contains(typeof(ITemplateable)))
                {
                    // A templateable reference is copied into the target through its own CopyTo,
                    // which may itself reuse an equal row there.
                    pinf.SetValue(targetType, ((ITemplateable)pinf.GetValue(this, null)).CopyTo(target), null);
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
            foreach (PropertyInfo pinf in Types[typeof(TestRun)].DbLists.Keys)
            {
                throw new NotImplementedException();
            }

            // The lookup compares this source list with the rows of the target. The copied object
            // takes no part in the decision.
            ThresholdList same = (ThresholdList)this.GetEqual(target);
            if (same == null)
            {
                // There is no equal so write it into DB
                targetType.Save();
            }
            else
            {
                // The equal row found in the target is returned instead of the new copy.
                targetType = same;
            }

            return targetType;

        }

        /// <summary>
        /// Rounds every writable nullable double column to two decimals, for example 1.2345678 to
        /// 1.23. Call it before the first CurrentHash read if the hash is meant to cover the
        /// rounded values.
        /// </summary>
        public void RoundDoubleValues()
        {
            var thisType = this.GetType(); // The Type of the template

            foreach (PropertyInfo pinf in Types[thisType].DbColumns.Keys)
            {
                DbColumn column = Types[thisType].DbColumns[pinf];
                // The same column filter as CopyTo, so the key and read-only columns are not
                // rounded.
                if (column.IsPrimaryKey == false && column.IsGeneratedKey == false && column.ReadOnly == false)
                {
                    // Only double? columns are affected. The long? test times, Hash and the
                    // unmapped cable properties are left as they are.
                    if (pinf.PropertyType == typeof(double?))
                    {
                        double? value = (double?)pinf.GetValue(this, null);
                        if (value != null)
                        {
                            // Math.Round with two digits uses the default midpoint rule, which
                            // rounds halves to even. Null values are skipped above, so they stay
                            // null.
                            pinf.SetValue(this, Math.Round((double)value, 2), null);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
