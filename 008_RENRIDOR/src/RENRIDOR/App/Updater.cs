using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Telveren;
using Telveren.Core.Data;
using RENRIDOR.Core;
using RENRIDOR.Core.Data;
using RENRIDOR.Core.Model.Admin;
using RENRIDOR.Core.Model.App;

namespace RENRIDOR.App
{
    /// <summary>
    /// Creates and upgrades the databases: the user database's tables, the application
    /// databases (new ones from the shipped schema, old ones through AppDbUtil's migrations), and
    /// the files of a program update.
    /// </summary>
    public static class Updater
    {
        /// <summary>
        /// Where a downloaded or copied update and its description file are put for the updater.
        /// </summary>
        public static string UpdateFileZip = "/Update/Update.zip";
        public static string UpdateFileHash = "/Update/Update.txt";

        /// <summary>
        /// A database script shipped in RENRIDOR.Core (schema of the user and application databases).
        /// </summary>
        static string Script(string name)
        {
            using (Stream stream = typeof(Config).Assembly.GetManifestResourceStream("RENRIDOR.Core.Data.Sql." + name))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Creates the tables of the user database that are missing (those of user.sql); an empty
        /// user database gets the whole script, with the first user and the system data.
        /// </summary>
        public static void CheckUserDb()
        {
            IDatabase db = Globals.UserManager.Db;
            string script = Script("user.sql");
            if (!db.TableExists("Users"))
            {
                Globals.Logger.Info("Updater: creating the user database");
                db.ExecuteStatement(script);
                return;
            }
            foreach (string statement in script.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
            {
                Match create = Regex.Match(statement, @"CREATE TABLE (\w+)");
                if (create.Success && !db.TableExists(create.Groups[1].Value))
                {
                    Globals.Logger.Info("Updater: creating the user table " + create.Groups[1].Value);
                    db.ExecuteStatement(statement);
                }
            }
        }

        /// <summary>
        /// Brings the application database (Program.AppDb) to the admin database's DB-Version.
        /// Databases without DbInfos get the old updates first.
        /// </summary>
        public static void CheckAppDb()
        {
            IDatabase db = Program.AppDb;
            if (db == null)
                return;
            AppDbUtil util = new AppDbUtil();
            if (!db.TableExists("DbInfos"))
            {
                if (!util.ColumnExists(db, "Geraete", "Geraete_VDE"))
                    util.OldV7Update();
                util.OldMasterUpdate();
            }
            int target = Constant.DbVersion;
            for (int i = DbInfo.DbVersion + 1; i <= target; i++)
            {
                Globals.Logger.Info("Updater: application database to version " + i);
                util.UpdateToVersion(i);
                DbInfo.DbVersion = i;
            }
            util.CheckSpecialDatabaseFields();
        }

        /// <summary>
        /// Creates the application database name.db in the standard folder of the system data (SD
        /// card, USB stick, else APP_DB_DIR) with the schema, its version rows and the fixed test
        /// runs of the admin database, and opens it. False if it exists already.
        /// </summary>
        public static bool CreateAppDb(string name)
        {
            string folder = Config.APP_DB_DIR;
            string standard = RENRIDOR.Core.Model.UserDB.SystemData.Active.DBStandardFolder ?? "";
            if (standard.Equals("SD-Karte") || standard.Contains("SDCARD"))
                folder = "/SDCard";
            else if (standard.Equals("USB-Stick") || standard.Contains("Hard Disk"))
                folder = "/Hard Disk";
            string file = Path.Combine(folder, name + ".db");
            if (File.Exists(file))
            {
                Globals.Logger.Warn("Updater: " + file + " exists already");
                return false;
            }
            Directory.CreateDirectory(folder);
            SqlLiteDb db = new SqlLiteDb(file);
            db.ExecuteStatement(Script("app.sql"));
            Execute(db, "INSERT INTO DbInfos (Ident, Value) VALUES ('DB-Version', @p0)", Constant.DbVersion.ToString());
            Execute(db, "INSERT INTO Systemdaten (Datenbankversion) VALUES (@p0)", Constant.DbVersion);
            CopyFixedTestRuns(db, ((IFileDB)Globals.DataManager.Db).FullName);

            Program.AppDb = db;
            Config.DB_DIR = Path.GetDirectoryName(db.FullName);
            Config.DB_NAME = db.FileName;
            return true;
        }

        /// <summary>
        /// Copies the fixed test runs (Pruefung, Fest = 1) and their thresholds (Grenzwerte) of
        /// the admin database, with their ids, into db.
        /// </summary>
        static void CopyFixedTestRuns(IDatabase db, string adminFile)
        {
            Execute(db, "ATTACH DATABASE @p0 AS adm", adminFile);
            try
            {
                Copy(db, "Grenzwerte", "Grenzwerte_Index IN (SELECT Grenzwerte_Index FROM adm.Pruefung WHERE Fest = 1)");
                Copy(db, "Pruefung", "Fest = 1");
            }
            finally
            {
                db.ExecuteStatement("DETACH DATABASE adm");
            }
        }

        static void Copy(IDatabase db, string table, string where)
        {
            List<string> own = Columns(db, "main", table);
            List<string> columns = Columns(db, "adm", table).Where(c => own.Contains(c, StringComparer.OrdinalIgnoreCase)).ToList();
            string list = string.Join(", ", columns.Select(c => "`" + c + "`").ToArray());
            db.ExecuteStatement("INSERT INTO main." + table + " (" + list + ") SELECT " + list + " FROM adm." + table + " WHERE " + where);
        }

        static List<string> Columns(IDatabase db, string schema, string table)
        {
            return db.Query("PRAGMA " + schema + ".table_info(" + table + ")").Rows.Cast<DataRow>().Select(r => r["name"].ToString()).ToList();
        }

        static void Execute(IDatabase db, string sql, params object[] values)
        {
            using (IDbCommand command = db.Connection.CreateCommand())
            {
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    IDbDataParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@p" + i;
                    parameter.Value = values[i];
                    command.Parameters.Add(parameter);
                }
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Throws if the application database is not usable: its file is gone (medium pulled),
        /// or SQLite's quick check fails.
        /// </summary>
        public static void checkIntegrityOfAppDb(bool quickCheck)
        {
            IDatabase db = Program.AppDb;
            if (db == null)
                return;
            IFileDB file = (IFileDB)db;
            if (!File.Exists(file.FullName))
                throw new IOException("Datenbank " + file.FullName + " nicht gefunden");
            if (quickCheck)
            {
                object result = db.GetValueByQuery("PRAGMA quick_check");
                if (!"ok".Equals(Convert.ToString(result)))
                    throw new TelverenDatabaseException("Datenbank " + file.FullName + " ist beschädigt: " + result);
            }
        }

        /// <summary>
        /// Derives the departments and manufacturers from the text columns of the devices and
        /// links the devices to them.
        /// </summary>
        public static void DepartmentUpdate()
        {
            IDatabase db = Program.AppDb;
            db.ExecuteStatement("INSERT INTO Departments (customerId, name) SELECT DISTINCT k.Kunden_Index, g.Geraete_Abteilung FROM Geraete g INNER JOIN Kunden k ON k.Kunden_Index = g.Geraete_Kunden_Index WHERE NOT EXISTS (SELECT 1 FROM Departments d WHERE d.customerId = k.Kunden_Index AND d.name = g.Geraete_Abteilung)");
            db.ExecuteStatement("INSERT INTO Manufacturers (name) SELECT DISTINCT g.Geraete_Hersteller FROM Geraete g INNER JOIN Kunden k ON k.Kunden_Index = g.Geraete_Kunden_Index WHERE NOT EXISTS (SELECT 1 FROM Manufacturers m WHERE m.name = g.Geraete_Hersteller)");
            db.ExecuteStatement("UPDATE Geraete SET departmentId = (SELECT id FROM Departments WHERE customerId = Geraete_Kunden_Index AND name = Geraete_Abteilung)");
            db.ExecuteStatement("UPDATE Geraete SET manufacturerId = (SELECT id FROM Manufacturers WHERE name = Geraete_Hersteller)");
            Department.Cache.Clear();
        }

        /// <summary>
        /// Writes the program version (its build number) into the application database's
        /// Systemdaten.
        /// </summary>
        public static void setVersionInDatabase()
        {
            IDatabase db = Program.AppDb;
            if (db == null)
                return;
            Execute(db, "UPDATE Systemdaten SET AktuelleVersion_PC = @p0", Constants.Version.Build);
        }
    }
}
