/*
 * Brings the SQLite schema of the application database up to date by adding, renaming and dropping
 * columns and by creating tables and triggers. UpdateToVersion maps one schema version number to
 * one step, and most steps are lists of CreateColumnIfNonExistent calls. That helper first asks
 * ColumnExists, which searches the table's CREATE statement in sqlite_master, and only then issues
 * ALTER TABLE ADD COLUMN, so most steps can run again on an already updated database.
 * CheckSpecialDatabaseFields uses CheckCorrectFieldType to find columns with a different declared
 * type, moves them aside under a time-stamped name and re-creates them, while UpdateToV18 renames
 * mixed-case columns to fixed _INT names before adding REAL ones. Most steps log failures through
 * Logger and carry on rather than throw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Telveren.Core.Data;
using static Telveren.Globals;
using Microsoft.Win32;
using RENRIDOR.Core.Model;

namespace RENRIDOR.App
{
    /// <summary>
    /// Holds no state of its own: every method works either on the IDatabase it is handed or on
    /// Program.AppDb, so the only thing its calls share is the schema of that database.
    /// </summary>
    public class AppDbUtil
    {
        /// <summary>
        /// Describes one column by its SQL type text, its name and whether it belongs to the
        /// primary key; CleanTable's parameter list is the only place that refers to it.
        /// </summary>
        public class Column
        {
            public string Type { get; set; }
            public string Name { get; set; }
            public bool IsPrimary { get; set; }

            /// <summary>
            /// isPrimary defaults to false, so a two-argument call describes an ordinary, non-key
            /// column.
            /// </summary>
            public Column(string type, string name, bool isPrimary = false)
            {
                this.Type = type;
                this.Name = name;
                this.IsPrimary = isPrimary;
            }
        }

        /// <summary>
        /// Applies the schema changes of exactly one version number. Apart from case 15, which
        /// falls into case 16, no case falls through, so moving a database several versions forward
        /// takes one call per intermediate number. Nearly every step goes through
        /// CreateColumnIfNonExistent and therefore does nothing for columns that already exist.
        /// </summary>
        public void UpdateToVersion(int i)
        {
            // Any number outside 0 to 18 matches no case and leaves the database untouched without
            // logging anything.
            switch (i)
            {
                #region V1...V17

                case 0: // Bleibt aus Einfachheit bestehen (erste Version ist 0 gewesen = leer)
                    break;

                // Like case 0, version 1 brings no schema change, but it must still be a valid
                // case so that stepping through the numbers runs without gaps.
                case 1:

                    break;

                // Adds the same twelve timing columns to Geraete here and to Ergebnisse further
                // down, so each timing name exists once on the device and once on the result, with
                // the table's prefix.
                case 2:
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_Zeit_rsl", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_Zeit_riso", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_Zeit_iabl", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_Zeit_pabl", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_Zeit_iber", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_Zeit_iberausg", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_Zeit_funkt", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_Zeit_pelv", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_Zeit_schw", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_Zeit_prcd", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_Zeit_kabel", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_Zeit_umpolung", "INT");

                    // The Pruefablauf columns use bigint, which SQLite gives INTEGER affinity, so
                    // they hold 64-bit integers. The name column is nvarchar(100), which gets TEXT
                    // affinity, and SQLite does not enforce the length.
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Pruefablauf", "bigint");
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Pruefablauf_Index", "bigint");
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Pruefablauf_ok", "bigint");
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Pruefablauf_getestet", "bigint");
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Pruefablauf_Name", "nvarchar(100)");
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Pruefung", "int");
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Softversion_Messgeraet", "nvarchar(50)");
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Landeskenner", "int");
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_SN_Messgerae", "nvarchar(50)");

                    // Mirrors the Geraete timing columns one to one, with the Ergebnisse_ prefix
                    // in place of Geraete_.
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Zeit_rsl", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Zeit_riso", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Zeit_iabl", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Zeit_pabl", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Zeit_iber", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Zeit_iberausg", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Zeit_funkt", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Zeit_pelv", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Zeit_schw", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Zeit_prcd", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Zeit_kabel", "INT");
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Zeit_umpolung", "INT");
                    break;

                case 3:
                    // A single INT column on Geraete. SQLite adds it with NULL in every existing
                    // row, because no default is given.
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "ThresholdListID", "INT");
                    break;

                case 4:
                    // TEXT gives this column TEXT affinity, so values written to it are stored as
                    // strings.
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Gebaeude", "TEXT");
                    break;

                case 5:
                    CreateColumnIfNonExistent(Program.AppDb, "Systemdaten", "AktuelleVersion_Hardware", "INT");
                    break;

                case 6:
                    // SQLite has no boolean storage class: a declared type of BOOL gets NUMERIC
                    // affinity, so true and false end up stored as 1 and 0.
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "AusserBetrieb", "BOOL");
                    break;

                case 7:
                    // All three columns are added in one step. Because each call checks
                    // separately, a database that already has some of them gets only the missing
                    // ones.
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_Typ", "nvarchar(50)");
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_Modell", "nvarchar(50)");
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_Private_Anschaffung", "BOOL");
                    break;
                case 8:
                    // nvarchar(50) contains "CHAR", so SQLite gives it TEXT affinity and ignores
                    // the 50.
                    CreateColumnIfNonExistent(Program.AppDb, "Kunden", "Kunden_Nummer", "nvarchar(50)");
                    break;

                case 9:
                    // UpdateToV12 may add this same column too. Since CreateColumnIfNonExistent
                    // checks first, whichever step runs later simply finds it present.
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_RCD_count", "real");
                    break;

                case 10:
                    // UpdateToV12 may add this column as well; running both steps leaves a single
                    // column.
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_RCD_rcd_status2", "INTEGER");
                    break;

                case 11:
                    // The template id is declared REAL, so SQLite gives it floating-point affinity
                    // rather than integer affinity.
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_Vorlagen_ID", "REAL");
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_VorlButtZeile1", "nvarchar(50)");
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_VorlButtZeile2", "nvarchar(50)");
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_VorlButtZeile3", "nvarchar(50)");
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_VorlButtZeile4", "nvarchar(50)");
                    CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_Vorlagen_Farbe", "nvarchar(50)");
                    break;

                case 12:
                    // Version 12 has its own method because it also creates a table and triggers
                    // and adds columns only under a column-count condition.
                    UpdateToV12();
                    break;

                case 13:
                    // Adds columns to four tables, then creates a link table. The column additions
                    // are idempotent and the CREATE TABLE is guarded below.
                    CreateColumnIfNonExistent(Program.AppDb, "Kunden", "Kunden_cloud_id", "INTEGER");

                    CreateColumnIfNonExistent(Program.AppDb, "Pruefung", "Aenderungsdatum", "datetime");

                    CreateColumnIfNonExistent(Program.AppDb, "Systemdaten", "numberOfCommands", "INTEGER");
                    CreateColumnIfNonExistent(Program.AppDb, "Systemdaten", "AktuelleVersion_PruefgeraetPlus", "INTEGER");
                    CreateColumnIfNonExistent(Program.AppDb, "Systemdaten", "MindestVersion_PruefgeraetPlus", "INTEGER");
                    CreateColumnIfNonExistent(Program.AppDb, "Systemdaten", "BtecVersion", "nvarchar(100)");
                    // The empty catch swallows the error raised when Pruefung2Questions already
                    // exists, so running this step a second time still reaches break.
                    try
                    {
                        // The composite primary key allows each pairing of PruefungId and
                        // QuestionId only once, while one Pruefung can link many questions and one
                        // question can link many Pruefung rows.
                        Program.AppDb.Query(
                            "CREATE TABLE Pruefung2Questions (`PruefungId` INTEGER,`QuestionId`  INTEGER, PRIMARY KEY (`PruefungId`, `QuestionId`))");
                    }
                    catch { }
                    break;

                case 14:
                    // CheckSpecialDatabaseFields later checks that this column really is declared
                    // datetime and re-creates it when it is not.
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Aenderungsdatum", "datetime");
                    break;

                case 15: // Case 15 wurde für ein Problem mit Firmware 3.0 eingeführt (es verwendet fälschlicherweise V16)
                case 16:
                    // UpdateToV16 consists only of existence-checked column additions, so reaching
                    // it through both 15 and 16 leaves the same schema as reaching it once.
                    UpdateToV16();
                    break;
                case 17:
                    // Two REAL columns for DC values sit next to the older RCD result columns.
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_RCD_count_DC", "REAL");
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_RCD_mw_irms_DC", "REAL");
                    break;
                    #endregion V1...V17

                case 18:
                    // Version 18 renames and re-creates columns whose type changed, so it has its
                    // own method instead of a plain list of additions.
                    UpdateToV18();
                    break;
            }
        }

        /// <summary>
        /// Decides whether the stored CREATE TABLE text declares columnName with columnType. It
        /// cuts the SQL at commas, cleans each piece of quotes, newlines, tabs and parentheses, and
        /// accepts only a piece whose first word is exactly the column name and whose later words
        /// include the type, ignoring case. Example: the piece "\n\t\"Aenderungsdatum\" datetime"
        /// becomes "Aenderungsdatum datetime", which returns true for type "datetime". Exceptions,
        /// for instance from the schema query, reach the caller.
        /// </summary>
        public bool CheckCorrectFieldType(IDatabase db, string tableName, string columnName, string columnType,
            StringComparison stringComparison = StringComparison.InvariantCultureIgnoreCase)
        {
            // Datenbanktabelle SQL-Schema auslesen und in Array überführen
            string value = (string)db.GetValueByQuery("SELECT sql FROM sqlite_master WHERE name='" + tableName.Replace("'", "''") + "';");
            // Each comma-separated piece holds roughly one column definition. The first piece also
            // carries the "CREATE TABLE name (" prefix, and the last piece ends with the closing
            // parenthesis of the table.
            string[] splittedSQL = value.Split(',');

            // Abgleich mit SQL-Schema aus übergebender Anwendung
            string datetime = columnType.ToLower();
            // The method returns as soon as one piece matches, so later duplicate definitions are
            // never looked at.
            foreach (string s in splittedSQL)
            {
                // Contains here is ordinal and also matches substrings, so a piece for a renamed
                // column such as Aenderungsdatum_X passes this test too; the exact first-word test
                // below filters it out.
                if (s.Contains(columnName))
                {
                    // Tabs become spaces so that the later split on ' ' separates a tab-separated
                    // name and type, for example "\tGW_Testzeit_EV\tINTEGER" becomes "
                    // GW_Testzeit_EV INTEGER".
                    string singleLayeredS = s.Replace('\t', ' ');
                    // Removes the spaces that follow the comma in "a INT, b INT", so the piece
                    // starts with the name.
                    if (singleLayeredS.StartsWith(" "))
                        singleLayeredS = singleLayeredS.TrimStart(); // Unnötige Leerzeichen aus split entfernen
                    // Trim removes single quotes only at the two ends of the piece, not inside it.
                    if (singleLayeredS.Contains('\''))
                        singleLayeredS = singleLayeredS.Trim('\'');
                    // A piece that starts on a new line in the stored SQL loses that leading
                    // newline here, but any space that came from a tab is still in front of the
                    // name.
                    if (singleLayeredS.Contains('\n'))
                        singleLayeredS = singleLayeredS.Trim('\n');
                    // Unlike the Trim calls, the regex removes every double quote anywhere in the
                    // piece, so a quoted name such as "\"X\" INT" becomes "X INT".
                    if (singleLayeredS.Contains('"'))
                        singleLayeredS = Regex.Replace(singleLayeredS, "\"", string.Empty);
                    // Trimming parentheses from the ends removes the table's closing parenthesis
                    // from the last definition, so "X datetime)" becomes "X datetime".
                    if (singleLayeredS.Contains('('))
                        singleLayeredS = singleLayeredS.Trim('(');
                    if (singleLayeredS.Contains(')'))
                        singleLayeredS = singleLayeredS.Trim(')');
                    // This second pass is needed because of the earlier order of steps: "\n\tX
                    // INT" turns into "\n X INT" after the tab replacement, and into " X INT" once
                    // the newline is trimmed.
                    if (singleLayeredS.StartsWith(" "))
                        singleLayeredS = singleLayeredS.TrimStart(); // Unnötige Leerzeichen aus split entfernen
                    // The split is on single spaces only, so two spaces in a row produce an empty
                    // token. An empty token never equals a non-empty type name.
                    var splitted = singleLayeredS.Split(' ');
                    
                    // string.Equals is ordinal and case-sensitive here, so "aenderungsdatum" does
                    // not count as the name "Aenderungsdatum", and neither does a renamed column
                    // whose name only starts with it.
                    if (splitted[0].Equals(columnName)) // darf nur der Spaltenname selbst sein
                    {
                        // Every token is tested, including the name itself, so the type may stand
                        // anywhere after the name: "X INTEGER NOT NULL" matches INTEGER, and so
                        // does "X NOT NULL INTEGER".
                        foreach (string i in splitted)
                        {
                            // Both sides are lowercased before comparing, so a stored "DATETIME"
                            // matches a requested "datetime".
                            if (i.ToLower().Equals(datetime))
                                return true;
                        }
                    }
                }
            }
            // Reached only when no piece matched. Logging the database name, the requested column
            // and type, and the whole schema text lets a failed match be traced without opening
            // the file.
            Logger.Debug("Datenbank CheckCorrectFieldType ist fehlgeschlagen.");
            Logger.Debug("DB: " + db.Connection.Database);
            Logger.Debug("ColumnName: " + columnName);
            Logger.Debug("ColumnType: " + columnType);
            Logger.Debug("SQL-Schema: " + value);
            return false;
        }

        /// <summary>
        /// Checks four columns with fixed names and types. Each one that is declared differently,
        /// or missing, is renamed to name_timestamp and re-created with the expected type. Returns
        /// true if any check found a mismatch or any step threw, otherwise false. Data stays only
        /// in the renamed column; nothing is copied into the new one.
        /// </summary>
        public bool CheckSpecialDatabaseFields()
        {
            bool changes = false;
            // The parts are joined without zero padding: with month 3, day 7, hour 9, minute 5 and
            // second 2 the suffix is the year's digits followed by "37_952". It is built once, so
            // every column renamed in one run gets the same suffix.
            var timestampString = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString() +
                                  DateTime.Now.Day.ToString() + "_" + DateTime.Now.Hour.ToString() +
                                  DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString();
            // Each of the four checks has its own try block, so a failure on one table does not
            // stop the checks on the other tables.
            try
            {               
                // A missing column gives false just like a column of the wrong type, so both cases
                // take the rename-and-create path.
                if (!CheckCorrectFieldType(Program.AppDb, "Ergebnisse", "Aenderungsdatum", "datetime", StringComparison.InvariantCulture))
                {
                    try
                    {
                        // If the rename fails, for example because the column does not exist, the
                        // error is logged and the flow goes on to creation. The same suffix
                        // applied twice in the same second would collide with the earlier name and
                        // make this rename fail.
                        Program.AppDb.Query("ALTER TABLE Ergebnisse RENAME COLUMN Aenderungsdatum to Aenderungsdatum_" + timestampString + ";");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                        // A failed rename still counts as a change, so the caller learns that the
                        // schema was touched or at least attempted.
                        changes = true;
                    }
                    // Must run after the rename. Before it, ColumnExists, which ignores case,
                    // would still find the old column and skip adding the new one.
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Aenderungsdatum", "datetime");
                    changes = true;
                }
            }
            catch (Exception e)
            {
                // This outer catch covers failures inside CheckCorrectFieldType, such as a failing
                // schema query, and also reports them as a change.
                Logger.LogException(e);
                changes = true;
            }
            try
            {
                // Ergebnisse_GW_Testzeit_EV must be declared INTEGER. Otherwise it is moved to
                // Ergebnisse_GW_Testzeit_EV_suffix and a new INTEGER column is added.
                if (!CheckCorrectFieldType(Program.AppDb, "Ergebnisse", "Ergebnisse_GW_Testzeit_EV", "INTEGER", StringComparison.InvariantCulture)) // migration
                {
                    try
                    {
                        Program.AppDb.Query("ALTER TABLE Ergebnisse RENAME COLUMN Ergebnisse_GW_Testzeit_EV to Ergebnisse_GW_Testzeit_EV_" + timestampString + ";");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                        changes = true;
                    }
                    CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_GW_Testzeit_EV", "INTEGER");
                    changes = true;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                changes = true;
            }
            try
            {
                // The same check for the limit table: GW_Testzeit_EV in Grenzwerte must be
                // INTEGER, matching the type UpdateToV12 uses when it first adds the column.
                if (!CheckCorrectFieldType(Program.AppDb, "Grenzwerte", "GW_Testzeit_EV", "INTEGER", StringComparison.InvariantCulture)) // migration
                {
                    try
                    {
                        Program.AppDb.Query("ALTER TABLE Grenzwerte RENAME COLUMN GW_Testzeit_EV to GW_Testzeit_EV_" + timestampString + ";");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                        changes = true;
                    }
                    CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "GW_Testzeit_EV", "INTEGER");
                    changes = true;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                changes = true;
            }
            try
            {
                // Pruefung's Aenderungsdatum must be datetime. UpdateToV12 and case 13 both add
                // it, so this check catches a copy that came from elsewhere with another type.
                if (!CheckCorrectFieldType(Program.AppDb, "Pruefung", "Aenderungsdatum", "datetime", StringComparison.InvariantCulture))
                {
                    try
                    {
                        Program.AppDb.Query("ALTER TABLE Pruefung RENAME COLUMN Aenderungsdatum to Aenderungsdatum_" + timestampString + ";");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                        changes = true;
                    }
                    CreateColumnIfNonExistent(Program.AppDb, "Pruefung", "Aenderungsdatum", "datetime");
                    changes = true;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                changes = true;
            }
            // True when at least one of the four blocks renamed, re-created or failed; false only
            // when all four columns already had the expected type.
            return changes;
        }

        private void CleanTable(IDatabase db, string table, List<Column> standingColumns)
        {
            db.ExecuteStatement("BEGIN TRANSACTION");
            db.ExecuteStatement("COMMIT");
        }

        public void UpdateToV1()
        {
        }

        public void UpdateToV2()
        {
        }

        /// <summary>
        /// Answers from the table's stored CREATE statement instead of querying the table. It
        /// reports true when the name appears either wrapped in backticks or with a space on both
        /// sides. The default comparison ignores case, matching how SQLite treats column names.
        /// Passing InvariantCulture makes the check case-sensitive, which UpdateToV18 relies on to
        /// tell mixed-case names apart.
        /// </summary>
        public bool ColumnExists(IDatabase db, string tableName, string columnName, StringComparison stringComparison = StringComparison.InvariantCultureIgnoreCase)
        {
            try
            {
                // Doubling each single quote keeps a table name that contains an apostrophe inside
                // the SQL string literal.
                var sql = (string)db.GetValueByQuery("SELECT sql FROM sqlite_master WHERE name='" + tableName.Replace("'", "''") + "';");
                // Example: "`Kunden_Nummer` nvarchar(50)" matches the backtick pattern, and ",
                // Kunden_Nummer nvarchar(50)" matches the space pattern. A name that is directly
                // followed by a comma, a parenthesis or a newline, without backticks, matches
                // neither.
                return (sql.IndexOf("`" + columnName + "`", stringComparison) != -1 || sql.IndexOf(" " + columnName + " ", stringComparison) != -1);
            }
            catch(Exception e)
            {
                // Any exception counts as "does not exist". CreateColumnIfNonExistent then tries
                // ADD COLUMN anyway, and that attempt logs its own error if it fails.
                Logger.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Adds a column only when ColumnExists, with its default case-insensitive comparison, does
        /// not find it. So asking for "aenderungsdatum" on a table that has "Aenderungsdatum" adds
        /// nothing. Errors are logged and never thrown, which lets a long list of calls continue
        /// past one failure.
        /// </summary>
        public void CreateColumnIfNonExistent(IDatabase db, string tableName, string columnName, string type)
        {
            if (!ColumnExists(db, tableName, columnName))
            {
                try
                {
                    // tableName, columnName and type are inserted into the statement text as they
                    // are. The type text becomes SQLite's declared type: "bigint" gets INTEGER
                    // affinity, "nvarchar(50)" gets TEXT, "REAL" gets REAL, and "BOOL" or
                    // "datetime" get NUMERIC.
                    db.ExecuteStatement("ALTER TABLE " + tableName + " ADD COLUMN " + columnName + " " + type);
                }
                catch(Exception e)
                {
                    // Callers cannot tell from here whether the column was added; only the log
                    // records a failure.
                    Logger.LogException(e);
                }
            }
        }

        /// <summary>
        /// Counterpart of CreateColumnIfNonExistent: the column is dropped only when ColumnExists
        /// finds it, ignoring case, and a failure is only logged.
        /// </summary>
        public void DeleteColumnIfExists(IDatabase db, string tableName, string columnName)
        {
            if (ColumnExists(db, tableName, columnName))
            {
                try
                {
                    // Dropping a column removes its data from every row. UpdateToV18 uses this to
                    // clear away old _INT columns before renaming into those names.
                    db.ExecuteStatement("ALTER TABLE " + tableName + " DROP COLUMN " + columnName);
                }
                catch(Exception e)
                {
                    Logger.LogException(e);
                }
            }
        }

        public static void Validate()
        {
        }

        /// <summary>
        /// Adds one column to Ergebnisse for each property mapped in the persistence metadata of
        /// TestResult, with the SQL type chosen from the property's .NET type. It does not check
        /// for existing columns: ADD COLUMN is tried for every property, and the error for a column
        /// that already exists is caught and logged. As a result only missing columns are actually
        /// added.
        /// </summary>
        public void RepairAppDb()
        {
            try
            {
                // The DbColumns dictionary maps each mapped property to its column settings, which
                // supply the name used below.
                var repairInfo = PersistentObject.GetPersistentType(typeof(TestResult));
                foreach (var property in repairInfo.DbColumns.Keys)
                {
                    var column = repairInfo.DbColumns[property];
                    // An empty or null column name in the mapping falls back to the property's own
                    // name.
                    var colname = string.IsNullOrEmpty(column.Name) ? property.Name : column.Name;
                    try {
                        // Nullable numeric types become nullable columns, so existing rows receive
                        // NULL in the new column.
                        if(property.PropertyType == typeof(double?))
                        {
                            Program.AppDb.ExecuteStatement("ALTER TABLE Ergebnisse ADD COLUMN " + colname + " REAL NULL");
                        }
                        else if(property.PropertyType == typeof(long?))
                        {
                            Program.AppDb.ExecuteStatement("ALTER TABLE Ergebnisse ADD COLUMN " + colname + " BIGINT NULL");
                        }
                        else if(property.PropertyType == typeof(int?))
                        {
                            Program.AppDb.ExecuteStatement("ALTER TABLE Ergebnisse ADD COLUMN " + colname + " INT NULL");
                        }
                        else if(property.PropertyType == typeof(long))
                        {
                            // SQLite rejects ADD COLUMN with NOT NULL unless a non-null default is
                            // given, so the non-nullable long and int properties use DEFAULT 0,
                            // and existing rows read back as 0.
                            Program.AppDb.ExecuteStatement("ALTER TABLE Ergebnisse ADD COLUMN " + colname + " BIGINT NOT NULL DEFAULT 0");
                        }
                        else if(property.PropertyType == typeof(int))
                        {
                            Program.AppDb.ExecuteStatement("ALTER TABLE Ergebnisse ADD COLUMN " + colname + " INT NOT NULL DEFAULT 0");
                        }
                        else if(property.PropertyType == typeof(DateTime))
                        {
                            // A non-nullable DateTime property still gets a nullable column, so
                            // existing rows hold NULL in it.
                            Program.AppDb.ExecuteStatement("ALTER TABLE Ergebnisse ADD COLUMN " + colname + " DATETIME NULL");
                        }
                        else if(property.PropertyType == typeof(string))
                        {
                            // Strings map to VARCHAR(50), which has TEXT affinity; SQLite does not
                            // enforce the 50 characters.
                            Program.AppDb.ExecuteStatement("ALTER TABLE Ergebnisse ADD COLUMN " + colname + " VARCHAR(50) NULL");
                        }
                        else
                        {
                            // Any other type, such as bool or non-nullable double, adds no column
                            // and only logs a warning naming the column and the type.
                            Logger.Warn("Migration von " + colname + " fehlgeschlagen: Typ " + property.PropertyType.Name + " wird nicht unterstützt");
                        }
                    }
                    catch(Exception e)
                    {
                        // Catching per property lets the loop go on to the next property after one
                        // statement fails.
                        Logger.LogException(e);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Selbst geschriebene Update-Funkt für Version 1.

        /// Ab aktueller Version sollte die Migration per "UpdateDatabaseVersions" gemacht werden (Achtung ab V14)
        /// </summary>
        public void OldV7Update()
        {
            // 15.07.2019
            Program.AppDb.ExecuteStatement("ALTER TABLE Geraete ADD COLUMN Geraete_VDE INT");
            // These statements run without existence checks and without try/catch, so any failure
            // in ExecuteStatement stops the remaining statements and reaches the caller. This
            // method therefore fits only a database that has none of these five Geraete columns
            // yet.
            Program.AppDb.ExecuteStatement("ALTER TABLE Geraete ADD COLUMN Geraete_SK INT");
            Program.AppDb.ExecuteStatement("ALTER TABLE Geraete ADD COLUMN Geraete_Fragen TEXT");
            Program.AppDb.ExecuteStatement("ALTER TABLE Geraete ADD COLUMN Geraete_U_DC_AC INTEGER");
            Program.AppDb.ExecuteStatement("ALTER TABLE Geraete ADD COLUMN Geraete_Zusatz_Pruefungen INTEGER");
        }

        /// <summary>
        /// Selbst geschriebene Update-Funkt für die Version 8
        ///
        /// Update auf die Version 8.
        /// Ab aktueller Version sollte die Migration per "UpdateDatabaseVersions" gemacht werden (Achtung ab V14)
        /// </summary>
        public void OldMasterUpdate()
        {
            // Creates all new tables first, because the statements further down insert into them
            // and read from them. DbInfos uses ident as its primary key, so each key can hold only
            // one value.
            Program.AppDb.ExecuteStatement("CREATE TABLE DbInfos (`ident` TEXT, `value` TEXT, PRIMARY KEY(ident))");
            // Departments can nest through parentId and belong to a customer through customerId;
            // id is filled in automatically by AUTOINCREMENT.
            Program.AppDb.ExecuteStatement("CREATE TABLE Departments (`id` INTEGER PRIMARY KEY AUTOINCREMENT, `parentId`\tINTEGER, `customerId` INTEGER, `name` TEXT)");
            Program.AppDb.ExecuteStatement("CREATE TABLE Manufacturers (`id` INTEGER PRIMARY KEY AUTOINCREMENT, `name`\tvarchar(50))");
            Program.AppDb.ExecuteStatement("CREATE TABLE Sequences (`id` INTEGER PRIMARY KEY AUTOINCREMENT, `deviceId` INT, `typeId` INT, `testResultId` INT, `startDate` DATETIME, `remark` TEXT, `success` BIT, `viewTestOk` BIT)");
            Program.AppDb.ExecuteStatement("CREATE TABLE SqProcValues (`id` INTEGER PRIMARY KEY AUTOINCREMENT, `sqProcId` INTEGER, `ident` TEXT, `valueStr` TEXT, `isValid` BIT, `value` REAL)");
            Program.AppDb.ExecuteStatement("CREATE TABLE SqProcedures (`id` INTEGER PRIMARY KEY AUTOINCREMENT, `sequenceId` INTEGER, `procName` TEXT, `bitMask` INTEGER, `success` BIT)");
            // Thresholds requires DefaultValue and CustomValue for every row, and BiggerIsWeaker
            // defaults to 0.
            Program.AppDb.ExecuteStatement("CREATE TABLE Thresholds (`Id` INTEGER, `ProcedureId` INTEGER, `Ident` TEXT, `Name` TEXT, `DefaultValue` REAL NOT NULL, `CustomValue` REAL NOT NULL, `BiggerIsWeaker` BIT NOT NULL DEFAULT 0, PRIMARY KEY(Id))");

            // departmentId and manufacturerId start out as NULL and are filled by the UPDATE
            // statements at the end of this method.
            Program.AppDb.ExecuteStatement("ALTER TABLE Geraete ADD COLUMN departmentId INT");
            Program.AppDb.ExecuteStatement("ALTER TABLE Geraete ADD COLUMN manufacturerId INT");
            Program.AppDb.ExecuteStatement("ALTER TABLE Geraete ADD COLUMN Geraete_Sichtpruefung INT");
            Program.AppDb.ExecuteStatement("ALTER TABLE Geraete ADD COLUMN Geraete_Testzeit INT");

            // RepairAppDb catches its own errors, so a column that already exists or an
            // unsupported type there does not stop the migration.
            RepairAppDb();

            // Records schema version 1 under the key DB-Version. Because ident is the primary key,
            // running this method a second time fails at this insert.
            Program.AppDb.ExecuteStatement("INSERT INTO DbInfos (ident, value) VALUES ('DB-Version', '1')");

            // Creates one department for each distinct pair of customer and department name.
            // Example: devices of customer 4 in "Lab" and of customer 7 in "Lab" give two rows,
            // (4, Lab) and (7, Lab). The inner join skips devices whose Geraete_Kunden_Index has
            // no matching Kunden row.
            Program.AppDb.ExecuteStatement("INSERT INTO Departments (customerId, name) SELECT DISTINCT k.Kunden_Index, g.Geraete_Abteilung FROM Geraete g INNER JOIN Kunden k ON k.Kunden_Index = g.Geraete_Kunden_Index");
            // DISTINCT works on the name alone, so a manufacturer shared by several customers gets
            // a single row.
            Program.AppDb.ExecuteStatement("INSERT INTO Manufacturers (name) SELECT DISTINCT g.Geraete_Hersteller FROM Geraete g INNER JOIN Kunden k ON k.Kunden_Index = g.Geraete_Kunden_Index");
            // Must run after the Departments insert. The subquery matches on both customer and
            // name, so each device gets the department of its own customer; a device without a
            // matching row gets NULL.
            Program.AppDb.ExecuteStatement("UPDATE Geraete SET departmentId = (SELECT id FROM Departments WHERE customerId = Geraete_Kunden_Index AND name = Geraete_Abteilung)");
            // Matching on name only: every device whose Geraete_Hersteller equals an inserted name
            // gets that id, even when the device itself was left out of the join above.
            Program.AppDb.ExecuteStatement("UPDATE Geraete SET manufacturerId = (SELECT id FROM Manufacturers WHERE name = Geraete_Hersteller)");
            // Fills in 5 only where Geraete_Testzeit is still NULL, which on this freshly added
            // column is every existing row.
            Program.AppDb.ExecuteStatement("UPDATE Geraete SET Geraete_Testzeit = 5 WHERE Geraete_Testzeit IS NULL");
        }

        /// <summary>
        /// selbst geschriebene ALT-Funktion
        ///
        /// Update auf die Version 12.
        /// Ab aktueller Version sollte die Migration per "UpdateDatabaseVersions" gemacht werden (Achtung ab V14)
        /// </summary>
        public void UpdateToV12()
        {
            // Runs three parts in a row: columns added under a column-count condition, a timestamp
            // table with change triggers, and a fixed list of new columns. Every column addition
            // is existence-checked and every CREATE is wrapped, so the method can run again
            // without throwing.
            Logger.Debug("Start Database Update V12");

            // 08.12.2020
            // create the new fields for vde4105 revision (3.10.0)
            var hardwareVersion = Program.AppDb.Query("pragma table_info(Ergebnisse);").Rows.Count;
            if( ( hardwareVersion <= 197) || ( (hardwareVersion > 300) && (hardwareVersion < 309) ) ){

                // Two of these columns are also added by cases 9 and 10 of UpdateToVersion;
                // because the helper checks first, whichever runs later does nothing.
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_RCD_count", "real");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_RCD_rcd_status2", "INTEGER");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Bild", "Blob");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Landeskenner", "int");
            }


            // 18.12.2020
            // for the sync time stamps
            try
            {
                // Each CREATE has its own try so that a table or trigger that already exists, or a
                // missing target table, skips only that one statement.
                try
                {
                    // tablename is the primary key, so the table keeps at most one row per tracked
                    // table: the latest change.
                    Program.AppDb.Query(
                    "CREATE TABLE timestamp (`tablename`  TEXT NOT NULL,`lastchange`  TEXT,`lastaction`  TEXT,PRIMARY KEY (`tablename` ASC))");
                }
                catch {}

                try
                {
                    // Each trigger writes with INSERT OR REPLACE, which overwrites the row for its
                    // table. lastchange gets strftime('%s','now'), the current Unix time in
                    // seconds as text, and lastaction gets Delete, Insert or Update.
                    Program.AppDb.Query("CREATE TRIGGER logDeleteErgebnisse AFTER DELETE ON Ergebnisse BEGIN INSERT OR REPLACE INTO timestamp (tablename, lastchange,lastaction) VALUES ('Ergebnisse', strftime('%s', 'now'),'Delete'); END;");
                }
                catch { }

                try
                {
                    Program.AppDb.Query("CREATE TRIGGER logInsertErgebnisse AFTER INSERT ON Ergebnisse BEGIN INSERT OR REPLACE INTO timestamp (tablename, lastchange,lastaction) VALUES ('Ergebnisse', strftime('%s', 'now'),'Insert'); END;");
                }
                catch { }

                try
                {
                    Program.AppDb.Query("CREATE TRIGGER logUpdateErgebnisse AFTER UPDATE ON Ergebnisse BEGIN INSERT OR REPLACE INTO timestamp (tablename, lastchange,lastaction) VALUES ('Ergebnisse', strftime('%s', 'now'),'Update'); END;");
                }
                catch { }

                try
                {
                    // The Geraete triggers mirror the Ergebnisse ones, so a change to either table
                    // updates its own row in timestamp.
                    Program.AppDb.Query("CREATE TRIGGER logDeleteGeraete AFTER DELETE ON Geraete BEGIN INSERT OR REPLACE INTO timestamp (tablename, lastchange,lastaction) VALUES ('Geraete', strftime('%s', 'now'),'Delete'); END;");
                }
                catch { }

                try
                {
                    Program.AppDb.Query("CREATE TRIGGER logInsertGeraete AFTER INSERT ON Geraete BEGIN INSERT OR REPLACE INTO timestamp (tablename, lastchange,lastaction) VALUES ('Geraete', strftime('%s', 'now'),'Insert'); END;");
                }
                catch { }

                try
                {
                    Program.AppDb.Query("CREATE TRIGGER logUpdateGeraete AFTER UPDATE ON Geraete BEGIN INSERT OR REPLACE INTO timestamp (tablename, lastchange,lastaction) VALUES ('Geraete', strftime('%s', 'now'),'Update'); END;");
                }
                catch { }

                try
                {
                    // Same three triggers for Kunden; together with the others they track four
                    // tables, each with delete, insert and update.
                    Program.AppDb.Query("CREATE TRIGGER logDeleteKunden AFTER DELETE ON Kunden BEGIN INSERT OR REPLACE INTO timestamp (tablename, lastchange,lastaction) VALUES ('Kunden', strftime('%s', 'now'),'Delete'); END;");
                }
                catch { }

                try
                {
                    Program.AppDb.Query("CREATE TRIGGER logInsertKunden AFTER INSERT ON Kunden BEGIN INSERT OR REPLACE INTO timestamp (tablename, lastchange,lastaction) VALUES ('Kunden', strftime('%s', 'now'),'Insert'); END;");
                }
                catch { }

                try
                {
                    Program.AppDb.Query("CREATE TRIGGER logUpdateKunden AFTER UPDATE ON Kunden BEGIN INSERT OR REPLACE INTO timestamp (tablename, lastchange,lastaction) VALUES ('Kunden', strftime('%s', 'now'),'Update'); END;");
                }
                catch { }

                try
                {
                    // If ViewQuestions does not exist, creating the trigger fails and the empty
                    // catch skips it, leaving the other triggers in place.
                    Program.AppDb.Query("CREATE TRIGGER logDeleteViewQuestions AFTER DELETE ON ViewQuestions BEGIN INSERT OR REPLACE INTO timestamp (tablename, lastchange,lastaction) VALUES ('ViewQuestions', strftime('%s', 'now'),'Delete'); END;");
                }
                catch { }

                try
                {
                    Program.AppDb.Query("CREATE TRIGGER logInsertViewQuestions AFTER INSERT ON ViewQuestions BEGIN INSERT OR REPLACE INTO timestamp (tablename, lastchange,lastaction) VALUES ('ViewQuestions', strftime('%s', 'now'),'Insert'); END;");
                }
                catch { }

                try
                {
                    Program.AppDb.Query("CREATE TRIGGER logUpdateViewQuestions AFTER UPDATE ON ViewQuestions BEGIN INSERT OR REPLACE INTO timestamp (tablename, lastchange,lastaction) VALUES ('ViewQuestions', strftime('%s', 'now'),'Update'); END;");
                }
                catch { }
            }
            catch {}

            // 25.03.2020
            // 24.06.2020
           // create the new fields for vde4105 revision (3.10.0)
            CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "EV_gw_Imax_AC", "REAL");
            // GW_Testzeit_EV is declared INTEGER here; CheckSpecialDatabaseFields later expects
            // exactly this type and re-creates the column if it differs.
            CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "GW_Testzeit_EV", "INTEGER");
            
            // DC limit values for the RCD test in Grenzwerte. The Ergebnisse columns further down
            // hold the matching limits copied into each result.
            CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "RCD_gw_iausl_DC", "REAL");
            CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "RCD_gw_uber_DC", "REAL");
            CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "RCD_gw_tausl_1_2I_DC", "REAL");
            CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "RCD_gw_tausl_1I_DC", "REAL");
            CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "RCD_gw_tausl_5I_DC", "REAL");


            // The _2 columns sit beside the existing Pruefablauf and bitMask columns as separate
            // bigint fields.
            CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_Pruefablauf_2", "bigint");
            CreateColumnIfNonExistent(Program.AppDb, "Pruefung", "Pruefung_Ablauf_2", "bigint");
            // Case 13 asks for the same Pruefung column in lowercase "datetime". ColumnExists
            // ignores case, so only the first call adds a column.
            CreateColumnIfNonExistent(Program.AppDb, "Pruefung", "Aenderungsdatum", "DATETIME");
            CreateColumnIfNonExistent(Program.AppDb, "SqProcedures", "bitMask_2", "bigint");

            // These three columns match the Pruefablauf columns added in case 2, extended by a
            // second set with the _2 suffix.
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Pruefablauf_2", "bigint");
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Pruefablauf_OK_2", "bigint");
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_Pruefablauf_getestet_2", "bigint");
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_status", "bigint");
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_Imax_AC", "REAL");
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_Imax_AC", "REAL");
            // Declared INTEGER here; CheckSpecialDatabaseFields verifies this type later and
            // re-creates the column if it differs.
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_GW_Testzeit_EV", "INTEGER");
            
            // The DC measurement columns for the RCD test come in pos/neg pairs, one per current
            // multiple, so each polarity has its own field.
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_RCD_mw_iausl_1I_pos_DC", "REAL");
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_RCD_mw_iausl_1I_neg_DC", "REAL");
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_RCD_mw_tausl_1I_pos_DC", "REAL");
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_RCD_mw_tausl_1I_neg_DC", "REAL");
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_RCD_mw_tausl_1_2I_pos_DC", "REAL");
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_RCD_mw_tausl_1_2I_neg_DC", "REAL");
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_RCD_mw_tausl_5I_pos_DC", "REAL");
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_RCD_mw_tausl_5I_neg_DC", "REAL");
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_RCD_mw_uber_DC", "REAL");
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_RCD_gw_uber_DC", "REAL");
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_RCD_gw_iausl_DC", "REAL");
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_RCD_gw_tausl_1_2I_DC", "REAL");
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_RCD_gw_tausl_1I_DC", "REAL");
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_RCD_gw_tausl_5I_DC", "REAL");
            CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_RCD_rcd_status3", "bigint");
            // Only logged after every column call has run, since those calls log their own errors
            // instead of throwing.
            Logger.Debug("End Database Update V12");
        }

        /// <summary>
        /// Adds the EV sequence, error-test and limit columns to Pruefung, Geraete, SqProcedures,
        /// Grenzwerte and Ergebnisse. Every call is existence-checked, so a second run changes
        /// nothing. Several of these REAL columns are checked again in UpdateToV18, which renames
        /// mixed-case copies out of the way.
        /// </summary>
        private void UpdateToV16()
        {
            try
            {
                // 02.03.2021
                CreateColumnIfNonExistent(Program.AppDb, "Pruefung", "Pruefung_EV_Pruefablauf", "bigint");
                CreateColumnIfNonExistent(Program.AppDb, "Pruefung", "Pruefung_EV_Fehlertest", "bigint");
                CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_EV_Pruefablauf", "bigint");
                CreateColumnIfNonExistent(Program.AppDb, "Geraete", "Geraete_EV_Fehlertest", "bigint");
                CreateColumnIfNonExistent(Program.AppDb, "SqProcedures", "bitMask_EV", "bigint");
                CreateColumnIfNonExistent(Program.AppDb, "SqProcedures", "bitMask_Fehlertest", "bigint");


                // EV limits live in Grenzwerte; the Ergebnisse columns below with _gw_ keep the
                // limit in force with each result, and those with _mw_ keep the measured value.
                CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "EV_gw_PpPeResistMax", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "EV_gw_PpPeResistMin", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "EV_gw_ErrorModeEDisconTime", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "EV_gw_ErrorPeOpenDisconTime", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "EV_gw_ErrorDiShDisonTime", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "EV_gw_MinTimeModeA", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "EV_gw_MinTimeModeB", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "EV_gw_MinTimeAfterFailure", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "EV_gw_Imax_AC_Mains_Plug", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "EV_gw_Imax_AC_Car_Plug", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "Ev_gw_Connection_CP_Resist", "REAL");

                // The Pruefablauf, getestet and ok bigint triplets for the EV sequence and the EV
                // error test follow the layout of the older Pruefablauf columns in Ergebnisse.
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_Pruefablauf", "bigint");

                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_Pruefablauf_getestet", "bigint");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_Pruefablauf_ok", "bigint");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_Fehlertest", "bigint");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_Fehlertest_getestet", "bigint");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_Fehlertest_ok", "bigint");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_PpPeResistCharger", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_PpPeResistCar", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_ErrorModeEDisconTime", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_ErrorPeOpenDisconTime", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_ErrorDiShDisonTime", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_Imax_AC_Mains_Plug", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_Imax_AC_Car_Plug", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_Connection_CP_Resist", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_PpPeResistTyp1Button", "REAL");
                

                // Per-phase voltages and currents, followed by CP frequency, duty cycle and
                // positive and negative voltage for each of the modes A, B and C, all as REAL.
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_VoltageCarL1", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_VoltageCarL2", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_VoltageCarL3", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_CurrentCarL1", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_CurrentCarL2", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_CurrentCarL3", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_ModeA_CpFreq", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_ModeA_CpDutyCycle", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_ModeA_CpVoltagePos", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_ModeA_CpVoltageNeg", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_ModeB_CpFreq", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_ModeB_CpDutyCycle", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_ModeB_CpVoltagePos", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_ModeB_CpVoltageNeg", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_ModeC_CpFreq", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_ModeC_CpDutyCycle", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_ModeC_CpVoltagePos", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_ModeC_CpVoltageNeg", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_MaxChargeCurrent", "REAL");

                // Several of these limit columns also exist in Grenzwerte. UpdateToV18 re-creates
                // six of them as REAL after moving mixed-case copies aside.
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_PpPeResistMax", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_PpPeResistMin", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_Connection_CP_Resist", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_PpPeResistTyp1Button", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_PpPeResistMaxChargerStation", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_PpPeResistMinChargerStation", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_Imax_AC_limit", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_ErrorModeEDisconTime", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_ErrorPeOpenDisconTime", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_ErrorDiShDisonTime", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_MinTimeAfterFailure", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_MinTimeModeA", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_MinTimeModeB", "REAL");
                
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Moves mixed-case EV columns in Ergebnisse and Grenzwerte aside under _INT names and adds
        /// correctly cased REAL columns. Because SQLite treats column names as case-insensitive and
        /// ColumnExists ignores case by default, the old column must be renamed first; otherwise
        /// the REAL column would be seen as existing and never added. Each table has its own try
        /// block.
        /// </summary>
        private void UpdateToV18()
        {
            // 16.12.2021 EV_gw_MinTimeModeA, EV_gw_MinTimeModeB, EV_gw_MinTimeAfterFailure Datentypen ändern.
            try
            {
                // The case-sensitive InvariantCulture comparison detects only the mixed-case
                // "Ev_Gw" spelling, so a database that already has the "EV_gw" column does not
                // enter this migration.
                if (ColumnExists(Program.AppDb, "Ergebnisse", "Ergebnisse_Ev_Gw_PpPeResistMax", StringComparison.InvariantCulture)) // migration
                {
                    // Dropping leftover _INT columns from an earlier run frees those names, since
                    // each rename below would fail if its target name were already taken.
                    DeleteColumnIfExists(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_PpPeResistMax_INT");
                    DeleteColumnIfExists(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_PpPeResistMin_INT");
                    DeleteColumnIfExists(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_ErrorModeEDisconTime_INT");
                    DeleteColumnIfExists(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_ErrorPeOpenDisconTime_INT");
                    DeleteColumnIfExists(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_ErrorDiShDisonTime_INT");
                    DeleteColumnIfExists(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_PpPeResistCharger_INT");
                    DeleteColumnIfExists(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_PpPeResistCar_INT");
                    DeleteColumnIfExists(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_ErrorModeEDisconTime_INT");
                    DeleteColumnIfExists(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_ErrorPeOpenDisconTime_INT");
                    DeleteColumnIfExists(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_ErrorDiShDisonTime_INT");

                    try
                    {
                        // Each rename has its own try, so one missing source column does not stop
                        // the rest. The values stay in the _INT column and are not copied into the
                        // new REAL column.
                        Program.AppDb.Query(
                            "ALTER TABLE Ergebnisse RENAME COLUMN Ergebnisse_Ev_Gw_PpPeResistMax to Ergebnisse_EV_gw_PpPeResistMax_INT;");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                    }
                    try
                    {
                        Program.AppDb.Query(
                            "ALTER TABLE Ergebnisse RENAME COLUMN Ergebnisse_Ev_Gw_PpPeResistMin to Ergebnisse_EV_gw_PpPeResistMin_INT;");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                    }
                    try
                    {
                        Program.AppDb.Query(
                            "ALTER TABLE Ergebnisse RENAME COLUMN Ergebnisse_Ev_Gw_ErrorModeEDisconTime to Ergebnisse_EV_gw_ErrorModeEDisconTime_INT;");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                    }
                    try
                    {
                        Program.AppDb.Query(
                            "ALTER TABLE Ergebnisse RENAME COLUMN Ergebnisse_Ev_Gw_ErrorPeOpenDisconTime to Ergebnisse_EV_gw_ErrorPeOpenDisconTime_INT;");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                    }
                    try
                    {
                        Program.AppDb.Query(
                            "ALTER TABLE Ergebnisse RENAME COLUMN Ergebnisse_Ev_Gw_ErrorDiShDisonTime to Ergebnisse_EV_gw_ErrorDiShDisonTime_INT;");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                    }
                    try
                    {
                        Program.AppDb.Query(
                            "ALTER TABLE Ergebnisse RENAME COLUMN Ergebnisse_Ev_Mw_PpPeResistCharger to Ergebnisse_EV_mw_PpPeResistCharger_INT;");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                    }
                    try
                    {
                        Program.AppDb.Query(
                            "ALTER TABLE Ergebnisse RENAME COLUMN Ergebnisse_Ev_Mw_PpPeResistCar to Ergebnisse_EV_mw_PpPeResistCar_INT;");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                    }
                    try
                    {
                        Program.AppDb.Query(
                            "ALTER TABLE Ergebnisse RENAME COLUMN Ergebnisse_Ev_Mw_ErrorModeEDisconTime to Ergebnisse_EV_mw_ErrorModeEDisconTime_INT;");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                    }
                    try
                    {
                        Program.AppDb.Query(
                            "ALTER TABLE Ergebnisse RENAME COLUMN Ergebnisse_Ev_Mw_ErrorPeOpenDisconTime to Ergebnisse_EV_mw_ErrorPeOpenDisconTime_INT;");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                    }
                    try
                    {
                        Program.AppDb.Query(
                            "ALTER TABLE Ergebnisse RENAME COLUMN Ergebnisse_Ev_Mw_ErrorDiShDisonTime to Ergebnisse_EV_mw_ErrorDiShDisonTime_INT;");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                    }
                }
                // Runs whether or not the migration branch ran. After the renames these names are
                // free, so REAL columns are added; on a database that already has them nothing
                // happens.
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_PpPeResistMax", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_PpPeResistMin", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_ErrorModeEDisconTime", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_ErrorPeOpenDisconTime", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_gw_ErrorDiShDisonTime", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_PpPeResistCharger", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_PpPeResistCar", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_ErrorModeEDisconTime", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_ErrorPeOpenDisconTime", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Ergebnisse", "Ergebnisse_EV_mw_ErrorDiShDisonTime", "REAL");
                
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            try
            {
                // Same case-sensitive check for the limit table. Its renames also cover the three
                // MinTime columns, which the Ergebnisse block does not touch.
                if (ColumnExists(Program.AppDb, "Grenzwerte", "Ev_Gw_PpPeResistMax", StringComparison.InvariantCulture)) // migration
                {
                    // Frees the _INT target names before the renames below, as in the Ergebnisse
                    // block.
                    DeleteColumnIfExists(Program.AppDb, "Grenzwerte", "EV_gw_PpPeResistMax_INT");
                    DeleteColumnIfExists(Program.AppDb, "Grenzwerte", "EV_gw_PpPeResistMin_INT");
                    DeleteColumnIfExists(Program.AppDb, "Grenzwerte", "EV_gw_ErrorModeEDisconTime_INT");
                    DeleteColumnIfExists(Program.AppDb, "Grenzwerte", "EV_gw_ErrorPeOpenDisconTime_INT");
                    DeleteColumnIfExists(Program.AppDb, "Grenzwerte", "EV_gw_ErrorDiShDisonTime_INT");
                    DeleteColumnIfExists(Program.AppDb, "Grenzwerte", "EV_mw_PpPeResistCharger_INT");
                    DeleteColumnIfExists(Program.AppDb, "Grenzwerte", "EV_mw_PpPeResistCar_INT");
                    DeleteColumnIfExists(Program.AppDb, "Grenzwerte", "EV_mw_ErrorModeEDisconTime_INT");
                    DeleteColumnIfExists(Program.AppDb, "Grenzwerte", "EV_mw_ErrorPeOpenDisconTime_INT");
                    DeleteColumnIfExists(Program.AppDb, "Grenzwerte", "EV_mw_ErrorDiShDisonTime_INT");

                    try
                    {
                        Program.AppDb.Query(
                            "ALTER TABLE Grenzwerte RENAME COLUMN Ev_Gw_PpPeResistMax to EV_gw_PpPeResistMax_INT;");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                    }
                    try
                    {
                        Program.AppDb.Query(
                            "ALTER TABLE Grenzwerte RENAME COLUMN Ev_Gw_PpPeResistMin to EV_gw_PpPeResistMin_INT;");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                    }
                    try
                    {
                        Program.AppDb.Query(
                            "ALTER TABLE Grenzwerte RENAME COLUMN Ev_Gw_ErrorModeEDisconTime to EV_gw_ErrorModeEDisconTime_INT;");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                    }
                    try
                    {
                        Program.AppDb.Query(
                            "ALTER TABLE Grenzwerte RENAME COLUMN Ev_Gw_ErrorPeOpenDisconTime to EV_gw_ErrorPeOpenDisconTime_INT;");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                    }
                    try
                    {
                        Program.AppDb.Query(
                            "ALTER TABLE Grenzwerte RENAME COLUMN Ev_Gw_ErrorDiShDisonTime to EV_gw_ErrorDiShDisonTime_INT;");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                    }
                    try
                    {
                        Program.AppDb.Query(
                            "ALTER TABLE Grenzwerte RENAME COLUMN Ev_Gw_MinTimeModeA to EV_gw_MinTimeModeA_INT;");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                    }
                    try
                    {
                        Program.AppDb.Query(
                            "ALTER TABLE Grenzwerte RENAME COLUMN Ev_Gw_MinTimeModeB to EV_gw_MinTimeModeB_INT;");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                    }
                    try
                    {
                        Program.AppDb.Query(
                            "ALTER TABLE Grenzwerte RENAME COLUMN Ev_Gw_MinTimeAfterFailure to EV_gw_MinTimeAfterFailure_INT;");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                    }
                    try
                    {
                        // Also drops RCD_gw_tausl_I_DC from Grenzwerte as part of the same
                        // migration; a failure is only logged.
                        Program.AppDb.Query(
                            "ALTER TABLE Grenzwerte DROP COLUMN RCD_gw_tausl_I_DC;");
                    }
                    catch (Exception e1)
                    {
                        Logger.LogException(e1);
                    }
                }
                // Adds the eight limit columns as REAL whenever they are missing, including on
                // databases that never had the mixed-case spelling.
                CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "EV_gw_PpPeResistMax", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "EV_gw_PpPeResistMin", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "EV_gw_ErrorModeEDisconTime", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "EV_gw_ErrorPeOpenDisconTime", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "EV_gw_ErrorDiShDisonTime", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "EV_gw_MinTimeModeA", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "EV_gw_MinTimeModeB", "REAL");
                CreateColumnIfNonExistent(Program.AppDb, "Grenzwerte", "EV_gw_MinTimeAfterFailure", "REAL");

            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }
    }
}
