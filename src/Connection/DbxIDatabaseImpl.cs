/*
 * Adapts the ADO.NET database layer to a DBX connection. Tables and index columns are read from
 * the connection's GetSchema collections, command parameters are rewritten to question-mark
 * placeholders, and reads are flagged to run inside transactions.
 */
using System.Data;
using System.Data.Common;
using Eco.Persistence;
using Eco.Persistence.Configuration;
using System.Collections;
using System.Collections.Generic;

namespace Eco.Persistence.Connection
{
	/// <summary>
	/// Connection using Borland.Data.TAdoDbxConnection
	/// </summary>
	public sealed class DbxIDatabaseImpl: Ado2IDatabaseImpl
	{
		#region Constructors


		/// <summary>
		/// Initializes a new instance of the <see cref="DbxIDatabaseImpl"/> class. 
		/// </summary>
		/// <param name="connection"><see cref="Ado2IDatabaseImpl.Connection">Ado2IDatabaseImpl.Connection</see></param>
		public DbxIDatabaseImpl(DbConnection connection, SqlDatabaseConfig config) : base(connection, config)
		{
		
		}
		#endregion

		public override IList<string> AllTableNames(string pattern)
		{
			// Connects first because GetSchema needs an open connection.
			EnsureConnected();

			IList<string> result = new List<string>();

			// Restrictions go by position: slot 2 is the table-name pattern and slot 3 keeps only
			// rows typed TABLE. A null in slot 2 leaves names unrestricted.
			string[] restrictions = new string[4] { "", "", null, "TABLE" };       
			// An empty pattern leaves slot 2 null, so every table is listed.
			if(pattern.Length > 0) restrictions[2] = pattern;
			DataTable table = Connection.GetSchema("Tables", restrictions);
			foreach(DataRow row in table.Rows)
			{
				// Rows typed SYSTEM TABLE are skipped.
				if((string)row["TableType"] != "SYSTEM TABLE")
					result.Add((string)row["TableName"]);
			}
			return result;
		}
				

		public override DataTable GetIndexDefsForTable(string tableName)
		{
			DataTable result = Ado2IDatabaseImpl.CreateIndexDefsTable();
			// Only the table-name slot is restricted.
			string[] restrictions = new string[5] { null, null, tableName, null, null};
			DataTable table = Connection.GetSchema("INDEXCOLUMNS", restrictions);
			foreach(DataRow row in table.Rows)
			{
				// Each schema row becomes one result row, and only ColumnName and IndexName are
				// copied.
				DataRow resultRow = result.NewRow();
				resultRow["ColumnName"] = row["ColumnName"];
				resultRow["IndexName"] = row["IndexName"];
				result.Rows.Add(resultRow);
			}
			return result;
		}

		protected override string HandleCommandParameters(string commandText, IDataParameterCollection parameters)
		{
			return AbstractIDatabaseImpl.ConvertParametersToQuestionMarks(commandText, parameters);
		}
		#region Transaction related methods

		public override bool AlwaysReadInTransactions
		{
			get { return true; }
		}
		#endregion
	}
}
