// Stand-in for the Microsoft Jet OLE DB provider, which Mono does not have: the System.Data.OleDb
// classes that GWDataAccess uses, with only the members it calls, handing on to SQLite through
// Mono.Data.Sqlite. Compiled into CommBaseFunc only where the real provider is missing. The file
// that the connection string's Data Source names is an SQLite database; when it does not exist it
// is created from the GWManage.sql that ships beside the program.
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal readonly SqliteConnection Connection;
        private readonly string path;

        public OleDbConnection(string connectionString)
        {
            foreach (string part in connectionString.Split(';'))
            {
                string[] pair = part.Split(new char[] { '=' }, 2);
                if (pair.Length == 2 && pair[0].Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                    path = pair[1].Trim().Replace('\\', Path.DirectorySeparatorChar);
            }
            Connection = new SqliteConnection("Data Source=" + path);
        }

        public void Open()
        {
            bool create = !File.Exists(path);
            Connection.Open();
            if (create)
            {
                string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GWManage.sql"));
                using (SqliteTransaction tr = Connection.BeginTransaction())
                using (SqliteCommand cmd = new SqliteCommand(script, Connection, tr))
                {
                    cmd.ExecuteNonQuery();
                    tr.Commit();
                }
            }
        }

        public void Close()
        {
            Connection.Close();
        }
    }

    public class OleDbCommand
    {
        internal readonly SqliteCommand Command;
        public readonly OleDbParameterCollection Parameters;

        public OleDbCommand(string sql, OleDbConnection connection)
        {
            Command = new SqliteCommand(sql, connection.Connection);
            Parameters = new OleDbParameterCollection(Command);
        }

        public int ExecuteNonQuery()
        {
            return Command.ExecuteNonQuery();
        }
    }

    public class OleDbParameterCollection
    {
        private readonly SqliteCommand command;

        internal OleDbParameterCollection(SqliteCommand command)
        {
            this.command = command;
        }

        // "?" markers are bound by position, as Jet does
        public SqliteParameter AddWithValue(string name, object value)
        {
            SqliteParameter p = new SqliteParameter();
            p.Value = value;
            command.Parameters.Add(p);
            return p;
        }
    }

    public class OleDbDataAdapter : IDisposable
    {
        private readonly SqliteDataAdapter adapter;

        public OleDbDataAdapter(string sql, OleDbConnection connection)
        {
            adapter = new SqliteDataAdapter(sql, connection.Connection);
        }

        public OleDbDataAdapter(OleDbCommand command)
        {
            adapter = new SqliteDataAdapter(command.Command);
        }

        public int Fill(DataTable table)
        {
            return adapter.Fill(table);
        }

        public void Dispose()
        {
            adapter.Dispose();
        }
    }
}
