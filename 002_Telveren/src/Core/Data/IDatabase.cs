using System;
using System.Collections.Generic;
using System.Data;

namespace Telveren.Core.Data
{
    /// <summary>
    /// A database connection as the data layer and the program use it (AbstractDatabase's public
    /// surface).
    /// </summary>
    public interface IDatabase
    {
        bool LogStats { get; set; }

        void Connect();
        void Disconnect();
        bool Ping();
        void closeHandle();
        IDbConnection Connection { get; }

        DataTable Query(string query);
        List<T> Query<T>(string query) where T : PersistentObject;
        Dictionary<object, T> Query<T>(string query, string groupBy) where T : PersistentObject;
        DataTable GetDataTable(string sql);
        DataTable GetDataTableFast(string query);
        object GetValueByQuery(string query);
        object GetValueByQuery(string query, object onNull);
        T EntityQuery<T>(string query);
        DataRow EntityQuery(string qry);

        void ExecuteStatement(string statement);
        void ExecuteStatement(string statement, bool onlyInMemory);
        long ExecuteInsert(string tableName, string statement);
        int LastInsertedId(string tableName);
        int Count(string from, string where);
        bool TableExists(string tablename);

        string ToSql(object value);
        string QuoteField(string field);
        string QuotePrefix { get; }
        string QuoteSuffix { get; }
        string DateTimeFormat { get; }
        SqlType MapType2Sql(Type t);
    }
}
