/*
 * Maps byte[] attributes to a binary parameter for the Blackfish engine, while the other mapping
 * members come from the base byte-array mapping.
 */
using System;
using System.Data;
using Borland.Data;

using Eco.Persistence;
using Eco.Persistence.Configuration;
using Eco.Persistence.Default;

namespace Eco.Persistence.Dbx.Blackfish
{
	/// <summary>
	/// Converts a byte[] to a image database column.
	/// </summary>
	public sealed class ByteArrayAsDbxVarBinary: Eco.Persistence.Blackfish.GenericByteArrayAsVarBinary, ISingleColumnAttributemapping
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
		/// <see cref="ISingleColumnAttributemapping.ValueToParameter">ISingleColumnAttributemapping.ValueToParameter</see>
		/// </summary>
		public void ValueToParameter(object value, IDataParameter parameter)
		{
			// DbType is set before the value, so a null value, written as DBNull, still goes out
			// typed as binary.
			parameter.DbType = DbType.Binary;
			if(value == null)
				parameter.Value = DBNull.Value;
			else
				parameter.Value = value;
		}

		#endregion
	}
}
