/*
 * A persistence mapper component bound to a DBX connection. It tells the base mapper which
 * connection type to expect, exposes that connection as a typed property, and builds a
 * DbxIDatabaseImpl for database access. A static constructor registers the DBX-specific attribute
 * mappers in DatabaseEngineInitializer.AttributeMapperList. Each mapper is keyed by database
 * engine and by either a CLR type full name or a mapping name such as StringAsText.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Drawing;

using Borland.Data;

using Eco.Persistence.Connection;
using Eco.Persistence.Configuration;

namespace Eco.Persistence
{
	/// <summary>
	/// A <see cref="PersistenceMapper"/> class using Borland.Data.AdoDbxClient.dll.
	/// </summary>
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(PersistenceMapperDbx), "Eco.Persistence.PersistenceMapperDbx.bmp")]
	[Designer("Eco.Persistence.Design.DbxPersistenceMapperDesigner, Eco.Persistence.Dbx.Design, Version=5.0.0.0, Culture=neutral, PublicKeyToken=46a833be9e90de8c", typeof(IDesigner))]
	public sealed class PersistenceMapperDbx : PersistenceMapperAdo2, IAutoHookable
	{
		#region Constructor
		public PersistenceMapperDbx()
		{
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// The base class is told to expect a TAdoDbxConnection.
		/// </summary>
		protected override Type ConnectionType()
		{
			return typeof(TAdoDbxConnection);
		}

		/// <summary>
		/// Gets or sets the connection
		/// </summary>
		public TAdoDbxConnection Connection
		{
			// The as cast yields null, rather than throwing, when DbConnection is unset or holds
			// some other connection type.
			get { return DbConnection as TAdoDbxConnection; }
			// The setter stores into the inherited DbConnection, so both properties share one
			// connection.
			set { DbConnection = value; }
		}
		#endregion

		protected override IDatabase InternalCreateIDatabase(DbConnection connection, SqlDatabaseConfig config)
		{
			// Each call returns a new DbxIDatabaseImpl over the given connection and config.
			return new DbxIDatabaseImpl(connection, config);
		}

		/// <summary>
		/// Runs before the type is first used, so the mappers are in the list before any
		/// PersistenceMapperDbx is created.
		/// </summary>
		static PersistenceMapperDbx()
		{
			RegisterAttributeMappers();
		}

		/// <summary>
		/// Guards RegisterAttributeMappers so that repeated calls add no duplicate entries to the
		/// shared list.
		/// </summary>
		private static bool attributeMappersRegistered = false;
		/// <summary>
		/// Registers the attribute mappers in ecoInitializer
		/// </summary>
		public static void RegisterAttributeMappers()
		{
			// Only the first call adds entries. The flag is set after the block on every call, so
			// it stays true from then on.
			if(!attributeMappersRegistered)
			{		
				// Each entry pairs an engine, a key and a mapper type. The key is either a CLR
				// type's full name, such as System.Byte[], or a mapping name such as StringAsText.
				DatabaseEngineInitializer.AttributeMapperList.Add( new MapperDefinition(DataBaseEngine.SqlServer2008, typeof(byte[]).FullName,typeof(Eco.Persistence.Dbx.SqlServer.ByteArrayAsImage)));
				DatabaseEngineInitializer.AttributeMapperList.Add( new MapperDefinition(DataBaseEngine.SqlServer2008, typeof(byte).FullName,typeof(Eco.Persistence.Dbx.SqlServer.ByteAsTinyInt)));
				DatabaseEngineInitializer.AttributeMapperList.Add( new MapperDefinition(DataBaseEngine.SqlServer2008, "StringAsText",typeof(Eco.Persistence.Dbx.SqlServer.StringAsText))); 
				DatabaseEngineInitializer.AttributeMapperList.Add( new MapperDefinition(DataBaseEngine.SqlServer2008, "StringAsNText",typeof(Eco.Persistence.Dbx.SqlServer.StringAsNText))); 
	
				// SQL Server 2000 receives the same four mappers as SQL Server 2008.
				DatabaseEngineInitializer.AttributeMapperList.Add( new MapperDefinition(DataBaseEngine.SqlServer2000, typeof(byte[]).FullName, typeof(Eco.Persistence.Dbx.SqlServer.ByteArrayAsImage)));
				DatabaseEngineInitializer.AttributeMapperList.Add( new MapperDefinition(DataBaseEngine.SqlServer2000, typeof(byte).FullName, typeof(Eco.Persistence.Dbx.SqlServer.ByteAsTinyInt)));
				DatabaseEngineInitializer.AttributeMapperList.Add( new MapperDefinition(DataBaseEngine.SqlServer2000, "StringAsText", typeof(Eco.Persistence.Dbx.SqlServer.StringAsText))); 
				DatabaseEngineInitializer.AttributeMapperList.Add( new MapperDefinition(DataBaseEngine.SqlServer2000, "StringAsNText", typeof(Eco.Persistence.Dbx.SqlServer.StringAsNText))); 

				DatabaseEngineInitializer.AttributeMapperList.Add( new MapperDefinition(DataBaseEngine.Interbase, typeof(byte[]).FullName, typeof(Eco.Persistence.Dbx.Interbase.ByteArrayAsDbxBlob)));
				DatabaseEngineInitializer.AttributeMapperList.Add( new MapperDefinition(DataBaseEngine.Interbase, "StringAsBlob", typeof(Eco.Persistence.Dbx.Interbase.StringAsDbxBlob))); 
				// For Interbase, StringAsBlob and StringAsText both resolve to StringAsDbxBlob,
				// and plain strings use StringAsDbxVarChar.
				DatabaseEngineInitializer.AttributeMapperList.Add( new MapperDefinition(DataBaseEngine.Interbase, "StringAsText", typeof(Eco.Persistence.Dbx.Interbase.StringAsDbxBlob)));
				DatabaseEngineInitializer.AttributeMapperList.Add( new MapperDefinition(DataBaseEngine.Interbase, typeof(string).FullName, typeof(Eco.Persistence.Dbx.Interbase.StringAsDbxVarChar)));

				DatabaseEngineInitializer.AttributeMapperList.Add( new MapperDefinition(DataBaseEngine.Firebird, "StringAsText", typeof(Eco.Persistence.Dbx.Interbase.StringAsDbxBlob)));
				// Firebird reuses the Interbase blob mapper for StringAsText, and its char mapping
				// comes from Eco.Persistence.Interbase.
				DatabaseEngineInitializer.AttributeMapperList.Add( new MapperDefinition(DataBaseEngine.Firebird, typeof(char).FullName, typeof(Eco.Persistence.Interbase.CharAsNCharUnicode)));

				DatabaseEngineInitializer.AttributeMapperList.Add( new MapperDefinition(DataBaseEngine.Sybase, typeof(byte[]).FullName, typeof(Eco.Persistence.Dbx.Sybase.ByteArrayAsImage)));
				DatabaseEngineInitializer.AttributeMapperList.Add( new MapperDefinition(DataBaseEngine.Sybase, "StringAsText", typeof(Eco.Persistence.Dbx.Sybase.StringAsText))); 

			    DatabaseEngineInitializer.AttributeMapperList.Add(new MapperDefinition(DataBaseEngine.Oracle, typeof(byte[]).FullName, typeof(Eco.Persistence.Dbx.Oracle.ByteArrayAsBlob)));
			    DatabaseEngineInitializer.AttributeMapperList.Add(new MapperDefinition(DataBaseEngine.Oracle, "StringAsClob", typeof(Eco.Persistence.Dbx.Oracle.StringAsClob)));
				// StringAsText maps to CLOB on Oracle, while OracleUnicode maps it to NCLOB.
				DatabaseEngineInitializer.AttributeMapperList.Add(new MapperDefinition(DataBaseEngine.Oracle, "StringAsText", typeof(Eco.Persistence.Dbx.Oracle.StringAsClob)));
			    DatabaseEngineInitializer.AttributeMapperList.Add(new MapperDefinition(DataBaseEngine.Oracle, "StringAsNClob", typeof(Eco.Persistence.Dbx.Oracle.StringAsNClob)));
			    DatabaseEngineInitializer.AttributeMapperList.Add(new MapperDefinition(DataBaseEngine.OracleUnicode, "StringAsText", typeof(Eco.Persistence.Dbx.Oracle.StringAsNClob)));

				DatabaseEngineInitializer.AttributeMapperList.Add(new MapperDefinition(DataBaseEngine.Blackfish, typeof(byte[]).FullName,typeof(Eco.Persistence.Dbx.Blackfish.ByteArrayAsDbxVarBinary)));

				// The MySQL long mapping is not a DBX type; it comes from Eco.Persistence.MySql.
				DatabaseEngineInitializer.AttributeMapperList.Add(new MapperDefinition(DataBaseEngine.MySql, typeof(long).FullName, typeof(Eco.Persistence.MySql.Int64AsBigInt)));
				DatabaseEngineInitializer.AttributeMapperList.Add(new MapperDefinition(DataBaseEngine.MySql, typeof(byte[]).FullName, typeof(Eco.Persistence.Dbx.MySql.ByteArrayAsDbxBlob)));
				DatabaseEngineInitializer.AttributeMapperList.Add(new MapperDefinition(DataBaseEngine.MySql, "StringAsText", typeof(Eco.Persistence.Dbx.MySql.StringAsLongText)));

				// OdbcOracle reuses the Oracle byte[] and StringAsClob mappers.
				DatabaseEngineInitializer.AttributeMapperList.Add( new MapperDefinition(DataBaseEngine.OdbcOracle, typeof(byte[]).FullName, typeof(Eco.Persistence.Dbx.Oracle.ByteArrayAsBlob)));
			    DatabaseEngineInitializer.AttributeMapperList.Add(new MapperDefinition(DataBaseEngine.OdbcOracle, "StringAsClob", typeof(Eco.Persistence.Dbx.Oracle.StringAsClob)));

			    // The Db2 key is spelled StringAsDBClob, and only that key is registered for Db2.
			    DatabaseEngineInitializer.AttributeMapperList.Add(new MapperDefinition(DataBaseEngine.Db2, "StringAsDBClob", typeof(Eco.Persistence.Dbx.Db2.StringAsDbClob)));
			}
			attributeMappersRegistered = true;
		}
	}
}
