// Stand-in for the host persistence framework, which can't be had here: the configuration and the
// attribute mapper registry that this library fills.
using System;
using System.Collections.Generic;

namespace Eco.Persistence.Configuration
{
	/// <summary>
	/// The SQL settings that a session and the mappers are handed.
	/// </summary>
	public class SqlDatabaseConfig
	{
	}

	/// <summary>
	/// The database engines that attribute mappers are registered for.
	/// </summary>
	public enum DataBaseEngine
	{
		SqlServer2000,
		SqlServer2008,
		Interbase,
		Firebird,
		Sybase,
		Oracle,
		OracleUnicode,
		OdbcOracle,
		MySql,
		Db2,
		Blackfish
	}

	/// <summary>
	/// Maps an engine and a key, a CLR type name or a mapper name, to an attribute mapper class.
	/// </summary>
	public class MapperDefinition
	{
		public MapperDefinition(DataBaseEngine engine, string name, Type mapperType)
		{
			Engine = engine;
			Name = name;
			MapperType = mapperType;
		}

		public DataBaseEngine Engine { get; private set; }

		public string Name { get; private set; }

		public Type MapperType { get; private set; }
	}

	/// <summary>
	/// Holds the attribute mappers that the persistence mappers register.
	/// </summary>
	public static class DatabaseEngineInitializer
	{
		public static readonly List<MapperDefinition> AttributeMapperList = new List<MapperDefinition>();
	}
}
