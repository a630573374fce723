// Stand-in for the data-provider framework's Elrevia.Data.Schema namespace: only what the explorer calls,
// reading MariaDB's information_schema through MySqlConnector.
using System;
using System.Collections;
using System.Data;
using System.Text;
using Elrevia.Data.Provider;
using MySqlConnector;

namespace Elrevia.Data.Schema
{
	public enum TableType { Tables, Views, Synonyms }
	public enum ProcedureType { Procedures, Functions }
	public enum ColumnType { Columns }
	public enum ObjectType { Table }

	[Flags]
	public enum IndexType { Primary = 1, Unique = 2, Non_Unique = 4, Clustered = 8, Sort = 16 }

	/// <summary>
	/// The blb names are other names of the same properties.
	/// </summary>
	public enum MetaDataProps
	{
		SCHEMANAME, COLUMNNAME, QUOTEIDENT, TABLENAMEDELIM, TABLENAME,
		blbSchemaName = SCHEMANAME, blbTableName = COLUMNNAME, blbPreferQuote = QUOTEIDENT,
		blbQuotedTableName = TABLENAMEDELIM, blbUnquotedTableName = TABLENAME
	}

	public interface ISQLDataSource
	{
		string[] GetProviders();
		string[] GetConnections(string providerName);
		string[] GetDbObjectTypes(string providerName);
	}

	public interface ISQLSchemaCreate
	{
		void DropObject(ObjectType type, string name, string owner);
		string[] GetDDL(ObjectType type, string name, string owner, DataTable columns);
	}

	public interface ISQLMetaData
	{
		DataTable GetTables(string filter, TableType type);
		DataTable GetProcedures(string filter, ProcedureType type);
		DataTable GetColumns(string tableName, string columnName, ColumnType type);
		DataTable GetProcedureParams(string procName, string paramName);
		DataTable GetIndices(string tableName, IndexType type);
		void SetProperty(MetaDataProps property, object value);
		void GetProperty(MetaDataProps property, out object value);
		ISQLSchemaCreate GetSchemaCreate();
	}

	public class BdpMetaDataHelper
	{
		/// <summary>
		/// The value of key in a key=value; string, ignoring case and spaces around the key; null when absent.
		/// </summary>
		public static string GetValueForKey(string options, string key)
		{
			foreach (string pair in (options ?? "").Split(';'))
			{
				int pos = pair.IndexOf('=');
				if (pos > 0 && String.Compare(pair.Substring(0, pos).Trim(), key, true) == 0)
					return pair.Substring(pos + 1);
			}
			return null;
		}

		public static DataTable GetDataMigrationTrace()
		{
			DataTable trace = new DataTable("DataMigrationTrace");
			foreach (string column in new string[] { "No", "Source", "Destination", "Rows", "State" })
				trace.Columns.Add(column);
			return trace;
		}

		/// <summary>
		/// The name as the destination writes it: quoted when its connection prefers quoting.
		/// </summary>
		public static string GetQuotedName(ISQLMetaData source, ISQLMetaData destination, string schema, string name)
		{
			destination.SetProperty(MetaDataProps.SCHEMANAME, schema);
			destination.SetProperty(MetaDataProps.TABLENAME, MySqlMetaData.Unquote(name));
			object quote, result;
			destination.GetProperty(MetaDataProps.QUOTEIDENT, out quote);
			destination.GetProperty((bool)quote ? MetaDataProps.TABLENAMEDELIM : MetaDataProps.TABLENAME, out result);
			return result.ToString();
		}
	}

	internal class MySqlMetaData : ISQLMetaData, ISQLSchemaCreate
	{
		static readonly string[] sizedTypes = { "char", "varchar", "binary", "varbinary", "decimal", "numeric", "bit" };
		BdpConnection connection;
		string schema = "";
		string name = "";

		internal MySqlMetaData(BdpConnection connection)
		{
			this.connection = connection;
		}

		internal static string Quote(string identifier)
		{
			return "`" + identifier.Replace("`", "``") + "`";
		}

		internal static string Unquote(string identifier)
		{
			identifier = identifier.Trim();
			if (identifier.Length > 1 && identifier.StartsWith("`") && identifier.EndsWith("`"))
				return identifier.Substring(1, identifier.Length - 2).Replace("``", "`");
			return identifier;
		}

		/// <summary>
		/// Splits "schema.name", either part possibly quoted, into its unquoted parts; schema is "" when absent.
		/// </summary>
		internal static string[] SplitName(string fullName)
		{
			bool quoted = false;
			int dot = -1;
			for (int i = 0; i < fullName.Length; i++)
			{
				if (fullName[i] == '`')
					quoted = !quoted;
				else if (fullName[i] == '.' && !quoted)
					dot = i;
			}
			if (dot < 0)
				return new string[] { "", Unquote(fullName) };
			return new string[] { Unquote(fullName.Substring(0, dot)), Unquote(fullName.Substring(dot + 1)) };
		}

		internal static string QualifiedName(string fullName)
		{
			string[] parts = SplitName(fullName);
			return (parts[0] == "" ? "" : Quote(parts[0]) + ".") + Quote(parts[1]);
		}

		public void SetProperty(MetaDataProps property, object value)
		{
			if (property == MetaDataProps.SCHEMANAME)
				schema = Unquote(Convert.ToString(value));
			else if (property == MetaDataProps.TABLENAME || property == MetaDataProps.COLUMNNAME)
				name = Unquote(Convert.ToString(value));
		}

		public void GetProperty(MetaDataProps property, out object value)
		{
			bool quote = String.Compare(BdpMetaDataHelper.GetValueForKey(connection.ConnectionOptions, "QuoteObjects"), "True", true) == 0;
			if (property == MetaDataProps.QUOTEIDENT)
				value = quote;
			else if (property == MetaDataProps.SCHEMANAME)
				value = schema;
			else if (property == MetaDataProps.TABLENAMEDELIM)
				value = (schema == "" ? "" : Quote(schema) + ".") + Quote(name);
			else
				value = (schema == "" ? "" : schema + ".") + name;
		}

		DataTable Query(string sql, params object[] values)
		{
			MySqlCommand command = new MySqlCommand(sql, connection.Connection);
			for (int i = 0; i < values.Length; i++)
				command.Parameters.AddWithValue("@p" + i, values[i]);
			DataTable table = new DataTable();
			using (MySqlDataReader reader = command.ExecuteReader())
				table.Load(reader);
			return table;
		}

		/// <summary>
		/// The schema of a name given with one, else the one set as SCHEMANAME, else the connection's database.
		/// </summary>
		string SchemaOf(string[] parts)
		{
			if (parts[0] != "")
				return parts[0];
			if (schema != "")
				return schema;
			return connection.Connection.Database;
		}

		public DataTable GetTables(string filter, TableType type)
		{
			if (type == TableType.Synonyms)
				return Query("SELECT '' AS SchemaName, '' AS TableName FROM DUAL WHERE 1 = 0");
			return Query("SELECT TABLE_SCHEMA AS SchemaName, TABLE_NAME AS TableName FROM information_schema.TABLES " +
				"WHERE TABLE_SCHEMA = DATABASE() AND TABLE_TYPE = @p0 ORDER BY TABLE_NAME",
				type == TableType.Tables ? "BASE TABLE" : "VIEW");
		}

		public DataTable GetProcedures(string filter, ProcedureType type)
		{
			return Query("SELECT ROUTINE_SCHEMA AS SchemaName, ROUTINE_NAME AS ProcName FROM information_schema.ROUTINES " +
				"WHERE ROUTINE_SCHEMA = DATABASE() AND ROUTINE_TYPE = @p0 ORDER BY ROUTINE_NAME",
				type == ProcedureType.Procedures ? "PROCEDURE" : "FUNCTION");
		}

		/// <summary>
		/// One row a column, in the form GetDDL reads: ColumnName, DataType, Size, Scale, AllowNull, AutoIncrement.
		/// </summary>
		public DataTable GetColumns(string tableName, string columnName, ColumnType type)
		{
			string[] parts = SplitName(tableName);
			DataTable found = Query("SELECT COLUMN_NAME, DATA_TYPE, COALESCE(CHARACTER_MAXIMUM_LENGTH, NUMERIC_PRECISION), NUMERIC_SCALE, " +
				"IS_NULLABLE = 'YES', EXTRA LIKE '%auto_increment%' FROM information_schema.COLUMNS " +
				"WHERE TABLE_SCHEMA = @p0 AND TABLE_NAME = @p1 ORDER BY ORDINAL_POSITION", SchemaOf(parts), parts[1]);
			DataTable columns = new DataTable("Columns");
			columns.Columns.Add("ColumnName", typeof(string));
			columns.Columns.Add("DataType", typeof(string));
			columns.Columns.Add("Size", typeof(long));
			columns.Columns.Add("Scale", typeof(long));
			columns.Columns.Add("AllowNull", typeof(bool));
			columns.Columns.Add("AutoIncrement", typeof(bool));
			foreach (DataRow row in found.Rows)
				columns.Rows.Add(row[0], row[1], row[2], row[3], Convert.ToBoolean(row[4]), Convert.ToBoolean(row[5]));
			return columns;
		}

		public DataTable GetProcedureParams(string procName, string paramName)
		{
			string[] parts = SplitName(procName);
			return Query("SELECT COALESCE(PARAMETER_NAME, 'RETURN_VALUE') AS ParamName, DTD_IDENTIFIER AS DataType, " +
				"COALESCE(PARAMETER_MODE, 'RETURN') AS Direction FROM information_schema.PARAMETERS " +
				"WHERE SPECIFIC_SCHEMA = @p0 AND SPECIFIC_NAME = @p1 ORDER BY ORDINAL_POSITION", SchemaOf(parts), parts[1]);
		}

		public DataTable GetIndices(string tableName, IndexType type)
		{
			string[] parts = SplitName(tableName);
			return Query("SELECT INDEX_NAME AS IndexName, COLUMN_NAME AS ColumnName FROM information_schema.STATISTICS " +
				"WHERE TABLE_SCHEMA = @p0 AND TABLE_NAME = @p1 ORDER BY INDEX_NAME, SEQ_IN_INDEX", SchemaOf(parts), parts[1]);
		}

		public ISQLSchemaCreate GetSchemaCreate()
		{
			return this;
		}

		public void DropObject(ObjectType type, string name, string owner)
		{
			new MySqlCommand("DROP TABLE " + QualifiedName(name), connection.Connection).ExecuteNonQuery();
		}

		string ColumnDefinition(DataRow row, bool newColumn)
		{
			string type = Convert.ToString(row["DataType"]);
			StringBuilder text = new StringBuilder(Quote(Convert.ToString(row["ColumnName"]))).Append(' ').Append(type);
			long size = row.IsNull("Size") ? 0 : Convert.ToInt64(row["Size"]);
			if (size > 0 && Array.IndexOf(sizedTypes, type.ToLower()) >= 0)
			{
				text.Append('(').Append(size);
				if (!row.IsNull("Scale") && (type.ToLower() == "decimal" || type.ToLower() == "numeric"))
					text.Append(',').Append(row["Scale"]);
				text.Append(')');
			}
			// An auto-increment column never allows null.
			bool autoIncrement = !row.IsNull("AutoIncrement") && Convert.ToBoolean(row["AutoIncrement"]);
			text.Append(!autoIncrement && !row.IsNull("AllowNull") && Convert.ToBoolean(row["AllowNull"]) ? " NULL" : " NOT NULL");
			if (autoIncrement)
				text.Append(newColumn ? " AUTO_INCREMENT PRIMARY KEY" : " AUTO_INCREMENT");
			return text.ToString();
		}

		/// <summary>
		/// CREATE TABLE when every row is new; otherwise one ALTER TABLE with a clause for each column that was added,
		/// changed or deleted, so that the server applies all of them or none. Rows without a column name are left out.
		/// </summary>
		public string[] GetDDL(ObjectType type, string name, string owner, DataTable columns)
		{
			string table = QualifiedName(name);
			ArrayList clauses = new ArrayList();
			bool create = true;
			foreach (DataRow row in columns.Rows)
				create &= row.RowState == DataRowState.Added || row.RowState == DataRowState.Detached;
			foreach (DataRow row in columns.Rows)
			{
				if (row.RowState == DataRowState.Deleted)
				{
					clauses.Add("DROP COLUMN " + Quote(Convert.ToString(row["ColumnName", DataRowVersion.Original])));
					continue;
				}
				if (Convert.ToString(row["ColumnName"]).Trim() == "")
					continue;
				if (create)
					clauses.Add(ColumnDefinition(row, true));
				else if (row.RowState == DataRowState.Added)
					clauses.Add("ADD COLUMN " + ColumnDefinition(row, true));
				else if (row.RowState == DataRowState.Modified)
					clauses.Add("CHANGE COLUMN " + Quote(Convert.ToString(row["ColumnName", DataRowVersion.Original])) + " " + ColumnDefinition(row, false));
			}
			string joined = String.Join(", ", (string[])clauses.ToArray(typeof(string)));
			if (create)
				return new string[] { "CREATE TABLE " + table + " (" + joined + ")" };
			return clauses.Count == 0 ? new string[0] : new string[] { "ALTER TABLE " + table + " " + joined };
		}
	}
}
