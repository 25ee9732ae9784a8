using System;
using System.Data;

using Borland.Data;
using Eco.Persistence.Configuration;
using Eco.Persistence.Default;
using Eco.Persistence.Dbx;

namespace Eco.Persistence.Dbx.Sybase
{
	/// <summary>
	/// Maps a byte[] attribute to a Sybase IMAGE column; string conversion is refused, so only
	/// byte[] values or null reach the driver.
	/// </summary>
	public sealed class ByteArrayAsImage: AbstractSingleColumnAttribute, ISingleColumnAttributemapping
	{
		#region ISingleColumnAttributemapping Members

		public Type ValueType()
		{
			return typeof(byte[]);
		}

		public string ColumnType(int length)
		{
			return "IMAGE";
		}

		public string DefaultDbValue(string modeledValue, SqlDatabaseConfig sqlDatabaseConfig)
		{
			return modeledValue;
		}

		public void ValueToParameter(object value, IDataParameter parameter)
		{
			this.EnsureType(value, typeof(byte[]));
			// The driver type codes are set after DbType so they are the last type settings
			// applied to the parameter.
			parameter.DbType = DbType.Binary;
			((TAdoDbxParameter)parameter).DbxDataType = 3;
			((TAdoDbxParameter)parameter).DbxSubType = 23;
			// A null attribute must be sent as DBNull, since the parameter would not write a SQL
			// NULL from a plain null.
			if (value == null)
				parameter.Value = DBNull.Value;
			else
				parameter.Value = value;
		}

		public void StringToParameter(string value, IDataParameter parameter)
		{
			throw new InvalidOperationException(PersistenceStringRes.sCannotConvertImageToString);
		}

		public override object ColumnToValue(object columnValue)
		{
			this.EnsureType(columnValue, typeof (byte[]));
			// DBNull from the reader becomes null, matching what ValueToParameter writes for a
			// null attribute.
			if (DBNull.Value.Equals(columnValue))
				return null;
			return columnValue;
		}

		public override bool IsEqual(object value, object columnValue)
		{
			// Compares contents rather than references, because each read yields a fresh array.
			return Eco.Persistence.Default.MappingUtils.ByteArraysAreEqual(
				value,
				this.ColumnToValue(columnValue));
		}
		#endregion
	}
}
