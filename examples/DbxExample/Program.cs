/*
 * Writes one command-line value through each mapper registered for the chosen engine from
 * PersistenceMapperDbx's assembly, reads it back and prints what each mapper makes of it. Main
 * converts the text with ToValue and creates the table on first use, with one column per mapper.
 * It then inserts and commits a row and reads back the newest one. Finally it lists the tables and
 * index rows; exit code 2 means wrong usage, 1 an unconvertible value and 0 success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

using Borland.Data;

using Eco.Persistence;
using Eco.Persistence.Configuration;

namespace DbxExample
{
	/// <summary>
	/// Does the host's part: stores a value through every mapper this library registers for an
	/// engine, reads it back through a DbxIDatabaseImpl session and prints what each mapper makes of it.
	/// Usage: DbxExample &lt;database file&gt; &lt;engine&gt; &lt;table&gt; &lt;value&gt;
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if(args.Length != 4)
			{
				Console.Error.WriteLine("Usage: DbxExample <database file> <engine> <table> <value>");
				return 2;
			}
			string table = args[2];
			DataBaseEngine engine = Enum.Parse<DataBaseEngine>(args[1]);
			PersistenceMapperDbx mapper = new PersistenceMapperDbx();
			mapper.Connection = new TAdoDbxConnection("Data Source=" + args[0]);
			IDatabase database = mapper.CreateIDatabase();

			// Only classes from PersistenceMapperDbx's assembly are kept, so other classes
			// registered for the engine are never instantiated or cast; definitions, mappings and
			// values share the index i from here on.
			List<MapperDefinition> definitions = DatabaseEngineInitializer.AttributeMapperList
				.Where(d => d.Engine == engine && d.MapperType.Assembly == typeof(PersistenceMapperDbx).Assembly).ToList();
			List<ISingleColumnAttributemapping> mappings = definitions
				.Select(d => (ISingleColumnAttributemapping)Activator.CreateInstance(d.MapperType)).ToList();

			List<object> values = new List<object>();
			try
			{
				// Every value is converted before anything is written. For example, "300" for a
				// byte mapper gives OverflowException and "x" gives FormatException, and either
				// one ends with exit code 1 before the database is touched.
				foreach(ISingleColumnAttributemapping mapping in mappings)
					values.Add(ToValue(args[3], mapping.ValueType()));
			}
			catch(Exception e) when(e is FormatException || e is OverflowException || e is InvalidCastException)
			{
				Console.Error.WriteLine("The value '" + args[3] + "' can't be stored for " + engine + ": " + e.Message);
				return 1;
			}

			string columns = string.Join(", ", mappings.Select((m, i) => "c" + i));
			database.StartTransaction();
			// The name is passed as a pattern, so Contains keeps only an exact match before the
			// table and its index on id and the first mapper's column c0 are created.
			if(!database.AllTableNames(table).Contains(table))
			{
				database.Execute(database.CreateCommand("CREATE TABLE " + table + " (id INTEGER PRIMARY KEY, "
					+ string.Join(", ", mappings.Select((m, i) => "c" + i + " " + m.ColumnType(40))) + ")"));
				database.Execute(database.CreateCommand("CREATE INDEX " + table + "_ix ON " + table + " (id, c0)"));
			}
			// The command binds by position, so parameters are added in the same order i as their
			// :c markers; id is left out and filled in by SQLite as the INTEGER PRIMARY KEY.
			IDbCommand insert = database.CreateCommand("INSERT INTO " + table + " (" + columns + ") VALUES ("
				+ string.Join(", ", mappings.Select((m, i) => ":c" + i)) + ")");
			for(int i = 0; i < mappings.Count; i++)
			{
				IDbDataParameter parameter = insert.CreateParameter();
				parameter.ParameterName = ":c" + i;
				mappings[i].ValueToParameter(values[i], parameter);
				insert.Parameters.Add(parameter);
			}
			database.Execute(insert);
			database.Commit();

			// MAX(id) picks the row just inserted, since a table kept from an earlier run already
			// holds rows.
			object[] row = database.Read(database.CreateCommand("SELECT " + columns + " FROM " + table
				+ " WHERE id = (SELECT MAX(id) FROM " + table + ")"))[0];
			for(int i = 0; i < mappings.Count; i++)
			{
				object read = mappings[i].ColumnToValue(row[i]);
				// IsEqual compares the value written with the raw column value, so it shows
				// whether the round trip kept it; byte arrays print as hex.
				Console.WriteLine("{0} {1} {2}: {3} equal={4}", definitions[i].Name, definitions[i].MapperType.Name,
					mappings[i].ColumnType(40), read is byte[] bytes ? Convert.ToHexString(bytes) : read, mappings[i].IsEqual(values[i], row[i]));
			}

			Console.WriteLine("Tables: " + string.Join(", ", database.AllTableNames("")));
			foreach(DataRow index in database.GetIndexDefsForTable(table).Rows)
				Console.WriteLine("Index {0}: {1}", index["IndexName"], index["ColumnName"]);
			return 0;
		}

		/// <summary>
		/// The text as the mapper's value type: as it is for string, its UTF-8 bytes for byte[].
		/// </summary>
		private static object ToValue(string text, Type valueType)
		{
			// Other types go through Convert.ChangeType with the invariant culture, so "1.5"
			// parses the same on every machine; a type that can't be converted from a string
			// throws InvalidCastException, which Main catches.
			if(valueType == typeof(string))
				return text;
			if(valueType == typeof(byte[]))
				return Encoding.UTF8.GetBytes(text);
			return Convert.ChangeType(text, valueType, CultureInfo.InvariantCulture);
		}
	}
}
