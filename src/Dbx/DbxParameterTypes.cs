namespace Eco.Persistence.Dbx
{
	/// <summary>
	/// Data type and sub type codes assigned to DBX parameters.
	/// </summary>
	internal static class DbxParameterTypes
	{
		/// <summary>
		/// These codes are written into DbxDataType and DbxSubType on TAdoDbxParameter; the mappers
		/// pair Blob with either MemoSubType or BinarySubType.
		/// </summary>
		public const int AnsiString = 1;
		public const int Blob = 3;
		public const int MemoSubType = 22;
		public const int BinarySubType = 23;
	}
}
