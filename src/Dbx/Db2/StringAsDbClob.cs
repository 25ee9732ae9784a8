using System;
using System.Data;
using Borland.Data;
using Eco.Persistence;
using Eco.Persistence.Configuration;
using Eco.Persistence.Default;

namespace Eco.Persistence.Dbx.Db2
{
	/// <summary>
	/// Converts a string to a string database attribute. It has performance problems when used to make queries with equal to the index.
	/// </summary>
	public sealed class StringAsDbClob: AbstractSingleColumnAttribute, ISingleColumnAttributemapping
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
			return "DBCLOB";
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
			// A null string becomes DBNull; anything else is sent as a char array, the same form
			// ColumnToValue expects to read back.
			if(value == null)
				parameter.Value = DBNull.Value;
			else
				parameter.Value = ((string)value).ToCharArray();
			((TAdoDbxParameter) parameter).DbxDataType = DbxParameterTypes.Blob;
			((TAdoDbxParameter) parameter).DbxSubType = DbxParameterTypes.MemoSubType;
		}

		/// <summary>
		/// A string value goes through the same path as ValueToParameter, so it is stored as memo
		/// text.
		/// </summary>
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
			// This assumes a non-null column value always comes back as a char array; the cast
			// throws on any other type.
			if(DBNull.Value.Equals(columnValue))
				return null;
			else
				return new string((char[])columnValue);
		}
	}
}
