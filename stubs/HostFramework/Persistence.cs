// Stand-in for the host persistence framework, which can't be had here: the persistence mapper
// base, the session and attribute mapper interfaces, and the messages that this library uses.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Eco.Persistence.Configuration;

namespace Eco.Persistence
{
	/// <summary>
	/// Marks a persistence mapper that the host hooks up by itself.
	/// </summary>
	public interface IAutoHookable
	{
	}

	/// <summary>
	/// A database session: its schema, and the members with which a host runs SQL.
	/// </summary>
	public interface IDatabase
	{
		IList<string> AllTableNames(string pattern);
		DataTable GetIndexDefsForTable(string tableName);
		bool AlwaysReadInTransactions { get; }
		void StartTransaction();
		void Commit();
		IDbCommand CreateCommand(string commandText);
		int Execute(IDbCommand command);
		IList<object[]> Read(IDbCommand command);
	}

	/// <summary>
	/// Maps an attribute value to one column: its SQL type, and the value to a parameter and back.
	/// </summary>
	public interface ISingleColumnAttributemapping
	{
		Type ValueType();
		string ColumnType(int length);
		string DefaultDbValue(string modeledValue, SqlDatabaseConfig sqlDatabaseConfig);
		void ValueToParameter(object value, IDataParameter parameter);
		void StringToParameter(string value, IDataParameter parameter);
		object ColumnToValue(object columnValue);
		bool IsEqual(object value, object columnValue);
	}

	/// <summary>
	/// A persistence mapper over an ADO.NET connection of the type that ConnectionType gives.
	/// </summary>
	public abstract class PersistenceMapperAdo2
	{
		public DbConnection DbConnection { get; set; }

		public SqlDatabaseConfig SqlDatabaseConfig { get; set; } = new SqlDatabaseConfig();

		protected abstract Type ConnectionType();

		protected abstract IDatabase InternalCreateIDatabase(DbConnection connection, SqlDatabaseConfig config);

		/// <summary>
		/// Makes a session on DbConnection; a connection of another type than ConnectionType is refused.
		/// </summary>
		public IDatabase CreateIDatabase()
		{
			if(!ConnectionType().IsInstanceOfType(DbConnection))
				throw new InvalidOperationException("The connection must be a " + ConnectionType().Name);
			return InternalCreateIDatabase(DbConnection, SqlDatabaseConfig);
		}
	}

	/// <summary>
	/// The messages of the persistence framework.
	/// </summary>
	public static class PersistenceStringRes
	{
		public const string sCannotConvertStringToByteArray = "A string can't be converted to a byte array";
		public const string sCannotConvertImageToString = "An image can't be converted from a string";
	}
}
