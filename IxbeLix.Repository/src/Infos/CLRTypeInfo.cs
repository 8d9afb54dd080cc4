namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// A CLR type named by assembly and full type name. DataTypesAccessor.GetOrCreateCLRTypeInfo
	/// keeps one instance per pair, so instances can be compared by reference.
	/// </summary>
	internal class CLRTypeInfo : IInfo, ICLRTypeInfo
	{
		public int InfoId { get; set; }

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
		}

		public string AssemblyName { get; set; }

		public string FullTypeName { get; set; }
	}
}
