using System;
using System.Data;
using Borland.Data;
using Eco.Persistence;
using Eco.Persistence.Configuration;
using Eco.Persistence.Default;

namespace Eco.Persistence.Dbx.Interbase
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
			// The parameter type is set before the value, so even a null value is sent as a binary
			// blob.
			EnsureType(value, typeof(byte[]));
			parameter.DbType = DbType.Binary;
			((TAdoDbxParameter) parameter).DbxDataType = DbxParameterTypes.Blob;
			((TAdoDbxParameter) parameter).DbxSubType = DbxParameterTypes.BinarySubType;
			if(value == null)
				parameter.Value = DBNull.Value;
			else
				parameter.Value = value;
		}

		/// <summary>
		/// A byte array column has no string form, so conversion from a string always fails.
		/// </summary>
		public void StringToParameter(string value, IDataParameter parameter)
		{
			throw new InvalidOperationException(PersistenceStringRes.sCannotConvertStringToByteArray);
		}

		#endregion

		/// <summary>
		/// <see cref="ISingleColumnAttributemapping.ColumnToValue">ISingleColumnAttributemapping.ColumnToValue</see>
		/// </summary>
		public override object ColumnToValue(object columnValue)
		{
			// Type checking happens before the DBNull test, so EnsureType must accept DBNull or a
			// null column would be rejected.
			EnsureType(columnValue, typeof(byte[]));

			if(DBNull.Value.Equals(columnValue))
				return null;
			else
				return columnValue;
		}
		/// <summary>
		/// Byte arrays are compared by content, not by reference; the column value is converted
		/// first so DBNull compares as null.
		/// </summary>
		public override bool IsEqual(object value, object columnValue)
		{
			return MappingUtils.ByteArraysAreEqual(value, ColumnToValue(columnValue));
		}
	}

	/// <summary>
	/// Converts a string to a string database attribute. It has performance problems when used to make queries with equal to the index.
	/// </summary>
	public sealed class StringAsDbxBlob: AbstractSingleColumnAttribute, ISingleColumnAttributemapping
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
			// Text is stored as a text-subtype blob, so equality lookups through an index are
			// slow.
			return "BLOB SUB_TYPE TEXT";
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

			// Null becomes DBNull; other strings are sent as char arrays with the memo blob
			// subtype.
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
			// Text blobs are read back as char arrays and rebuilt into a string.
			EnsureType(columnValue, typeof(char[]));

			if(DBNull.Value.Equals(columnValue))
				return null;
			else
				return new string((char[])columnValue);
		}
	}

	/// <summary>
	/// Converts a string to a string database attribute. It has performance problems when used to make queries with equal to the index.
	/// </summary>
	public sealed class StringAsDbxVarChar: AbstractStringSingleColumnAttribute, ISingleColumnAttributemapping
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
			// A positive length gives a sized column, for example 40 gives "VARCHAR(40)"; zero or
			// less gives plain "VARCHAR".
			if(length > 0)
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, "VARCHAR({0:d})", length);
			else 
				return "VARCHAR";
		}

		/// <summary>
		/// <see cref="ISingleColumnAttributemapping.ValueToParameter">ISingleColumnAttributemapping.ValueToParameter</see>
		/// </summary>
		public void ValueToParameter(object value, IDataParameter parameter)
		{
			// The parameter is cast to TAdoDbxParameter further down, so it must not be null.
			if (parameter == null) throw new ArgumentNullException("parameter");

			EnsureType(value, typeof(string));
			((TAdoDbxParameter) parameter).DbxDataType = DbxParameterTypes.AnsiString;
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
			// VARCHAR columns come back as strings, so the value is returned unchanged.
			EnsureType(columnValue, typeof(string));

			if(DBNull.Value.Equals(columnValue))
				return null;
			else
				return columnValue;
		}
	}
}
