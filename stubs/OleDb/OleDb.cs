/*
 * Stand-in for the Jet OLE DB provider (Microsoft.Jet.OLEDB.4.0), which exists only on 32-bit
 * Windows. It is compiled into SelnoMex and takes the place of the framework's System.Data.OleDb
 * types (warning CS0436), with only the members the program uses. The work goes to SQLite through
 * Mono.Data.Sqlite: the connection string's Data Source names an SQLite file (lanravan2.esc, built
 * from lanravan2.sql). Only an existing file is opened, and SQLite's errors come out as
 * OleDbException. The one piece of Jet dialect translated is its boolean words: yes and no, as
 * whole words outside quoted strings, become 1 and 0.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbException : DbException
    {
        public OleDbException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public sealed class OleDbConnection
    {
        private readonly string _path;
        internal SqliteConnection Sqlite;
        internal readonly List<OleDbDataReader> Readers = new List<OleDbDataReader>();

        public OleDbConnection(string connectionString)
        {
            // "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=<folder>\lanravan2.esc": the folder is
            // a Windows path on Windows and a Unix one elsewhere, joined with a backslash.
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            object source;
            builder.TryGetValue("Data Source", out source);
            _path = Convert.ToString(source).Replace('\\', Path.DirectorySeparatorChar);
        }

        public void Open()
        {
            // Jet never creates a database on open; neither does this.
            if (!File.Exists(_path))
                throw new OleDbException("Could not find file '" + _path + "'.", null);
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            builder.DataSource = _path;
            builder.FailIfMissing = true;
            SqliteConnection sqlite = new SqliteConnection(builder.ConnectionString);
            try
            {
                sqlite.Open();
            }
            catch (SqliteException e)
            {
                sqlite.Dispose();
                throw new OleDbException(e.Message, e);
            }
            Sqlite = sqlite;
        }

        public void Close()
        {
            // As with OLE DB, closing the connection closes the readers still open on it.
            foreach (OleDbDataReader reader in Readers)
                reader.Close();
            Readers.Clear();
            if (Sqlite != null)
                Sqlite.Close();
            Sqlite = null;
        }
    }

    public sealed class OleDbCommand
    {
        private static readonly Regex JetBoolean =
            new Regex(@"'[^']*'|""[^""]*""|\b(yes|no)\b", RegexOptions.IgnoreCase);

        public OleDbCommand()
        {
            CommandType = CommandType.Text;
            CommandTimeout = 30;
        }

        public OleDbCommand(string commandText, OleDbConnection connection) : this()
        {
            CommandText = commandText;
            Connection = connection;
        }

        public CommandType CommandType { get; set; }
        public int CommandTimeout { get; set; }
        public string CommandText { get; set; }
        public OleDbConnection Connection { get; set; }

        public OleDbDataReader ExecuteReader(CommandBehavior behavior)
        {
            SqliteCommand command = Prepare();
            try
            {
                OleDbDataReader reader = new OleDbDataReader(command, command.ExecuteReader(behavior));
                Connection.Readers.Add(reader);
                return reader;
            }
            catch (SqliteException e)
            {
                command.Dispose();
                throw new OleDbException(e.Message, e);
            }
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = Prepare())
            {
                try
                {
                    return command.ExecuteNonQuery();
                }
                catch (SqliteException e)
                {
                    throw new OleDbException(e.Message, e);
                }
            }
        }

        private SqliteCommand Prepare()
        {
            if (Connection == null || Connection.Sqlite == null)
                throw new InvalidOperationException("The connection is not open.");
            SqliteCommand command = new SqliteCommand(ToSqlite(CommandText), Connection.Sqlite);
            command.CommandTimeout = CommandTimeout;
            return command;
        }

        // Jet's yes/no are its boolean constants; quoted strings are left as they are.
        private static string ToSqlite(string jetSql)
        {
            return JetBoolean.Replace(jetSql, m => !m.Groups[1].Success ? m.Value
                : m.Value.Equals("yes", StringComparison.OrdinalIgnoreCase) ? "1" : "0");
        }
    }

    public sealed class OleDbDataReader
    {
        private readonly SqliteCommand _command;
        private readonly SqliteDataReader _reader;

        internal OleDbDataReader(SqliteCommand command, SqliteDataReader reader)
        {
            _command = command;
            _reader = reader;
        }

        public bool Read()
        {
            try
            {
                return _reader.Read();
            }
            catch (SqliteException e)
            {
                throw new OleDbException(e.Message, e);
            }
        }

        public int GetInt32(int ordinal)
        {
            return _reader.GetInt32(ordinal);
        }

        public string GetString(int ordinal)
        {
            return _reader.GetString(ordinal);
        }

        public bool GetBoolean(int ordinal)
        {
            return _reader.GetBoolean(ordinal);
        }

        public void Close()
        {
            _reader.Close();
            _command.Dispose();
        }
    }
}
