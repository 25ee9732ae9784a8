using System;
using System.Data;
using Borland.Data;
using Eco.Persistence;
using Eco.Persistence.Configuration;
using Eco.Persistence.Default;


namespace Eco.Persistence.Dbx.Oracle
{
	/// <summary>
	/// Converts a byte[] to a image database column.
	/// </summary>
	public sealed class ByteArrayAsBlob: AbstractSingleColumnAttribute, ISingleColumnAttributemapping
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
			// The length argument is ignored; every byte array gets a BLOB column.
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
			// EnsureType runs before anything is written to the parameter.
			EnsureType(value, typeof(byte[]));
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
			throw new InvalidOperationException(PersistenceStringRes.sCannotConvertStringToByteArray);
		}

		#endregion

		/// <summary>
		/// <see cref="ISingleColumnAttributemapping.ColumnToValue">ISingleColumnAttributemapping.ColumnToValue</see>
		/// </summary>
		public override object ColumnToValue(object columnValue)
		{
			// A non-null byte array is returned as it is.
			EnsureType(columnValue, typeof(byte[]));

			if(DBNull.Value.Equals(columnValue))
				return null;
			else
				return columnValue;
		}
		/// <summary>
		/// Comparison is by content; DBNull in the column becomes null before the compare.
		/// </summary>
		public override bool IsEqual(object value, object columnValue)
		{
			return MappingUtils.ByteArraysAreEqual(value, ColumnToValue(columnValue));
		}
	}

	/// <summary>
	/// Converts a string to a string database attribute. It has performance problems when used to make queries with equal to the index.
	/// </summary>
	public sealed class StringAsClob: AbstractSingleColumnAttribute, ISingleColumnAttributemapping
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
			return "CLOB";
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
			// The cast further down relies on this check passing.
			EnsureType(value, typeof(string));

			string castedValue = (string)value;
			// Both null and empty strings are written as DBNull, so an empty string cannot be
			// stored as distinct from null.
			if(string.IsNullOrEmpty(castedValue))
				parameter.Value = DBNull.Value;
			else
				parameter.Value = castedValue.ToCharArray();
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
			// A CLOB comes back as a char array.
			EnsureType(columnValue, typeof(char[]));

			// DBNull is read back as an empty string, so a stored null and a stored empty string
			// both become empty.
			if(DBNull.Value.Equals(columnValue))
				return string.Empty;
			else
				return new string((char[])columnValue);
		}
	}

	/// <summary>
	/// Converts a string to a string database attribute. It has performance problems when used to make queries with equal to the index.
	/// </summary>
	public sealed class StringAsNClob: AbstractSingleColumnAttribute, ISingleColumnAttributemapping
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
			return "NCLOB";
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

			string castedValue = (string)value;
			// Null and empty strings are both written as DBNull.
			if(string.IsNullOrEmpty(castedValue))
				parameter.Value = DBNull.Value;
			else
				parameter.Value = castedValue.ToCharArray();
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
			// Unlike StringAsClob, a DBNull column is read back here as null, not as an empty
			// string.
			EnsureType(columnValue, typeof(char[]));

			if(DBNull.Value.Equals(columnValue))
				return null;
			else
				return new string((char[])columnValue);
		}
	}
}
