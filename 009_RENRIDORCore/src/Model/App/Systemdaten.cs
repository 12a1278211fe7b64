/*
 * Holds the system version data as a persistent object, with nullable version numbers, a
 * BtecVersion string and five spare text fields, each exposed through a property marked DbColumn.
 * The static DatenbankVer property does not use the instance fields: it reads or writes the
 * Datenbankversion column directly with SQL through the "app" DataManager instance, so no object
 * has to be loaded first.
 */
namespace RENRIDOR.Core.Model.App
{
    using System;
	using Telveren.Core.Data;
    using static Telveren.Globals; using DataManager = Telveren.Core.Data.DataManager;

    /// <summary>
    /// The SQL in DatenbankVer hard-codes the same table name, so renaming the table here means
    /// changing those queries too.
    /// </summary>
    [DbTable(Name = "Systemdaten")]

    public class Systemdaten : PersistentObject
    {
        #region Fields (16)

        /// <summary>
        /// The version fields are int? so they can hold null; only DatenbankVer turns a null
        /// version into 0.
        /// </summary>
        private int? datenbankversion;

        private int? mindestVersionPc;

        private int? mindestVersionPruefgeraet;

        private int? aktuelleVersionPc;

        private string reserve1;

        private string reserve2;

        private string reserve3;

        private string reserve4;

        private string reserve5;

        private int? aktuelleVersionPruefgeraet;

        private int? userAngezeigteGuiVersion;

        private int? aktuelleVersionHardware;
        private int? anzahlBefehle;
        private int? aktuelleVersionPruefgeraetPlus;
        private int? mindestVersionPruefgeraetPlus;
        private string btecVersion;
        #endregion Fields

        #region Properties (16)

        [DbColumn]
        public int? Datenbankversion
        {
            get { return this.datenbankversion; }
            set { this.datenbankversion = value; }
        }

        [DbColumn]
        public int? MindestVersion_PC
        {
            get { return this.mindestVersionPc; }
            set { this.mindestVersionPc = value; }
        }

        [DbColumn]
        public int? MindestVersion_Pruefgeraet
        {
            get { return this.mindestVersionPruefgeraet; }
            set { this.mindestVersionPruefgeraet = value; }
        }

        [DbColumn]
        public int? AktuelleVersion_PC
        {
            get { return this.aktuelleVersionPc; }
            set { this.aktuelleVersionPc = value; }
        }

        [DbColumn]
        public string Reserver1
        {
            get { return this.reserve1; }
            set { this.reserve1 = value; }
        }

        [DbColumn]
        public string Reserve2
        {
            get { return this.reserve2; }
            set { this.reserve2 = value; }
        }

        [DbColumn]
        public string Reserve3
        {
            get { return this.reserve3; }
            set { this.reserve3 = value; }
        }

        [DbColumn]
        public string Reserver4
        {
            get { return this.reserve4; }
            set { this.reserve4 = value; }
        }

        [DbColumn]
        public string Reserver5
        {
            get { return this.reserve5; }
            set { this.reserve5 = value; }
        }

        [DbColumn]
        public int? AktuelleVersion_Pruefgeraet
        {
            get { return this.aktuelleVersionPruefgeraet; }
            set { this.aktuelleVersionPruefgeraet = value; }
        }

        [DbColumn]
        public int? UserAngezeigteGUIVersion
        {
            get { return this.userAngezeigteGuiVersion; }
            set { this.userAngezeigteGuiVersion = value; }
        }

        [DbColumn]
        public int? AktuelleVersion_Hardware
        {
            get { return this.aktuelleVersionHardware; }
            set { this.aktuelleVersionHardware = value; }
        }
        [DbColumn]
        public int? numberOfCommands
        {
            get { return anzahlBefehle; }
            set { anzahlBefehle = value; }
        }

        [DbColumn]
        public int? AktuelleVersion_PruefgeraetPlus
        {
            get { return aktuelleVersionPruefgeraetPlus; }
            set { aktuelleVersionPruefgeraetPlus = value; }
        }

        [DbColumn]
        public int? MindestVersion_PruefgeraetPlus
        {
            get { return mindestVersionPruefgeraetPlus; }
            set { mindestVersionPruefgeraetPlus = value; }
        }

        [DbColumn]
        public string BtecVersion
        {
            get { return btecVersion; }
            set { btecVersion = value; }
        }
        #endregion Properties

        /// <summary>
        /// Static, so every access runs a query against the table rather than reading a loaded
        /// instance.
        /// </summary>
        public static int DatenbankVer
        {
            get
            {
                // Stays 0 when the query returns no rows or a null row collection.
                int dbVer = 0;

                var dm = DataManager.GetInstance("app");
                // The query has no WHERE clause, so it returns every row of the table.
                var rows = dm.Db.Query("SELECT Datenbankversion FROM Systemdaten"). Rows;
                if ((rows != null) && (rows.Count > 0))
                {
                    // Each row overwrites dbVer, so the last row returned wins: rows holding 5 and
                    // then null give 0, while rows holding null and then 5 give 5.
                    foreach (System.Data.DataRow row in rows)
                    {
                        // The unboxing cast only succeeds if the column value is boxed as an int;
                        // any other numeric type throws InvalidCastException here.
                        var tmp = row.IsNull("Datenbankversion") ? (int?)null : (int?)row["Datenbankversion"];
                        if (tmp.HasValue)
                            dbVer = tmp.Value;
                        else
                            dbVer = 0;
                    }
                }

                return dbVer;
            }
            set
            {
                DataManager dm = DataManager.GetInstance("app");

                try
                {
                    // Without a WHERE clause this sets the version on every row; an int formats as
                    // digits, so 7 yields "UPDATE Systemdaten SET Datenbankversion = 7".
                    dm.Db.Query("UPDATE Systemdaten SET Datenbankversion = " + value.ToString());
                }
                catch (Exception ex)
                {
                    // The exception is logged and not rethrown, so the caller cannot tell that the
                    // write failed and a later read returns the old value.
                    Logger.LogException(ex);
                }
            }
        }

    }
}
