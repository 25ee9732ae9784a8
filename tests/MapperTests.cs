/*
 * Tests the mappers that PersistenceMapperDbx.RegisterAttributeMappers adds to
 * DatabaseEngineInitializer.AttributeMapperList, created from that list as a host would. The
 * static constructor registers them once; OwnDefinitions and AllOwnMappers select and create
 * mappers. NewParameter gives a TAdoDbxParameter to write into, and SampleValue gives a value of
 * each mapper's value type. The tests cover the registry keys, a round trip through an in-memory
 * session from SessionTests, null handling, refused strings and types, VARCHAR sizing and the DBX
 * type codes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Borland.Data;
using Eco.Persistence;
using Eco.Persistence.Configuration;
using Xunit;

namespace Eco.Persistence.Dbx.Tests
{
	/// <summary>
	/// The attribute mappers that PersistenceMapperDbx registers, as a host takes them from the list.
	/// </summary>
	public class MapperTests
	{
		/// <summary>
		/// Runs before any test here, so the list is filled whichever test runs first; the
		/// registration test calls again to show that a second call adds nothing.
		/// </summary>
		static MapperTests()
		{
			PersistenceMapperDbx.RegisterAttributeMappers();
		}

		/// <summary>
		/// The assembly check drops registrations whose classes come from other assemblies, which
		/// need not implement ISingleColumnAttributemapping and would fail the casts below.
		/// </summary>
		private static IEnumerable<MapperDefinition> OwnDefinitions(DataBaseEngine engine)
		{
			return DatabaseEngineInitializer.AttributeMapperList
				.Where(d => d.Engine == engine && d.MapperType.Assembly == typeof(PersistenceMapperDbx).Assembly);
		}

		private static IEnumerable<ISingleColumnAttributemapping> AllOwnMappers()
		{
			// Distinct leaves one instance per class, so a class registered under several engines
			// or names is tested once.
			return Enum.GetValues<DataBaseEngine>().SelectMany(OwnDefinitions).Select(d => d.MapperType).Distinct()
				.Select(t => (ISingleColumnAttributemapping)Activator.CreateInstance(t));
		}

		private static TAdoDbxParameter NewParameter()
		{
			// The parameter comes from a TAdoDbxCommand, so it carries the DbxDataType and
			// DbxSubType that the mappers set.
			return new TAdoDbxCommand().CreateParameter();
		}

		private static object SampleValue(Type valueType)
		{
			// The byte[] sample holds 0 and 255, the ends of the byte range, and the byte sample
			// 200 lies above 127; any other value type gets the string, which contains a quote.
			if(valueType == typeof(byte[]))
				return new byte[] { 0, 1, 255 };
			if(valueType == typeof(byte))
				return (byte)200;
			return "it's text";
		}

		[Fact]
		public void RegistrationGivesEachKeyOneClassAndAddsNothingTwice()
		{
			int count = DatabaseEngineInitializer.AttributeMapperList.Count;
			PersistenceMapperDbx.RegisterAttributeMappers();
			Assert.Equal(count, DatabaseEngineInitializer.AttributeMapperList.Count);

			// ToDictionary throws on a repeated key, so this also proves that each engine and name
			// pair, such as "SqlServer2000 System.Byte", has a single class.
			Dictionary<string, Type> byKey = DatabaseEngineInitializer.AttributeMapperList.ToDictionary(d => d.Engine + " " + d.Name, d => d.MapperType);
			Assert.Equal(typeof(Dbx.SqlServer.ByteAsTinyInt), byKey["SqlServer2000 System.Byte"]);
			Assert.Equal(typeof(Dbx.Interbase.StringAsDbxBlob), byKey["Firebird StringAsText"]);
			Assert.Equal(typeof(Dbx.Interbase.StringAsDbxVarChar), byKey["Interbase System.String"]);
			Assert.Equal(typeof(Dbx.Sybase.ByteArrayAsImage), byKey["Sybase System.Byte[]"]);
			Assert.Equal(typeof(Dbx.Oracle.StringAsClob), byKey["Oracle StringAsText"]);
			Assert.Equal(typeof(Dbx.Oracle.StringAsNClob), byKey["OracleUnicode StringAsText"]);
			Assert.Equal(typeof(Dbx.Db2.StringAsDbClob), byKey["Db2 StringAsDBClob"]);
			Assert.Equal(typeof(Dbx.MySql.StringAsLongText), byKey["MySql StringAsText"]);
			Assert.Equal(typeof(Dbx.Blackfish.ByteArrayAsDbxVarBinary), byKey["Blackfish System.Byte[]"]);
		}

		[Theory]
		[InlineData(DataBaseEngine.SqlServer2008)]
		[InlineData(DataBaseEngine.Interbase)]
		[InlineData(DataBaseEngine.Sybase)]
		[InlineData(DataBaseEngine.Oracle)]
		[InlineData(DataBaseEngine.OdbcOracle)]
		[InlineData(DataBaseEngine.MySql)]
		[InlineData(DataBaseEngine.Blackfish)]
		public void ValuesMakeTheRoundTripThroughTheirColumns(DataBaseEngine engine)
		{
			List<ISingleColumnAttributemapping> mappers = OwnDefinitions(engine)
				.Select(d => (ISingleColumnAttributemapping)Activator.CreateInstance(d.MapperType)).ToList();
			IDatabase database = SessionTests.NewSession();
			// Only the engines listed above run here. The reader returns values by declared column
			// type, for example short for TINYINT and char[] for memo types, so ColumnToValue must
			// turn each back into the sample's type.
			SessionTests.Execute(database, "CREATE TABLE T (" + string.Join(", ", mappers.Select((m, i) => "c" + i + " " + m.ColumnType(40))) + ")");
			// The INSERT has no column list, so the :c markers follow the column order, and the
			// parameters are added in that same order because the command binds by position.
			IDbCommand insert = database.CreateCommand("INSERT INTO T VALUES (" + string.Join(", ", mappers.Select((m, i) => ":c" + i)) + ")");
			for(int i = 0; i < mappers.Count; i++)
			{
				IDbDataParameter parameter = insert.CreateParameter();
				parameter.ParameterName = ":c" + i;
				mappers[i].ValueToParameter(SampleValue(mappers[i].ValueType()), parameter);
				insert.Parameters.Add(parameter);
			}
			database.Execute(insert);

			// Single fails unless exactly one row was written.
			object[] row = database.Read(database.CreateCommand("SELECT * FROM T")).Single();
			for(int i = 0; i < mappers.Count; i++)
			{
				object value = SampleValue(mappers[i].ValueType());
				Assert.True(mappers[i].IsEqual(value, row[i]), mappers[i].GetType().FullName);
				Assert.IsType(value.GetType(), mappers[i].ColumnToValue(row[i]));
			}
		}

		[Fact]
		public void ToolboxBitmapIsEmbeddedUnderItsName()
		{
			// A missing resource gives a null stream and fails the test; a present one must start
			// with "BM", the BMP file signature.
			using(System.IO.Stream bitmap = typeof(PersistenceMapperDbx).Assembly.GetManifestResourceStream("Eco.Persistence.PersistenceMapperDbx.bmp"))
			{
				Assert.Equal((byte)'B', bitmap.ReadByte());
				Assert.Equal((byte)'M', bitmap.ReadByte());
			}
		}

		[Fact]
		public void NullIsWrittenAsDBNullAndReadBack()
		{
			foreach(ISingleColumnAttributemapping mapper in AllOwnMappers())
			{
				TAdoDbxParameter parameter = NewParameter();
				mapper.ValueToParameter(null, parameter);
				Assert.Equal(DBNull.Value, parameter.Value);
				// StringAsClob is the one mapper expected to read DBNull as an empty string; every
				// other one gives back null.
				object expected = mapper is Dbx.Oracle.StringAsClob ? string.Empty : null;
				Assert.Equal(expected, mapper.ColumnToValue(DBNull.Value));
			}
			// These two Oracle mappers also write an empty string as DBNull, the same as null.
			foreach(ISingleColumnAttributemapping mapper in new ISingleColumnAttributemapping[] { new Dbx.Oracle.StringAsClob(), new Dbx.Oracle.StringAsNClob() })
			{
				TAdoDbxParameter parameter = NewParameter();
				mapper.ValueToParameter(string.Empty, parameter);
				Assert.Equal(DBNull.Value, parameter.Value);
			}
		}

		[Fact]
		public void StringsAreRefusedByByteArrayMappersAndParsedByTinyInt()
		{
			foreach(ISingleColumnAttributemapping mapper in AllOwnMappers().Where(m => m.ValueType() == typeof(byte[])))
				Assert.Throws<InvalidOperationException>(() => mapper.StringToParameter("text", NewParameter()));

			TAdoDbxParameter parameter = NewParameter();
			// The string "200" is parsed into a byte value, while the parameter is tagged Int16;
			// text that isn't a number gives FormatException from the parse.
			new Dbx.SqlServer.ByteAsTinyInt().StringToParameter("200", parameter);
			Assert.Equal((byte)200, parameter.Value);
			Assert.Equal(DbType.Int16, parameter.DbType);
			Assert.Throws<FormatException>(() => new Dbx.SqlServer.ByteAsTinyInt().StringToParameter("x", NewParameter()));
		}

		[Fact]
		public void ValuesOfAnotherTypeAreRefused()
		{
			Assert.Throws<InvalidOperationException>(() => new Dbx.Sybase.ByteArrayAsImage().ValueToParameter("text", NewParameter()));
			Assert.Throws<InvalidOperationException>(() => new Dbx.Sybase.ByteArrayAsImage().ColumnToValue("text"));
			Assert.Throws<InvalidOperationException>(() => new Dbx.Oracle.StringAsClob().ValueToParameter(42, NewParameter()));
			// A long is refused here even though 200 fits in a byte.
			Assert.Throws<InvalidOperationException>(() => new Dbx.SqlServer.ByteAsTinyInt().ColumnToValue(200L));
		}

		[Fact]
		public void VarCharNeedsAParameterAndSizesItsColumn()
		{
			Dbx.Interbase.StringAsDbxVarChar mapper = new Dbx.Interbase.StringAsDbxVarChar();
			// A null parameter is refused with ArgumentNullException.
			Assert.Throws<ArgumentNullException>(() => mapper.ValueToParameter("text", null));
			Assert.Equal("VARCHAR(40)", mapper.ColumnType(40));
			// A length of 0 leaves the size off the column type.
			Assert.Equal("VARCHAR", mapper.ColumnType(0));
		}

		[Fact]
		public void MappersSetTheirDbxTypeCodes()
		{
			// Each expectation is DbxDataType and DbxSubType joined by a slash. "0/0", the
			// properties' defaults, means the mapper sets no codes. Byte[] mappers other than the
			// Blackfish one expect binary, and the remaining string mappers expect memo.
			const string memo = "3/22", binary = "3/23";
			foreach(ISingleColumnAttributemapping mapper in AllOwnMappers())
			{
				TAdoDbxParameter parameter = NewParameter();
				mapper.ValueToParameter(SampleValue(mapper.ValueType()), parameter);
				string expected = mapper is Dbx.Interbase.StringAsDbxVarChar ? "1/0"
					: mapper is Dbx.SqlServer.StringAsNText || mapper is Dbx.SqlServer.ByteAsTinyInt || mapper is Dbx.Blackfish.ByteArrayAsDbxVarBinary ? "0/0"
					: mapper.ValueType() == typeof(byte[]) ? binary : memo;
				Assert.Equal(expected, parameter.DbxDataType + "/" + parameter.DbxSubType);
				// Binary mappers must tag the parameter as DbType.Binary, and memo mappers hand
				// the value over as a char[], which the command sends as text.
				if(mapper.ValueType() == typeof(byte[]))
					Assert.Equal(DbType.Binary, parameter.DbType);
				else if(expected == memo)
					Assert.IsType<char[]>(parameter.Value);
			}
		}
	}
}
