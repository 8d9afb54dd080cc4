namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// Allows for the saving and retieving of "Attribute" meta data for all authored aspects in a RuleRepositoryDef.
	/// </summary>
	[Info(typeof(ISourceDefAttributeInfo))]
	internal class SourceDefAttributeInfo : IRequiresInfoProvider, ISourceDefAttributeInfo
	{
		protected IRuleAppInfoProvider _provider;

		protected virtual void Initialize() { }

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable) { }

		#region IRequiresInfoProvider Members
		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			// The provider is stored before Initialize so overrides can use it.
			Initialize();
		}
		#endregion

		/// <summary>
		/// Gets the info provider.
		/// </summary>
		/// <value>The provider.</value>
		public IRuleAppInfoProvider Provider
		{
			get { return _provider; }
		}

		/// <summary>
		/// Gets the id.
		/// </summary>
		/// <value>The id.</value>
		public int InfoId { get; set; }

		#region ISourceDefAttributeInfo Members

		public string Name { get; set; }

		public string Value { get; set; }

		#endregion
	}
}
