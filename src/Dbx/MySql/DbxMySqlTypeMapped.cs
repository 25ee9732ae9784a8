/*
 * Two attribute mappings for MySQL over DBX: one stores byte[] in a BLOB column and the other
 * stores strings in a LONGTEXT column. Both send their value as a DBX blob parameter, with the
 * binary or memo sub type, and turn DBNull into null on reads. Strings travel as char arrays, so
 * reads expect a char[] column value and rebuild the string from it.
 */
using System;
using System.Data;
using Borland.Data;
using Eco.Persistence;
using Eco.Persistence.Configuration;
using Eco.Persistence.Default;

namespace Eco.Persistence.Dbx.MySql
{
	/// <summary>
	/// Converts a byte[] to a image database column.
	/// </summary>
	public sealed class ByteArrayAsDbxBlob: AbstractSingleColumnAttribute, ISingleColumnAttributemapping
	{		
		#region ISingleColumnAttributemapping Members

		/// <summary>
		/// <see cref="ISingleColumnAttributemapping.ValueType">ISingleColumnAttributemapping.ValueType</see>
		/// </summary>
		public Type ValueType()
		{	
			return typeof(byte[]);
		}

		/// <summary>
		/// <see cref="ISingleColumnAttributemapping.ColumnType">ISingleColumnAttributemapping.ColumnType</see>
		/// </summary>
		public string ColumnType(int length) 
		{
			// The length argument is ignored, and every byte[] maps to BLOB.
			return "BLOB";
		}

		/// <summary>
		/// <see cref="ISingleColumnAttributemapping.DefaultDbValue">ISingleColumnAttributemapping.DefaultDbValue</see>
		/// </summary>
		public string DefaultDbValue(string modeledValue,SqlDatabaseConfig sqlDatabaseConfig)
		{
			return modeledValue;
		}

		/// <summary>
		/// <see cref="ISingleColumnAttributemapping.ValueToParameter">ISingleColumnAttributemapping.ValueToParameter</see>
		/// </summary>
		public void ValueToParameter(object value, IDataParameter parameter)
		{
			EnsureType(value, typeof(byte[]));

			// The type codes are set before the value, so a null value sent as DBNull still goes
			// out as a binary blob.
			parameter.DbType = DbType.Binary;
			((TAdoDbxParameter) parameter).DbxDataType = DbxParameterTypes.Blob;
			((TAdoDbxParameter) parameter).DbxSubType = DbxParameterTypes.BinarySubType;
			if(value == null)
				parameter.Value = DBNull.Value;
			else
				parameter.Value = value;
		}

		public void StringToParameter(string value, IDataParameter parameter)
		{
			// A byte array has no string form here, so string input is refused.
			throw new InvalidOperationException(PersistenceStringRes.sCannotConvertStringToByteArray);
		}

		#endregion

		/// <summary>
		/// <see cref="ISingleColumnAttributemapping.ColumnToValue">ISingleColumnAttributemapping.ColumnToValue</see>
		/// </summary>
		public override object ColumnToValue(object columnValue)
		{
			EnsureType(columnValue, typeof(byte[]));

			// DBNull becomes null, and any other value is handed back unchanged.
			if(DBNull.Value.Equals(columnValue))
				return null;
			else
				return columnValue;
		}
		public override bool IsEqual(object value, object columnValue)
		{
			// The column value first goes through ColumnToValue, so a DBNull column is compared as
			// null by MappingUtils.ByteArraysAreEqual.
			return MappingUtils.ByteArraysAreEqual(value, ColumnToValue(columnValue));
		}
	}

	/// <summary>
	/// Converts a string to a string database attribute. It has performance problems when used to make queries with equal to the index.
	/// </summary>
	public sealed class StringAsLongText: AbstractSingleColumnAttribute, ISingleColumnAttributemapping
	{		
		#region ISingleColumnAttributemapping Members

		/// <summary>
		/// <see cref="ISingleColumnAttributemapping.ValueType">ISingleColumnAttributemapping.ValueType</see>
		/// </summary>
		public Type ValueType()
		{	
			return typeof(string);
		}

		/// <summary>
		/// <see cref="ISingleColumnAttributemapping.ColumnType">ISingleColumnAttributemapping.ColumnType</see>
		/// </summary>
		public string ColumnType(int length)
		{
			// The length is ignored, and LONGTEXT is used for any length.
			return "LONGTEXT";
		}

		/// <summary>
		/// <see cref="ISingleColumnAttributemapping.DefaultDbValue">ISingleColumnAttributemapping.DefaultDbValue</see>
		/// </summary>
		public string DefaultDbValue(string modeledValue,SqlDatabaseConfig sqlDatabaseConfig)
		{
			return modeledValue;
		}

		/// <summary>
		/// <see cref="ISingleColumnAttributemapping.ValueToParameter">ISingleColumnAttributemapping.ValueToParameter</see>
		/// </summary>
		public void ValueToParameter(object value, IDataParameter parameter)
		{
			EnsureType(value, typeof(string));

			// Null becomes DBNull and other strings go out as char arrays. The DBX codes are set
			// afterwards, so the parameter is marked as a memo blob in both cases.
			if(value == null)
				parameter.Value = DBNull.Value;
			else
				parameter.Value = ((string)value).ToCharArray();
			((TAdoDbxParameter) parameter).DbxDataType = DbxParameterTypes.Blob;
			((TAdoDbxParameter) parameter).DbxSubType = DbxParameterTypes.MemoSubType;
		}

		public void StringToParameter(string value, IDataParameter parameter)
		{
			// Strings need no parsing, so the string path reuses ValueToParameter.
			ValueToParameter(value, parameter);
		}

		#endregion

		/// <summary>
		/// <see cref="ISingleColumnAttributemapping.ColumnToValue">ISingleColumnAttributemapping.ColumnToValue</see>
		/// </summary>
		public override object ColumnToValue(object columnValue)
		{
			// Reads take a char[], the same form that ValueToParameter writes.
			EnsureType(columnValue, typeof(char[]));

			// For example, a column holding the chars 'a' and 'b' comes back as "ab", and DBNull
			// comes back as null.
			if(DBNull.Value.Equals(columnValue))
				return null;
			else
				return new string((char[])columnValue);
		}
	}
}
