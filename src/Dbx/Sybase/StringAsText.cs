using System;
using System.Data;

using Borland.Data;
using Eco.Persistence.Configuration;
using Eco.Persistence.Default;
using Eco.Persistence.Dbx;

namespace Eco.Persistence.Dbx.Sybase
{
	/// <summary>
	/// Maps a string attribute to a Sybase TEXT column; values are read back as char[], not string.
	/// </summary>
	public sealed class StringAsText: AbstractSingleColumnAttribute, ISingleColumnAttributemapping
	{
		#region ISingleColumnAttributemapping Members

		public Type ValueType()
		{
			return typeof(string);
		}

		public string ColumnType(int length)
		{
			return "TEXT";
		}

		public string DefaultDbValue(string modeledValue, SqlDatabaseConfig sqlDatabaseConfig)
		{
			return modeledValue;
		}

		public void ValueToParameter(object value, IDataParameter parameter)
		{
			this.EnsureType(value, typeof(string));
			if (value == null)
				parameter.Value = DBNull.Value;
			else
				parameter.Value = value;
			((TAdoDbxParameter)parameter).DbxDataType = 3;
			((TAdoDbxParameter)parameter).DbxSubType = 22;
		}

		public void StringToParameter(string value, IDataParameter parameter)
		{
			this.ValueToParameter(value, parameter);
		}

		public override object ColumnToValue(object columnValue)
		{
			// A TEXT column arrives as char[], so this type is checked here instead of string.
			this.EnsureType(columnValue, typeof(char[]));
			if (DBNull.Value.Equals(columnValue))
				return null;
			return new string((char[])columnValue);
		}
		#endregion
	}
}
