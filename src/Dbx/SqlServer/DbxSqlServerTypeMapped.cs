/*
 * Attribute mappings used for SQL Server over DBX: byte[] to IMAGE, strings to TEXT or NTEXT, and
 * byte to TINYINT. Writes fill an IDataParameter by setting DbType or the DBX blob codes, and they
 * turn null into DBNull. Reads turn DBNull back into null. TEXT strings travel as char arrays
 * tagged as memo blobs, and NTEXT strings go as plain DbType.String. Bytes go out typed Int16 and
 * come back from a short.
 */
using System;
using System.Data;
using Borland.Data;
using Eco.Persistence;
using Eco.Persistence.Configuration;
using Eco.Persistence.Default;

namespace Eco.Persistence.Dbx.SqlServer
{
	/// <summary>
	/// Converts a byte[] to a image database column.
	/// </summary>
	public sealed class ByteArrayAsImage: AbstractSingleColumnAttribute, ISingleColumnAttributemapping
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
			// The length is ignored, and every byte[] maps to IMAGE.
			return "IMAGE";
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
			// The type codes are set before the value, so a null written as DBNull still goes out
			// as a binary blob.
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
			// A byte[] attribute has no string form, so string input is refused with the
			// image-to-string message.
			throw new InvalidOperationException(PersistenceStringRes.sCannotConvertImageToString);
		}

		#endregion

		/// <summary>
		/// <see cref="ISingleColumnAttributemapping.ColumnToValue">ISingleColumnAttributemapping.ColumnToValue</see>
		/// </summary>
		public override object ColumnToValue(object columnValue)
		{
			EnsureType(columnValue, typeof(byte[]));

			// DBNull becomes null. Otherwise the byte[] is returned unchanged.
			if(DBNull.Value.Equals(columnValue))
				return null;
			else
				return columnValue;
		}

		public override bool IsEqual(object value, object columnValue)
		{
			// ColumnToValue runs first, so a DBNull column is compared as null by
			// MappingUtils.ByteArraysAreEqual.
			return MappingUtils.ByteArraysAreEqual(value, ColumnToValue(columnValue));
		}
	}

	/// <summary>
	/// Converts a string to a string database attribute. It has performance problems when used to make queries with equal to the index.
	/// </summary>
	public sealed class StringAsText: AbstractSingleColumnAttribute, ISingleColumnAttributemapping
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
			// The length is ignored, and every string maps to TEXT.
			return "TEXT";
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

			// Null goes out as DBNull and other strings as char arrays. The DBX blob and memo
			// codes are set afterwards in both cases.
			if(value == null)
				parameter.Value = DBNull.Value;
			else
				parameter.Value = ((string)value).ToCharArray();
			((TAdoDbxParameter) parameter).DbxDataType = DbxParameterTypes.Blob;
			((TAdoDbxParameter) parameter).DbxSubType = DbxParameterTypes.MemoSubType;
		}

		public void StringToParameter(string value, IDataParameter parameter)
		{
			ValueToParameter(value, parameter);
		}

		#endregion

		/// <summary>
		/// <see cref="ISingleColumnAttributemapping.ColumnToValue">ISingleColumnAttributemapping.ColumnToValue</see>
		/// </summary>
		public override object ColumnToValue(object columnValue)
		{
			// Reads take a char[], the same form that ValueToParameter writes. For example, the
			// chars 'h' and 'i' become "hi".
			EnsureType(columnValue, typeof(char[]));

			if(DBNull.Value.Equals(columnValue))
				return null;
			else
				return new string((char[])columnValue);
		}
	}

	/// <summary>
	/// Stores a string in an NTEXT column. Unlike StringAsText, it writes the string itself with
	/// DbType.String and sets no DBX blob codes, while reads still take a char[] from the column.
	/// </summary>
	public sealed class StringAsNText: AbstractSingleColumnAttribute, ISingleColumnAttributemapping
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
			return "NTEXT";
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

			// DbType is set before the value, so a null written as DBNull is still typed as a
			// string.
			parameter.DbType = DbType.String;
			if(value == null)
				parameter.Value = DBNull.Value;
			else
				parameter.Value = value;
		}

		public void StringToParameter(string value, IDataParameter parameter)
		{
			ValueToParameter(value, parameter);
		}

		#endregion

		/// <summary>
		/// <see cref="ISingleColumnAttributemapping.ColumnToValue">ISingleColumnAttributemapping.ColumnToValue</see>
		/// </summary>
		public override object ColumnToValue(object columnValue)
		{
			// The column value is taken as char[] and built into a string, and DBNull becomes
			// null.
			EnsureType(columnValue, typeof(char[]));

			if(DBNull.Value.Equals(columnValue))
				return null;
			else
				return new string((char[])columnValue);
		}
	}

	/// <summary>
	/// Stores a byte attribute in a TINYINT column, passing it as Int16 on writes and reading it
	/// back from a short.
	/// </summary>
	public sealed class ByteAsTinyInt: AbstractNumericSingleColumnAttribute, ISingleColumnAttributemapping
	{		
		#region ISingleColumnAttributemapping Members

		/// <summary>
		/// <see cref="ISingleColumnAttributemapping.ValueType">ISingleColumnAttributemapping.ValueType</see>
		/// </summary>
		public Type ValueType()
		{	
			return typeof(byte);
		}

		/// <summary>
		/// <see cref="ISingleColumnAttributemapping.ColumnType">ISingleColumnAttributemapping.ColumnType</see>
		/// </summary>
		public string ColumnType(int length) 
		{
			return "TINYINT";
		}

		/// <summary>
		/// <see cref="ISingleColumnAttributemapping.ValueToParameter">ISingleColumnAttributemapping.ValueToParameter</see>
		/// </summary>
		public void ValueToParameter(object value, IDataParameter parameter)
		{
			EnsureType(value, typeof(byte));

			// The parameter is typed Int16, while Value keeps the boxed byte. For example, 200
			// goes out as a byte typed Int16.
			parameter.DbType = DbType.Int16;
			if(value == null)
				parameter.Value = DBNull.Value;
			else
				parameter.Value = value;
		}

		public void StringToParameter(string value, IDataParameter parameter)
		{
			// The text is converted by MappingUtils.ConvertStringToByte, and the result takes the
			// same path as a typed value.
			ValueToParameter(MappingUtils.ConvertStringToByte(value), parameter);
		}

		#endregion

		/// <summary>
		/// <see cref="ISingleColumnAttributemapping.ColumnToValue">ISingleColumnAttributemapping.ColumnToValue</see>
		/// </summary>
		public override object ColumnToValue(object columnValue)
		{
			// Unboxing needs an exact short, so the cast goes through short before narrowing to
			// byte. For example, a stored 200 returns byte 200.
			EnsureType(columnValue, typeof(short));

			if(DBNull.Value.Equals(columnValue))
				return null;
			else
				return (byte)(short)columnValue;
		}
	}
}
