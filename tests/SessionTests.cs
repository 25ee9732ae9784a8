/*
 * Tests the session that PersistenceMapperDbx creates over a TAdoDbxConnection on an in-memory
 * SQLite database: its type, its refusal of other connections, table names by pattern, index rows
 * and named parameters. NewSession and Execute are shared with MapperTests.
 */
using System;
using System.Data;
using System.Linq;

using Borland.Data;
using Eco.Persistence;
using Eco.Persistence.Connection;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Eco.Persistence.Dbx.Tests
{
	/// <summary>
	/// The session that PersistenceMapperDbx makes, on an in-memory database.
	/// </summary>
	public class SessionTests
	{
		internal static IDatabase NewSession()
		{
			// Each call opens a new connection, and each in-memory SQLite connection has its own
			// empty database, so tests don't see each other's tables.
			PersistenceMapperDbx mapper = new PersistenceMapperDbx();
			mapper.Connection = new TAdoDbxConnection("Data Source=:memory:");
			return mapper.CreateIDatabase();
		}

		internal static void Execute(IDatabase database, string sql)
		{
			database.Execute(database.CreateCommand(sql));
		}

		[Fact]
		public void MapperMakesDbxSessionAndRefusesOtherConnections()
		{
			Assert.IsType<DbxIDatabaseImpl>(NewSession());

			PersistenceMapperDbx mapper = new PersistenceMapperDbx();
			// A plain SqliteConnection set through DbConnection leaves Connection null and fails
			// CreateIDatabase's connection type check.
			mapper.DbConnection = new SqliteConnection("Data Source=:memory:");
			Assert.Null(mapper.Connection);
			Assert.Throws<InvalidOperationException>(() => mapper.CreateIDatabase());
		}

		[Fact]
		public void AllTableNamesListsUserTablesMatchingThePattern()
		{
			IDatabase database = NewSession();
			// AUTOINCREMENT makes SQLite add its own sqlite_sequence table; that table and the
			// view must both be left out of the names returned.
			Execute(database, "CREATE TABLE Person (id INTEGER PRIMARY KEY AUTOINCREMENT)");
			Execute(database, "CREATE TABLE Pet (id INTEGER)");
			Execute(database, "CREATE VIEW PersonView AS SELECT id FROM Person");

			Assert.Equal(new[] { "Person", "Pet" }, database.AllTableNames("").OrderBy(n => n));
			// "Per%" also matches PersonView's name, but only tables are listed.
			Assert.Equal(new[] { "Person" }, database.AllTableNames("Per%"));
		}

		[Fact]
		public void IndexOverTwoColumnsGivesTwoRows()
		{
			IDatabase database = NewSession();
			Execute(database, "CREATE TABLE Person (id INTEGER, name VARCHAR(20), age INTEGER)");
			Execute(database, "CREATE INDEX IX_Person ON Person (name, age)");

			DataTable index = database.GetIndexDefsForTable("Person");
			// One row per indexed column, in the index's column order.
			Assert.Equal(new[] { "IX_Person|name", "IX_Person|age" },
				index.Rows.Cast<DataRow>().Select(r => r["IndexName"] + "|" + r["ColumnName"]));
		}

		[Fact]
		public void NamedParametersStoreEachValueInItsColumn()
		{
			IDatabase database = NewSession();
			Execute(database, "CREATE TABLE T (a VARCHAR(10), b VARCHAR(10))");
			// ":p1" is a prefix of ":p10", so each value lands in its own column only if each name
			// is replaced as a whole.
			IDbCommand insert = database.CreateCommand("INSERT INTO T (a, b) VALUES (:p1, :p10)");
			foreach(string name in new[] { ":p1", ":p10" })
			{
				IDbDataParameter parameter = insert.CreateParameter();
				parameter.ParameterName = name;
				parameter.Value = "value of " + name;
				insert.Parameters.Add(parameter);
			}
			database.Execute(insert);

			object[] row = database.Read(database.CreateCommand("SELECT a, b FROM T")).Single();
			Assert.Equal(new object[] { "value of :p1", "value of :p10" }, row);
		}
	}
}
