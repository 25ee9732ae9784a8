// Stand-in for the host persistence framework, which can't be had here: the session bases that
// DbxIDatabaseImpl builds on.
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;

using Eco.Persistence.Configuration;

namespace Eco.Persistence.Connection
{
	public abstract class AbstractIDatabaseImpl
	{
		/// <summary>
		/// Each parameter's name, as it stands in the text (":p1"), becomes ?; ":p1" inside ":p10" is left alone.
		/// </summary>
		public static string ConvertParametersToQuestionMarks(string commandText, IDataParameterCollection parameters)
		{
			foreach(IDataParameter parameter in parameters)
				commandText = Regex.Replace(commandText, Regex.Escape(parameter.ParameterName) + @"(?!\w)", "?");
			return commandText;
		}
	}

	/// <summary>
	/// A session on an ADO.NET connection: its schema, transaction, commands and reads.
	/// </summary>
	public abstract class Ado2IDatabaseImpl : AbstractIDatabaseImpl, IDatabase
	{
		private DbTransaction transaction;

		protected Ado2IDatabaseImpl(DbConnection connection, SqlDatabaseConfig config)
		{
			Connection = connection;
		}

		public DbConnection Connection { get; private set; }

		protected void EnsureConnected()
		{
			if(Connection.State == ConnectionState.Closed)
				Connection.Open();
		}

		public static DataTable CreateIndexDefsTable()
		{
			DataTable result = new DataTable("IndexDefs");
			result.Columns.Add("IndexName", typeof(string));
			result.Columns.Add("ColumnName", typeof(string));
			return result;
		}

		protected virtual string HandleCommandParameters(string commandText, IDataParameterCollection parameters)
		{
			return commandText;
		}

		public abstract IList<string> AllTableNames(string pattern);

		public abstract DataTable GetIndexDefsForTable(string tableName);

		public virtual bool AlwaysReadInTransactions
		{
			get { return false; }
		}

		public void StartTransaction()
		{
			EnsureConnected();
			transaction = Connection.BeginTransaction();
		}

		public void Commit()
		{
			transaction.Commit();
			transaction = null;
		}

		/// <summary>
		/// A command on the connection, in the running transaction.
		/// </summary>
		public IDbCommand CreateCommand(string commandText)
		{
			EnsureConnected();
			IDbCommand command = Connection.CreateCommand();
			command.CommandText = commandText;
			command.Transaction = transaction;
			return command;
		}

		public int Execute(IDbCommand command)
		{
			command.CommandText = HandleCommandParameters(command.CommandText, command.Parameters);
			return command.ExecuteNonQuery();
		}

		/// <summary>
		/// The rows that the command reads, inside a transaction of its own when AlwaysReadInTransactions
		/// asks for one and none is running.
		/// </summary>
		public IList<object[]> Read(IDbCommand command)
		{
			bool ownTransaction = AlwaysReadInTransactions && transaction == null;
			if(ownTransaction)
				StartTransaction();
			command.Transaction = transaction;
			command.CommandText = HandleCommandParameters(command.CommandText, command.Parameters);
			List<object[]> rows = new List<object[]>();
			using(IDataReader reader = command.ExecuteReader())
			{
				while(reader.Read())
				{
					object[] row = new object[reader.FieldCount];
					reader.GetValues(row);
					rows.Add(row);
				}
			}
			if(ownTransaction)
				Commit();
			return rows;
		}
	}
}
