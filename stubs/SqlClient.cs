// Stand-in for System.Data.SqlClient: each database is a local SQLite file
// <Application.persistentDataPath>/<database>.db (Microsoft.Data.Sqlite), no network.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlException : Exception
    {
        public SqlException(string message, Exception inner) : base(message, inner) { }
    }

    public class SqlConnection : IDisposable
    {
        internal readonly SqliteConnection Db;
        readonly string file;

        public SqlConnection(string connectionString)
        {
            string name = "";
            foreach (var part in connectionString.Split(';'))
            {
                var kv = part.Split('=', 2);
                // Only the database key is read; server, credentials and other keys are ignored,
                // where SqlClient would use them to reach a SQL Server.
                if (kv.Length == 2 && kv[0].Trim().Equals("database", StringComparison.OrdinalIgnoreCase)) name = kv[1].Trim();
            }
            file = Path.Combine(UnityEngine.Application.persistentDataPath, name + ".db");
            Db = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString());
        }

        public ConnectionState State => Db.State;

        public void Open()
        {
            try
            {
                Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
                bool fresh = !File.Exists(file);
                Db.Open();
                if (!fresh) return;
                using var c = Db.CreateCommand();
                // A new file is given the schema from schema.sql; SqlClient's Open runs no script.
                c.CommandText = "PRAGMA journal_mode=WAL;" + SqlCommand.ToSqlite(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
                c.ExecuteNonQuery();
            }
            catch (SqliteException e)
            {
                throw new SqlException(e.Message, e);
            }
        }

        public void Close() => Db.Close();
        public void Dispose() => Db.Dispose();
        public SqlCommand CreateCommand() => new SqlCommand { Connection = this };
    }

    public class SqlParameter
    {
        internal readonly string Name;
        internal readonly object Value;
        public SqlParameter(string name, object value) { Name = name; Value = value; }
    }

    public class SqlParameterCollection : List<SqlParameter>
    {
        public SqlParameter AddWithValue(string name, object value)
        {
            var p = new SqlParameter(name, value);
            Add(p);
            return p;
        }
    }

    public class SqlCommand
    {
        public string CommandText { get; set; }
        public SqlConnection Connection { get; set; }
        public SqlParameterCollection Parameters { get; } = new SqlParameterCollection();

        // T-SQL forms the app sends: TOP (n) -> LIMIT n, N'..' -> '..', string + -> ||.
        internal static string ToSqlite(string sql)
        {
            var top = Regex.Match(sql, @"\bTOP\s*\((\d+)\)");
            if (top.Success) sql = sql.Remove(top.Index, top.Length) + " LIMIT " + top.Groups[1].Value;
            return Regex.Replace(sql, @"\bN'", "'").Replace(" + ", " || ");
        }

        public SqlDataReader ExecuteReader()
        {
            var c = Connection.Db.CreateCommand();
            c.CommandText = ToSqlite(CommandText);
            foreach (var p in Parameters) c.Parameters.AddWithValue(p.Name, p.Value);
            return new SqlDataReader(c.ExecuteReader());
        }
    }

    public class SqlDataReader
    {
        internal readonly SqliteDataReader R;
        internal SqlDataReader(SqliteDataReader r) { R = r; }

        public bool Read() => R.Read();
        public object this[int i] => Get(i);
        public object this[string name] => Get(R.GetOrdinal(name));

        // Typed by the declared column type: BIT -> bool, IMAGE -> byte[], NULL -> DBNull.
        internal object Get(int i)
        {
            if (R.IsDBNull(i)) return DBNull.Value;
            switch (R.GetDataTypeName(i).ToUpperInvariant())
            {
                case "BIT": return R.GetInt64(i) != 0;
                case "IMAGE": return R.GetFieldValue<byte[]>(i);
                // Other values come as SQLite stores them, so an integer gives a long where
                // SqlClient gives an int for an INT column.
                default: return R.GetValue(i);
            }
        }
    }

    public class SqlDataAdapter
    {
        public SqlCommand SelectCommand { get; }

        public SqlDataAdapter(string sql, string connectionString)
        {
            SelectCommand = new SqlCommand { CommandText = sql, Connection = new SqlConnection(connectionString) };
        }

        public int Fill(DataSet ds)
        {
            var conn = SelectCommand.Connection;
            conn.Open();
            try
            {
                var r = SelectCommand.ExecuteReader();
                var t = new DataTable("Table");
                // Every column is typed object, while SqlDataAdapter.Fill types columns by their
                // fields' types.
                for (int i = 0; i < r.R.FieldCount; i++) t.Columns.Add(r.R.GetName(i), typeof(object));
                while (r.Read())
                {
                    var row = t.NewRow();
                    for (int i = 0; i < t.Columns.Count; i++) row[i] = r.Get(i);
                    t.Rows.Add(row);
                }
                ds.Tables.Add(t);
                return t.Rows.Count;
            }
            finally
            {
                conn.Close();
            }
        }
    }
}
