// Stand-in for the Jet OLE DB provider, built only off Windows: Mono's System.Data.OleDb is not
// implemented and Jet exists only on Windows. The Data Source file of the connection string is
// opened as an existing SQLite database, and Fill runs the SELECT it was given through Mono.Data.Sqlite.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal SqliteConnection Connection { get; }

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder settings = new DbConnectionStringBuilder() { ConnectionString = connectionString };
            Connection = new SqliteConnection(new SqliteConnectionStringBuilder()
            {
                DataSource = settings["Data Source"].ToString().Replace('\\', '/'),
                FailIfMissing = true
            }.ToString());
        }

        public void Close()
        {
            Connection.Close();
        }
    }

    public class OleDbDataAdapter
    {
        private readonly SqliteDataAdapter adapter;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            adapter = new SqliteDataAdapter(selectCommandText, selectConnection.Connection);
        }

        public int Fill(DataTable dataTable)
        {
            return adapter.Fill(dataTable);
        }
    }
}
