using System;
using System.Collections.Generic;
using System.Data;
#if !MONO
using System.Data.Common;
#endif

namespace Telveren.Core.Data
{
    public abstract class AbstractDatabase : IDatabase
    {
        private bool _LogStats = false;
        public bool LogStats { get { return _LogStats; } set { _LogStats = value; } }

        public abstract void Connect();
        public abstract void Disconnect();
        public abstract bool Ping();

        public string ToSql(object value)
        {
            if (value == null || value is System.DBNull)
            {
                return "NULL";
            }
            else if (value is string)
            {
                return "'" + ((string)value).Replace("'", "''") + "'";
            }
            else if (value is int)
            {
                return value.ToString();
            }
            else if (value is double)
            {
                return ((double)value).ToString().Replace(",", ".");
            }
            else
            {
                throw new TelverenDatabaseException("Unsupported value type " + value.GetType().Name);
            }
        }

        public abstract string QuotePrefix { get; }
        public abstract string QuoteSuffix { get; }
        public string QuoteField(string field) { return QuotePrefix + field + QuoteSuffix; }

        public abstract string DateTimeFormat { get; }

        public abstract IDbConnection Connection { get; }

        public abstract DataTable Query(string query);

        public Dictionary<object, T> Query<T>(string query, string groupBy)
            where T : PersistentObject
        {
            return null;
        }

        public abstract DataTable GetDataTableFast(string query);

        public abstract DataTable GetDataTable(string sql);

        public abstract object GetValueByQuery(string query);
        public abstract object GetValueByQuery(string query, object onNull);

        public abstract void ExecuteStatement(string statement);

        public virtual long ExecuteInsert(string tableName, string statement)
        {
            ExecuteStatement(statement);
            return LastInsertedId(tableName);
        }

        public abstract void ExecuteStatement(string statement, bool onlyInMemory);

        public abstract void closeHandle();

        public abstract T EntityQuery<T>(string query);
        public abstract DataRow EntityQuery(string qry);

        public abstract List<T> Query<T>(string query) 
            where T : PersistentObject;

        public virtual SqlType MapType2Sql(Type t)
        {
            SqlType retVal;
            if (t == typeof(string))
            {
                retVal = new SqlType("VARCHAR", 255, true);
            }
            else if (t == typeof(int?))
            {
                retVal = new SqlType("INT", 11, true);
            }
            else if (t == typeof(int))
            {
                retVal = new SqlType("INT", 11, false);
            }
            else if (t == typeof(DateTime?))
            {
                retVal = new SqlType("DateTime", null, true);
            }
            else if (t == typeof(DateTime))
            {
                retVal = new SqlType("DateTime", null, false);
            }
            else if (t == typeof(bool?))
            {
                retVal = new SqlType("TINYINT", 1, true);
            }
            else if (t == typeof(bool))
            {
                retVal = new SqlType("TINYINT", 1, false);
            }
            else
            {
                retVal = new SqlType("Unsupported type " + t.Name, 0, true);
            }
            return retVal;
        }

        public abstract int LastInsertedId(string tableName);

        public abstract int Count(string from, string where);

        public bool TableExists(string tablename)
        {
            string qry = @"SELECT count(name)FROM sqlite_master WHERE type = 'table' AND name = " + ToSql(tablename);

            return Convert.ToInt16(this.GetValueByQuery(qry)) > 0;
        }


    }
}
