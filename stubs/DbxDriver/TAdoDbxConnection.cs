// Stand-in for the DBX ADO.NET driver, which can't be had here: the connection, command, parameter
// and reader that this library and its host call, handing on to Microsoft.Data.Sqlite as the database.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Text;

using Microsoft.Data.Sqlite;

namespace Borland.Data
{
	/// <summary>
	/// A DBX connection over a SQLite database, for a connection string such as "Data Source=app.db".
	/// </summary>
	public class TAdoDbxConnection : SqliteConnection
	{
		public TAdoDbxConnection(string connectionString) : base(connectionString)
		{
		}

		/// <summary>
		/// A command in the connection's running transaction, as SQLite's own command is made.
		/// </summary>
		public override TAdoDbxCommand CreateCommand()
		{
			return new TAdoDbxCommand { Connection = this, Transaction = base.CreateCommand().Transaction };
		}

		/// <summary>
		/// "Tables" lists the tables (not views) whose names match restriction 2 (LIKE; null matches
		/// all), SQLite's own typed "SYSTEM TABLE". "INDEXCOLUMNS" gives a row per indexed column of
		/// the table in restriction 2.
		/// </summary>
		public override DataTable GetSchema(string collectionName, string[] restrictionValues)
		{
			using(SqliteCommand command = base.CreateCommand())
			{
				command.Parameters.AddWithValue("@name", (object)restrictionValues[2] ?? DBNull.Value);
				if(collectionName == "Tables")
					command.CommandText = "SELECT name AS TableName, CASE WHEN name LIKE 'sqlite\\_%' ESCAPE '\\' THEN 'SYSTEM TABLE' ELSE 'TABLE' END AS TableType"
						+ " FROM sqlite_master WHERE type = 'table' AND (@name IS NULL OR name LIKE @name)";
				else if(collectionName == "INDEXCOLUMNS")
					command.CommandText = "SELECT m.name AS TableName, il.name AS IndexName, ii.name AS ColumnName"
						+ " FROM sqlite_master m JOIN pragma_index_list(m.name) il JOIN pragma_index_info(il.name) ii"
						+ " WHERE m.type = 'table' AND (@name IS NULL OR m.name = @name) ORDER BY m.name, il.name, ii.seqno";
				else
					return base.GetSchema(collectionName, restrictionValues);
				DataTable result = new DataTable(collectionName);
				using(SqliteDataReader reader = command.ExecuteReader())
					result.Load(reader);
				return result;
			}
		}
	}

	/// <summary>
	/// A DBX command: its parameters bind by position to the ? markers of its text, their names
	/// playing no part, and a char[] value is sent as text.
	/// </summary>
	public class TAdoDbxCommand : SqliteCommand
	{
		public override TAdoDbxParameter CreateParameter()
		{
			return new TAdoDbxParameter();
		}

		public override int ExecuteNonQuery()
		{
			using(SqliteCommand command = PositionalCommand())
				return command.ExecuteNonQuery();
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			return new TAdoDbxDataReader(PositionalCommand().ExecuteReader(behavior));
		}

		/// <summary>
		/// A SQLite command whose text numbers the ? markers outside quotes (?1, ?2, ...) and whose
		/// parameters are this command's values under those numbers, in order.
		/// </summary>
		private SqliteCommand PositionalCommand()
		{
			StringBuilder text = new StringBuilder();
			int count = 0;
			char quote = '\0';
			foreach(char c in CommandText)
			{
				text.Append(c);
				if(quote != '\0')
				{
					if(c == quote)
						quote = '\0';
				}
				else if(c == '\'' || c == '"')
					quote = c;
				else if(c == '?')
					text.Append(++count);
			}
			SqliteCommand command = new SqliteCommand(text.ToString(), Connection, Transaction);
			for(int i = 0; i < Parameters.Count; i++)
			{
				object value = Parameters[i].Value;
				command.Parameters.AddWithValue("?" + (i + 1), value is char[] chars ? new string(chars) : value);
			}
			return command;
		}
	}

	/// <summary>
	/// A DBX parameter, with the DBX data type and sub type codes that the mappers set.
	/// </summary>
	public class TAdoDbxParameter : SqliteParameter
	{
		public int DbxDataType { get; set; }

		public int DbxSubType { get; set; }
	}

	/// <summary>
	/// Gives each value as the driver does, by the column's declared type: memo columns as char[],
	/// TINYINT as short, BLOB, IMAGE and VARBINARY as byte[], VARCHAR as string.
	/// </summary>
	public class TAdoDbxDataReader : DbDataReader
	{
		private readonly SqliteDataReader reader;

		public TAdoDbxDataReader(SqliteDataReader reader)
		{
			this.reader = reader;
		}

		public override object GetValue(int ordinal)
		{
			if(reader.IsDBNull(ordinal))
				return DBNull.Value;
			switch(reader.GetDataTypeName(ordinal).ToUpperInvariant())
			{
				case "TEXT": case "NTEXT": case "LONGTEXT": case "CLOB": case "NCLOB": case "DBCLOB": case "BLOB SUB_TYPE TEXT":
					return reader.GetString(ordinal).ToCharArray();
				case "TINYINT":
					return reader.GetInt16(ordinal);
				case "BLOB": case "IMAGE": case "VARBINARY":
					return reader.GetFieldValue<byte[]>(ordinal);
				case "VARCHAR":
					return reader.GetString(ordinal);
				default:
					return reader.GetValue(ordinal);
			}
		}

		public override int GetValues(object[] values)
		{
			int count = Math.Min(values.Length, FieldCount);
			for(int i = 0; i < count; i++)
				values[i] = GetValue(i);
			return count;
		}

		public override object this[int ordinal] { get { return GetValue(ordinal); } }
		public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
		public override int Depth { get { return reader.Depth; } }
		public override int FieldCount { get { return reader.FieldCount; } }
		public override bool HasRows { get { return reader.HasRows; } }
		public override bool IsClosed { get { return reader.IsClosed; } }
		public override int RecordsAffected { get { return reader.RecordsAffected; } }
		public override bool Read() { return reader.Read(); }
		public override bool NextResult() { return reader.NextResult(); }
		public override bool IsDBNull(int ordinal) { return reader.IsDBNull(ordinal); }
		public override string GetName(int ordinal) { return reader.GetName(ordinal); }
		public override int GetOrdinal(string name) { return reader.GetOrdinal(name); }
		public override string GetDataTypeName(int ordinal) { return reader.GetDataTypeName(ordinal); }
		public override Type GetFieldType(int ordinal) { return reader.GetFieldType(ordinal); }
		public override bool GetBoolean(int ordinal) { return reader.GetBoolean(ordinal); }
		public override byte GetByte(int ordinal) { return reader.GetByte(ordinal); }
		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
		public override char GetChar(int ordinal) { return reader.GetChar(ordinal); }
		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
		public override DateTime GetDateTime(int ordinal) { return reader.GetDateTime(ordinal); }
		public override decimal GetDecimal(int ordinal) { return reader.GetDecimal(ordinal); }
		public override double GetDouble(int ordinal) { return reader.GetDouble(ordinal); }
		public override float GetFloat(int ordinal) { return reader.GetFloat(ordinal); }
		public override Guid GetGuid(int ordinal) { return reader.GetGuid(ordinal); }
		public override short GetInt16(int ordinal) { return reader.GetInt16(ordinal); }
		public override int GetInt32(int ordinal) { return reader.GetInt32(ordinal); }
		public override long GetInt64(int ordinal) { return reader.GetInt64(ordinal); }
		public override string GetString(int ordinal) { return reader.GetString(ordinal); }
		public override IEnumerator GetEnumerator() { return reader.GetEnumerator(); }

		protected override void Dispose(bool disposing)
		{
			if(disposing)
				reader.Dispose();
			base.Dispose(disposing);
		}
	}
}
