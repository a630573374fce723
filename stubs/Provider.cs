// Stand-in for the data-provider framework's Elrevia.Data.Provider namespace: only what the explorer calls,
// doing the work on MariaDB through MySqlConnector.
using System;
using System.Data;
using Elrevia.Data.Common;
using Elrevia.Data.Schema;
using MySqlConnector;

namespace Elrevia.Data.Provider
{
	public class BdpException : Exception
	{
		public BdpException(string message) : base(message) {}
	}

	/// <summary>
	/// Maps the keys database, hostname, username and password of its connection string onto a MariaDB connection.
	/// </summary>
	public class BdpConnection
	{
		MySqlConnection connection;
		string connectionString = "";
		string connectionOptions = "";

		public event StateChangeEventHandler StateChange;

		public BdpConnection() {}

		public BdpConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public string ConnectionString
		{
			get { return connectionString; }
			set { connectionString = value ?? ""; }
		}

		public string ConnectionOptions
		{
			get { return connectionOptions; }
			set { connectionOptions = value ?? ""; }
		}

		public ConnectionState State
		{
			get { return connection == null ? ConnectionState.Closed : connection.State; }
		}

		internal MySqlConnection Connection
		{
			get { return connection; }
		}

		public void Open()
		{
			MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
			builder.Server = BdpMetaDataHelper.GetValueForKey(connectionString, "hostname") ?? "localhost";
			builder.Database = BdpMetaDataHelper.GetValueForKey(connectionString, "database") ?? "";
			builder.UserID = BdpMetaDataHelper.GetValueForKey(connectionString, "username") ?? "";
			builder.Password = BdpMetaDataHelper.GetValueForKey(connectionString, "password") ?? "";
			// Every open reaches the server, so a database that has gone is reported.
			builder.Pooling = false;
			connection = new MySqlConnection(builder.ConnectionString);
			connection.StateChange += delegate(object sender, StateChangeEventArgs e)
			{
				if (StateChange != null)
					StateChange(this, e);
			};
			connection.Open();
		}

		public void Close()
		{
			if (connection != null)
				connection.Close();
		}

		public ISQLMetaData GetMetaData()
		{
			return new MySqlMetaData(this);
		}
	}

	/// <summary>
	/// Runs its text on its connection; TableDirect reads all rows of the named table.
	/// </summary>
	public class BdpCommand
	{
		CommandType commandType = CommandType.Text;
		string commandText = "";
		BdpConnection connection;

		public CommandType CommandType
		{
			get { return commandType; }
			set { commandType = value; }
		}

		public string CommandText
		{
			get { return commandText; }
			set { commandText = value; }
		}

		public BdpConnection Connection
		{
			get { return connection; }
			set { connection = value; }
		}

		MySqlCommand CreateCommand()
		{
			string text = commandText;
			if (commandType == CommandType.TableDirect)
				text = "SELECT * FROM " + MySqlMetaData.QualifiedName(commandText);
			return new MySqlCommand(text, connection.Connection);
		}

		public IDataReader ExecuteReader()
		{
			return CreateCommand().ExecuteReader();
		}

		public int ExecuteNonQuery()
		{
			return CreateCommand().ExecuteNonQuery();
		}
	}

	/// <summary>
	/// Copies the rows of SourceCommand into a new table DestinationTable on Destination, keeping Trace
	/// (one row a table: number, source, destination, rows copied, state) up to date while it works.
	/// </summary>
	public class BdpCopyTable
	{
		BdpCommand sourceCommand;
		BdpConnection destination;
		string destinationTable = "";
		DataTable trace = BdpMetaDataHelper.GetDataMigrationTrace();

		public BdpCommand SourceCommand
		{
			get { return sourceCommand; }
			set { sourceCommand = value; }
		}

		public BdpConnection Destination
		{
			get { return destination; }
			set { destination = value; }
		}

		public string DestinationTable
		{
			get { return destinationTable; }
			set { destinationTable = value; }
		}

		public DataTable Trace
		{
			get { return trace; }
		}

		public void Copy()
		{
			DataRow traceRow = trace.NewRow();
			traceRow[0] = trace.Rows.Count + 1;
			traceRow[1] = sourceCommand.CommandText;
			traceRow[2] = destinationTable;
			traceRow[3] = 0;
			traceRow[4] = BdpResources.GetString("CopyTable.Copying");
			trace.Rows.Add(traceRow);
			try
			{
				if (sourceCommand.Connection.State != ConnectionState.Open)
					sourceCommand.Connection.Open();
				if (destination.State != ConnectionState.Open)
					destination.Open();

				DataTable rows = new DataTable();
				using (IDataReader reader = sourceCommand.ExecuteReader())
					rows.Load(reader);
				DataTable columns = sourceCommand.Connection.GetMetaData().GetColumns(sourceCommand.CommandText, "", ColumnType.Columns);
				foreach (string ddl in destination.GetMetaData().GetSchemaCreate().GetDDL(ObjectType.Table, destinationTable, "", columns))
					new MySqlCommand(ddl, destination.Connection).ExecuteNonQuery();

				string names = "", values = "";
				for (int i = 0; i < rows.Columns.Count; i++)
				{
					names += (i > 0 ? ", " : "") + MySqlMetaData.Quote(rows.Columns[i].ColumnName);
					values += (i > 0 ? ", " : "") + "@p" + i;
				}
				string insert = "INSERT INTO " + MySqlMetaData.QualifiedName(destinationTable) + " (" + names + ") VALUES (" + values + ")";
				int copied = 0;
				foreach (DataRow row in rows.Rows)
				{
					MySqlCommand command = new MySqlCommand(insert, destination.Connection);
					for (int i = 0; i < rows.Columns.Count; i++)
						command.Parameters.AddWithValue("@p" + i, row[i]);
					command.ExecuteNonQuery();
					traceRow[3] = ++copied;
				}
				traceRow[4] = BdpResources.GetString("CopyTable.Done");
			}
			catch (Exception e)
			{
				traceRow[4] = e.Message;
				throw new BdpException(e.Message);
			}
		}
	}
}
