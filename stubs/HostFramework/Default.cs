// Stand-in for the host persistence framework, which can't be had here: the attribute mapper bases
// and helpers that this library's mappers build on, and the host mappers that it names.
using System;
using System.Data;
using System.Globalization;

using Eco.Persistence.Configuration;

namespace Eco.Persistence.Default
{
	public abstract class AbstractSingleColumnAttribute
	{
		public abstract object ColumnToValue(object columnValue);

		public virtual bool IsEqual(object value, object columnValue)
		{
			return Equals(value, ColumnToValue(columnValue));
		}

		/// <summary>
		/// Lets null and DBNull through; a value of any other type than the one given is refused.
		/// </summary>
		protected void EnsureType(object value, Type type)
		{
			if(value != null && !(value is DBNull) && value.GetType() != type)
				throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "A {0} was given where a {1} is mapped", value.GetType(), type));
		}
	}

	public abstract class AbstractStringSingleColumnAttribute : AbstractSingleColumnAttribute
	{
		/// <summary>
		/// The modeled value as a quoted SQL string literal.
		/// </summary>
		public string DefaultDbValue(string modeledValue, SqlDatabaseConfig sqlDatabaseConfig)
		{
			return "'" + modeledValue.Replace("'", "''") + "'";
		}
	}

	public abstract class AbstractNumericSingleColumnAttribute : AbstractSingleColumnAttribute
	{
		public string DefaultDbValue(string modeledValue, SqlDatabaseConfig sqlDatabaseConfig)
		{
			return modeledValue;
		}
	}

	public static class MappingUtils
	{
		/// <summary>
		/// Byte arrays are equal by content; null equals only null.
		/// </summary>
		public static bool ByteArraysAreEqual(object value1, object value2)
		{
			if(value1 == null || value2 == null)
				return value1 == value2;
			return ((byte[])value1).AsSpan().SequenceEqual((byte[])value2);
		}

		public static byte ConvertStringToByte(string value)
		{
			return byte.Parse(value, CultureInfo.InvariantCulture);
		}
	}
}

namespace Eco.Persistence.Blackfish
{
	using Eco.Persistence.Default;

	/// <summary>
	/// Maps a byte[] to a VARBINARY column.
	/// </summary>
	public class GenericByteArrayAsVarBinary : AbstractSingleColumnAttribute
	{
		public string ColumnType(int length)
		{
			return "VARBINARY";
		}

		public string DefaultDbValue(string modeledValue, SqlDatabaseConfig sqlDatabaseConfig)
		{
			return modeledValue;
		}

		public void StringToParameter(string value, IDataParameter parameter)
		{
			throw new InvalidOperationException(PersistenceStringRes.sCannotConvertStringToByteArray);
		}

		public override object ColumnToValue(object columnValue)
		{
			EnsureType(columnValue, typeof(byte[]));
			if(DBNull.Value.Equals(columnValue))
				return null;
			return columnValue;
		}

		public override bool IsEqual(object value, object columnValue)
		{
			return MappingUtils.ByteArraysAreEqual(value, ColumnToValue(columnValue));
		}
	}
}

namespace Eco.Persistence.Interbase
{
	/// <summary>
	/// A host mapper that this library only registers.
	/// </summary>
	public class CharAsNCharUnicode
	{
	}
}

namespace Eco.Persistence.MySql
{
	/// <summary>
	/// A host mapper that this library only registers.
	/// </summary>
	public class Int64AsBigInt
	{
	}
}
