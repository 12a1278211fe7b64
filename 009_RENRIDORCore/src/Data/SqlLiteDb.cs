/*
 * Wraps a SQLite database file behind the AbstractDatabase and IFileDB contracts, returning
 * DataTables, scalar values, single rows and objects built from rows. The constructor opens one
 * working connection, m_Connection, and one shared SQLiteCommand, sqlCommand. Query,
 * GetValueByQuery, executeStatement and LastInsertedId reuse that command by overwriting its
 * CommandText, so each of them takes lock(this) first. Query is the main read path: it sends some
 * queries on to GetDataTable and runs the rest on the shared command under an extra process-wide
 * lock, where it logs timing stats and reconnects after disk I/O errors. The row and entity
 * helpers build on Query, and Reconnect and closeHandle replace or tear down the connection.
 */
using Telveren;
using Telveren.Core.Data;
using Telveren.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Diagnostics;
using System.Reflection;

namespace RENRIDOR.Core.Data
{
    /// <summary>
    /// CE Supported SQLite Database Handler
    /// </summary>
    public class SqlLiteDb : AbstractDatabase, IFileDB
    {
        /// <summary>
        /// Static, so every instance shares it; Query takes it after lock(this), which serializes
        /// shared-command queries across all open databases in the process.
        /// </summary>
        public static Object sm_Mutex = new Object();
        /// <summary>
        /// Working connection that queries and statements run on; Reconnect replaces it, so
        /// sqlCommand has to be rebound whenever it changes.
        /// </summary>
        public IDbConnection m_Connection;

        private string m_ConnectionString;

        /// <summary>
        /// Second connection to the file itself, opened only in the in-memory branch of the
        /// constructor; otherwise it stays null and executeStatement returns without running
        /// anything for it.
        /// </summary>
        private IDbConnection f_Connection;

        private string f_ConnectionString;
        /// <summary>
        /// Single command shared by Query's main path, both GetValueByQuery overloads,
        /// executeStatement and LastInsertedId; each sets CommandText right before executing, so it
        /// is only consistent while lock(this) is held.
        /// </summary>
        public SQLiteCommand sqlCommand;

        bool inMemory;

        public string FileName { get; set; }

        public string FullName { get; set; }

        #region SqlLiteDb(string filename)

        public SqlLiteDb(string filename)
        {
            lock (this)
            {
                try
                {
                    // FileInfo throws on an empty or malformed path; the exception is only logged,
                    // FileName and FullName stay null, and construction continues with the raw
                    // filename.
                    var fileInfo = new System.IO.FileInfo(filename);
                    this.FileName = fileInfo.Name;
                    this.FullName = fileInfo.FullName;
                }
                catch (Exception ex)
                {
                    Globals.Logger.LogException(ex);
                }

                this.inMemory = filename.IndexOf("/FFSDISK/DB/admin.db") == 0;
                this.inMemory = false;

                if (this.inMemory == true)
                {
                    this.f_ConnectionString = "Data Source=\"" +
                    filename +
                     "\";Version=3;datetimeformat=CurrentCulture";
                    this.f_Connection = new SQLiteConnection(this.f_ConnectionString, true);
                    this.f_Connection.Open();

                    this.m_ConnectionString = "Data Source=:memory:";
                    this.m_Connection = new SQLiteConnection(this.m_ConnectionString);
                    this.m_Connection.Open();

                    ((SQLiteConnection)this.f_Connection).BackupDatabase(((SQLiteConnection)this.m_Connection), "main", "main", -1, null, 0);
                    this.sqlCommand = (SQLiteCommand)this.m_Connection.CreateCommand();
                    this.sqlCommand.CommandType = CommandType.Text;
                    this.sqlCommand.CommandTimeout = 30;
                }
                else
                {
                    // The filename is wrapped in double quotes, so a path with spaces or
                    // semicolons stays a single Data Source value.
                    this.m_ConnectionString = "Data Source=\"" +
                    filename +
                     "\";Version=3;datetimeformat=CurrentCulture;PRAGMA journal_mode=OFF;pragma synchronous = normal;pragma temp_store = memory;PRAGMA locking_mode = exclusive;pragma mmap_size = 30000000000;";
                  
                    // Connect builds m_Connection from m_ConnectionString, so the string must be
                    // set first; the command is created afterwards because it binds to that
                    // connection.
                    this.Connect();
                    this.sqlCommand = (SQLiteCommand)this.m_Connection.CreateCommand();
                    this.sqlCommand.CommandType = CommandType.Text;
                    // CommandTimeout is in seconds, so each statement on the shared command may
                    // wait up to 30 seconds.
                    this.sqlCommand.CommandTimeout = 30;
                }
            }
        }
        #endregion

        /// <summary>
        /// Identifiers are quoted in square brackets, so a caller quoting the name Order gets
        /// [Order].
        /// </summary>
        public override string QuotePrefix
        {
            get { return "["; }
        }

        public override string QuoteSuffix
        {
            get { return "]"; }
        }

        public override string DateTimeFormat
        {
            // Date values are written as sortable text, year first down to seconds, on a 24-hour
            // clock.
            get { return "yyyy-MM-dd HH:mm:ss"; }
        }

        /// <summary>
        /// Connects to the database
        /// </summary>
        public override void Connect()
        {
            // Each call replaces m_Connection with a new, opened connection; Reconnect disposes
            // the old one before calling this.
            lock (this)
            {
                {
                    m_Connection = new SQLiteConnection();
                    m_Connection.ConnectionString = m_ConnectionString;
                    m_Connection.Open();
                }
            }
        }

        /// <summary>
        /// Closes the connection if it is open, disposes the shared command and the connection,
        /// then waits for pending finalizers and forces a collection. Connection returns
        /// m_Connection, so both Dispose calls reach the same object.
        /// </summary>
        public override void closeHandle()
        {
            lock (this)
            {
                if (this.m_Connection.State != ConnectionState.Closed)
                {
                    this.Disconnect();
                }
                this.sqlCommand.Dispose();
                this.m_Connection.Dispose();
                this.Connection.Dispose();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

       /// <summary>
       /// Closes and disposes the current connection, opens a new one through Connect and rebinds
       /// sqlCommand to it; without the rebinding the shared command would still point at the
       /// disposed connection. Query calls this after disk I/O errors and executeStatement after a
       /// "Database is not open" error.
       /// </summary>
       public void Reconnect()
        {
            lock (this)
            {
                if (this.m_Connection.State != ConnectionState.Closed)
                {
                    this.Disconnect();
                }
                this.m_Connection.Dispose();
                this.m_Connection = null;
                this.Connect();
                this.sqlCommand.Connection = (SQLiteConnection)this.m_Connection;
            }
        }

        public override bool Ping()
        {
            // Reports true without contacting the database.
            return true;
        }
        public override IDbConnection Connection
        {
            get
            {
                lock (this)
                {
                    return m_Connection;
                }
            }
        }

        public override void Disconnect()
        {
            lock (this)
            {
                {
                    m_Connection.Close();
                }
            }
        }

        public DataTable GetDataTableTest(string sql)
        {
            lock (this)
            {
                {
                    // Runs sql on its own command and loads every row through DataTable.Load,
                    // which takes the column layout from the reader.
                    SQLiteCommand sqlCmd = new SQLiteCommand(sql, (SQLiteConnection)m_Connection);
                    SQLiteDataReader sqlReader = sqlCmd.ExecuteReader();
                    DataTable dt = new DataTable();
                    dt.Load(sqlReader);
                    sqlReader.Close();
                    return dt;
                }
            }
        }

        /// <summary>
        /// Gets the table matching the query filled with data
        /// </summary>
        /// <param name="sql">query to execute</param>
        /// <returns>DataTable</returns>
        public override DataTable GetDataTable(string sql)
        {

            // A failing query throws as Query does, with the query text in the message.
            lock (this)
            {

                // A new adapter and command are built on m_Connection, leaving sqlCommand's text
                // untouched; the using block disposes the adapter whether Fill returns or throws.
                using (SQLiteDataAdapter da = new SQLiteDataAdapter(sql, (SQLiteConnection)m_Connection))
                {
                    try {
                        var dt = new DataTable();
                        da.Fill(dt);
                        return dt;
                    } catch (Exception e) 
                    {
                        throw new TelverenDatabaseException("Unable to execute query: " + sql, e);
                    
                    }

                   
                }
            }
        }

        #region GetDataTableFromDataReader(IDataReader dataReader)

        /// <summary>
        /// Copies a reader into a new DataTable by hand: one column per schema row, with name, type
        /// and the read-only, auto-increment and unique flags taken from GetSchemaTable, then one
        /// table row per Read with values copied by position. The reader is read to its end but
        /// left open for the caller.
        /// </summary>
        public DataTable GetDataTableFromDataReader(IDataReader dataReader)
        {
            lock (this)
            {
                var schemaTable = dataReader.GetSchemaTable();
                var resultTable = new DataTable();
                foreach (DataRow dataRow in schemaTable.Rows)
                {
                    var dataColumn = new DataColumn();
                    dataColumn.ColumnName = dataRow["ColumnName"].ToString();
                    // The schema's DataType cell is turned into its full type name and resolved
                    // back with Type.GetType, which finds framework types such as System.Int64 or
                    // System.String by that name.
                    dataColumn.DataType = Type.GetType(dataRow["DataType"].ToString());
                    dataColumn.ReadOnly = (bool)dataRow["IsReadOnly"];
                    dataColumn.AutoIncrement = (bool)dataRow["IsAutoIncrement"];
                    dataColumn.Unique = (bool)dataRow["IsUnique"];
                    resultTable.Columns.Add(dataColumn);
                }
                DataRow dataRow_;
                while (dataReader.Read())
                {

                    dataRow_ = resultTable.NewRow();
                    // Columns were added in schema order, so index i here matches the reader's
                    // ordinal i.
                    for (var i = 0; i < resultTable.Columns.Count; i++)
                    {
                        dataRow_[i] = dataReader[i];
                    }
                    resultTable.Rows.Add(dataRow_);
                }
                return resultTable;
            }
           
        }

        #endregion
        /// <summary>
        /// Gets the table matching the query filled with data using Execution Reader and Loading into Table
        /// </summary>
        /// <param name="query">query to execute</param>
        /// <returns>DataTable.</returns>
        public override DataTable GetDataTableFast(string query)
        {
            lock (this)
            {
                // The elapsed time goes to Trace in milliseconds; a start and an end 45 ms apart
                // writes "Time Elapsed in Custom : 45".
                var startTime = DateTime.Now;
                
                    IDataReader dataReader;
                    // Uses its own command rather than sqlCommand; GetDataTableFromDataReader
                    // reads the reader to its end.
                    SQLiteCommand cmd = new SQLiteCommand(query, (SQLiteConnection)m_Connection);
                    dataReader = cmd.ExecuteReader();
                    var dataTable = this.GetDataTableFromDataReader(dataReader);

                    var elapsedSpan = System.DateTime.Now.Subtract(startTime);
                    System.Diagnostics.Trace.Write("Time Elapsed in Custom : " + elapsedSpan.TotalMilliseconds);
                    return dataTable;
                
            }

        }

        public DataRow QueryRow(string sql)
        {
            lock (this)
            {
                var result = QuerySQLite(sql);
                // Only the first row is returned, or null when the query yields none; any further
                // rows are dropped.
                return result.Rows.Count > 0 ? result.Rows[0] : null;
            }
        }

        public DataTable QuerySQLite(String sql)
        {
            lock (this)
            {

                // A fresh command on Connection keeps sqlCommand's text intact; a failing Fill
                // goes to the caller with no logging and no stats.
                SQLiteCommand sqlCmd = new SQLiteCommand();
                DataTable sqlResultTable = new DataTable();
                sqlCmd.Connection = (SQLiteConnection)this.Connection;
                sqlCmd.CommandText = sql;
                sqlCmd.CommandType = CommandType.Text;
                SQLiteDataAdapter returnAdapter = new SQLiteDataAdapter(sqlCmd);

                try
                {
                    returnAdapter.Fill(sqlResultTable);
                }
                catch (Exception e)
                {
                    throw e;
                }
                return sqlResultTable;
            }
        }

        /// <summary>
        /// Executes the query passed in the argument and returns the results as a DataTable
        /// </summary>
        /// <param name="query">Query string to be executed</param>
        /// <returns>a DataTable containing the results from the query</returns>
        public override DataTable Query(string query)
        {
            // This check is case-sensitive and needs a match past position 0: a query containing
            // exactly "FROM Pruefung" skips the redirects and runs on the shared path, while
            // "select * from pruefung" misses it, matches "FROM PRUEFUNG" below after upper-casing
            // and goes to GetDataTable.
            if (query.IndexOf("FROM Pruefung") > 0)
            {
            }
            else
            {
                // Queries on these tables go to GetDataTable. That call takes only this instance's
                // lock and logs no stats; on error it throws as the shared path does.
                if (query.ToUpper().IndexOf("GRENZWERTE") > 0) return this.GetDataTable(query);
                else if (query.ToUpper().IndexOf("FROM TRANSLATIONS") > 0) return this.GetDataTable(query);
                else if (query.ToUpper().IndexOf("FROM SETTINGS") > 0) return this.GetDataTable(query);
                else if (query.ToUpper().IndexOf("FROM KUNDEN") > 0) return this.GetDataTable(query);
                else if (query.ToUpper().IndexOf("FROM GERAETE") > 0) return this.GetDataTable(query);
                else if (query.ToUpper().IndexOf("FROM PRUEFUNG") > 0) return this.GetDataTable(query);
                else if (query.ToUpper().IndexOf("FROM VIEWQUESTIONS") > 0) return this.GetDataTable(query);
            }

            // The start time is taken before the locks, so time spent waiting for them counts
            // toward the logged duration.
            var qryTime = DateTools.UnixTimestampMillis;
            if (query.ToUpper().IndexOf("FROM KUNDEN") > 0) qryTime = DateTools.UnixTimestampMillis;
           
            // Locks are taken in a fixed order, first this instance and then the static sm_Mutex;
            // Reconnect in the catch block takes lock(this) again, which the same thread may do.
            lock (this)
            lock (sm_Mutex)
            {

                var retVal = new DataTable();
                // Only the text of the shared command changes; it keeps its connection and
                // timeout, and the adapter selects with that same command.
                this.sqlCommand.CommandText = query;
                SQLiteDataAdapter returnAdapter = new SQLiteDataAdapter(this.sqlCommand);
                returnAdapter.SelectCommand = this.sqlCommand;
                try
                {
                    returnAdapter.Fill(retVal);
                    // Stats are logged only on success, only when LogStats is on and a DataManager
                    // exists; the duration is the milliseconds since qryTime, cast to int.
                    if (LogStats && Globals.DataManager != null)
                    {
                        Globals.DataManager.LogSqlStats(query, (int)(DateTools.UnixTimestampMillis - qryTime));
                    }
                }
                catch (Exception e)
                {
                    Globals.Logger.LogException(e);
                    try
                    {
                        // A "disk I/O error" message triggers Reconnect so that later calls get a
                        // fresh connection, but this call still fails; errors raised while
                        // reconnecting or logging are logged and do not replace the original one.
                        if (e.Message.Contains("disk I/O error"))
                        {
                            try
                            {
                                this.Reconnect();
                            }
                            catch (Exception e1)
                            {
                                Globals.Logger.LogException(e1);
                            }
                        }
                        Globals.Logger.Error(e.Message);
                    }
                    catch (Exception e1)
                    {
                        Globals.Logger.LogException(e1);

                    }
                    // Every failure ends here, with the original exception wrapped and the query
                    // text in the message.
                    throw new TelverenDatabaseException("Unable to execute query: " + query, e);
                }
                return retVal;
            }
        }

        /// <summary>
        /// Executes the Query in the argument and returns the first data item contained in the resulting DataTable
        /// </summary>
        /// <param name="query">Query string to be executed</param>
        /// <returns>object contained in the first cell of the DataTable created by the query</returns>
        public override object GetValueByQuery(string query)
        {
            lock (this)
            {
                // ExecuteScalar returns the first column of the first row, null when there are no
                // rows and DBNull when that cell is NULL; nothing is logged and no stats are kept.
                this.sqlCommand.CommandText = query;
                return this.sqlCommand.ExecuteScalar();
            }
        }


        /// <summary>
        /// Executes the Query in the argument and returns the first data item contained in the resulting DataTable
        /// </summary>
        /// <param name="query">Query string to be executed</param>
        /// <returns>object contained in the first cell of the DataTable created by the query</returns>
        public override object GetValueByQuery(string query, object onNull)
        {
            lock (this)
            {
                // Goes through Query, so the routing, logging and wrapped exceptions are the same.
                // onNull is returned both when there are no rows and when the first cell is NULL;
                // a COUNT(*) query always yields one row, so Count gets the real number.
                DataTable retVal = this.Query(query);

                object s;

                if (retVal.Rows.Count > 0 && !(retVal.Rows[0].ItemArray[0] is DBNull))
                {
                    s = retVal.Rows[0].ItemArray[0];
                }
                else
                {
                    s = onNull;
                }

                return s;
            }
        }

        /// <summary>
        /// Executes the query passed in the argument and returns all data rows as T type objects
        /// </summary>
        /// <typeparam name="T">Type of object to be returned</typeparam>
        /// <param name="query">Query String to be executed</param>
        /// <returns>generic List of T type object containing one or many instances of type T</returns>
        public override List<T> Query<T>(string query)
        {
            lock (this)
            {
                List<T> retVal = new List<T>();
                foreach (DataRow row in this.Query(query).Rows)
                {
                    Type type = typeof(T);
                    // T needs a public constructor taking a single DataRow; without one
                    // GetConstructor returns null and the Invoke throws NullReferenceException. An
                    // empty result gives an empty list.
                    retVal.Add((T)type.GetConstructor(new Type[] { typeof(DataRow) }).Invoke(new object[] { row }));
                }
                return retVal;
            }
        }

        /// <summary>
        /// Executes the query and returns the resulting row as a T type object.
        /// Usually known as ORM.
        /// Please be aware that the object type T must offer a Constructor with 
        /// a DataRow as single argument
        /// </summary>
        /// <typeparam name="T">Type of object to be returned</typeparam>
        /// <param name="query">Query String to be executed</param>
        /// <returns>Object of T type</returns>
        public override T EntityQuery<T>(string query)
        {
            lock (this)
            {
                // When the query yields no rows, row is null and is still passed to T's DataRow
                // constructor.
                DataRow row = this.EntityQuery(query);
                Type type = typeof(T);
                return (T)type.GetConstructor(new Type[] { typeof(DataRow) }).Invoke(new object[] { row });
            }
        }

        /// <summary>
        /// Executes the query passed in the argument and returns the first row as a single
        /// data row
        /// </summary>
        /// <param name="qry">Query String to be executed</param>
        /// <returns>first row of the executed query as DataRow</returns>
        public override DataRow EntityQuery(string qry)
        {
            lock (this)
            {
                DataRow row = null;

                // Errors are logged with the statement text and then rethrown; a failure while
                // logging is logged too and does not mask the original exception. No rows gives
                // null.
                try
                {
                    DataTable result = this.Query(qry);
                    if (result.Rows.Count > 0)
                    {
                        row = result.Rows[0];
                    }
                }
                catch (Exception e)
                {
                    try
                    {
                        Globals.Logger.Error("Unable to execute statement: " + qry);
                        Globals.Logger.LogException(e);
                    }
                    catch (Exception ex)
                    {
                        Globals.Logger.LogException(ex);
                    }
                    throw e;
                }

                return row;
            }
        }

        /// <summary>
        /// Returns a SQLTransaction instance
        /// </summary>
        /// <returns>SQLTransaction</returns>
        public IDbTransaction BeginTransaction()
        {
            lock (this)
            {

                // The caller owns the returned transaction and must commit or roll it back; it is
                // opened on m_Connection, the connection the shared command is bound to.
                return m_Connection.BeginTransaction();
            }
        }

        /// <summary>
        /// Runs one non-query through the shared sqlCommand. The connection argument serves only as
        /// a guard: when it is null, nothing runs and no stats are logged.
        /// </summary>
        private void executeStatement(string statement, IDbConnection connection)
        {
            lock (this)
            {
                if (connection == null) return;
                var qryTime = DateTools.UnixTimestampMillis;
                var retVal = -1;
                this.sqlCommand.CommandText = statement;
                
                try
                {
                    retVal = this.sqlCommand.ExecuteNonQuery();
                }
                catch (SQLiteException sEx)
                { 
                    // Errors whose text contains "duplicate column name" or "already exists" are
                    // ignored, so running an ADD COLUMN or CREATE TABLE a second time raises
                    // nothing; retVal stays -1 and stats are still logged. Any other SQLite error
                    // propagates.
                    if(sEx.ToString().IndexOf("duplicate column name") > 0 || sEx.ToString().IndexOf("already exists") > 0)
                    {

                    }
                    else
                    throw sEx;
                }
                catch (InvalidOperationException oE)
                {
                    Globals.Logger.LogException(oE);
                    // A closed connection is repaired once: Reconnect, restart the timer and retry
                    // the statement. If the retry fails, its error is logged and the first
                    // InvalidOperationException is thrown; other InvalidOperationExceptions are
                    // rethrown unchanged.
                    if (oE.Message.Contains("Database is not open"))
                    {
                        try
                        {
                            this.Reconnect();
                            qryTime = DateTools.UnixTimestampMillis;
                            retVal = -1;
                            this.sqlCommand.CommandText = statement;
                            retVal = this.sqlCommand.ExecuteNonQuery();
                        }
                        catch (Exception oE1 )
                        {
                            Globals.Logger.LogException(oE1);
                            throw oE;
                        }
                    }
                    else throw;
                }
                // Reached after success, after an ignored duplicate error or after a successful
                // retry; the duration is measured from qryTime, which the retry resets.
                if (LogStats && Globals.DataManager != null)
                {
                    Globals.DataManager.LogSqlStats(statement, (int)(DateTools.UnixTimestampMillis - qryTime));
                }
            }
        }

        public override void ExecuteStatement(string statement, bool onlyInMemory)
        {
            lock (this)
            {
                // Always runs on m_Connection; when onlyInMemory is false it also runs for
                // f_Connection, which executeStatement skips while that connection is null.
                this.executeStatement(statement, this.m_Connection);
                if (onlyInMemory == false) this.executeStatement(statement, this.f_Connection);
            }
        }

        public override void ExecuteStatement(string statement)
        {
            lock (this)
            {
                this.executeStatement(statement, this.m_Connection);
            }
        }

        /// <summary>
        /// Retrieves the row ID of the last row inserted on this connection
        /// </summary>
        /// <param name="tableName">name of the table</param>
        /// <returns>last inserted row id</returns>
        public override int LastInsertedId(string tableName)
        {
            lock (this)
            {
                // last_insert_rowid gives the rowid of the latest successful INSERT on this
                // connection in any table, or 0 if there was none.
                this.sqlCommand.CommandText = "SELECT last_insert_rowid()";
                // The scalar arrives boxed as long and has to be unboxed as long before narrowing;
                // a rowid above 2,147,483,647 wraps in an unchecked context.
                int result = (int)(long)sqlCommand.ExecuteScalar();

                return result;

            }
        }

        public override int Count(string from, string where)
        {
            lock (this)
            {
                // from and where are pasted into the SQL unquoted, so where must be a non-empty
                // condition; Count("Kunden", "Id > 5") runs SELECT COUNT(*) FROM Kunden WHERE Id >
                // 5, and the long result is converted to int, with 0 used if the cell is NULL.
                return Convert.ToInt32(GetValueByQuery("SELECT COUNT(*) FROM " + from + " WHERE " + where, 0));
            }
        }

        public override string ToString()
        {
            // Returns the bare file name, which is null if FileInfo failed in the constructor.
            return this.FileName;
        }
    }
}
