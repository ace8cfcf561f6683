// Stand-in for SQL Server (see README): the SQLite file behind it. SQL runs unchanged; values
// keep one text form (a Guid as its "D" string, a date as "yyyy-MM-dd HH:mm:ss.fff"), and column
// types come from the declared types of the tables.
using System;
using System.Collections.Generic;
using System.Globalization;
using Mono.Data.Sqlite;

namespace Norrania.Stubs.SqlServer
{
    public enum TdsType
    {
        NVarChar,
        Int,
        BigInt,
        Bit,
        DateTime,
        Guid,
        Float
    }

    public class Result
    {
        public string[] Names;
        public TdsType[] Types;
        public List<object[]> Rows = new List<object[]>();
    }

    public class Database
    {
        private readonly SqliteConnection _connection;
        private readonly object _lock = new object();

        public Database(string fileName)
        {
            _connection = new SqliteConnection("Data Source=" + fileName);
            _connection.Open();
        }

        /// <summary>
        /// Runs each statement of a script; a table or index that already exists is kept.
        /// </summary>
        public void RunScript(string script)
        {
            foreach (string statement in script.Split(';'))
            {
                if (statement.Trim().Length == 0)
                    continue;
                try
                {
                    int recordsAffected;
                    Execute(statement, null, out recordsAffected);
                }
                catch (SqliteException exc)
                {
                    // SQL Server itself reports an error when CREATE names an existing table.
                    // Here, SQLite's message text is matched so that the statement is skipped
                    // instead.
                    if (!exc.Message.Contains("already exists"))
                        throw;
                }
            }
        }

        public List<Result> Execute(string sql, IEnumerable<KeyValuePair<string, object>> parameters, out int recordsAffected)
        {
            var results = new List<Result>();
            lock (_lock)
            {
                using (SqliteCommand command = _connection.CreateCommand())
                {
                    command.CommandText = sql;
                    if (parameters != null)
                        foreach (KeyValuePair<string, object> parameter in parameters)
                            command.Parameters.AddWithValue(parameter.Key, ToSqlite(parameter.Value));

                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount == 0)
                                continue;
                            var result = new Result { Names = new string[reader.FieldCount], Types = new TdsType[reader.FieldCount] };
                            while (reader.Read())
                            {
                                var row = new object[reader.FieldCount];
                                for (int i = 0; i < row.Length; i++)
                                    row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                                result.Rows.Add(row);
                            }
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                result.Names[i] = reader.GetName(i);
                                // The type comes from the declared column type or, when that gives
                                // no match, from the first row's value. A column with no rows and
                                // no matching declared type is reported as NVarChar, whereas SQL
                                // Server reports each column's real type.
                                result.Types[i] = TypeOf(reader.GetDataTypeName(i), result.Rows.Count > 0 ? result.Rows[0][i] : null);
                            }
                            results.Add(result);
                        } while (reader.NextResult());
                        recordsAffected = reader.RecordsAffected;
                    }
                }
            }
            return results;
        }

        private static TdsType TypeOf(string declaredType, object value)
        {
            string type = (declaredType ?? string.Empty).ToLowerInvariant();
            if (type.Contains("uniqueidentifier")) return TdsType.Guid;
            if (type.StartsWith("bit")) return TdsType.Bit;
            if (type.Contains("date")) return TdsType.DateTime;
            if (type.Contains("bigint")) return TdsType.BigInt;
            if (type.Contains("int")) return TdsType.Int;
            if (type.Contains("char") || type.Contains("text")) return TdsType.NVarChar;
            if (value is Guid) return TdsType.Guid;
            if (value is bool) return TdsType.Bit;
            if (value is DateTime) return TdsType.DateTime;
            if (value is double || value is float || value is decimal) return TdsType.Float;
            if (value is long) return (long)value > int.MaxValue || (long)value < int.MinValue ? TdsType.BigInt : TdsType.Int;
            if (value is int || value is short || value is byte) return TdsType.Int;
            return TdsType.NVarChar;
        }

        private static object ToSqlite(object value)
        {
            if (value == null) return DBNull.Value;
            if (value is Guid) return ((Guid)value).ToString("D");
            if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            if (value is bool) return (bool)value ? 1L : 0L;
            if (value is int || value is short || value is byte) return Convert.ToInt64(value);
            return value;
        }
    }
}
