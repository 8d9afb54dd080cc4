using System;

namespace IxbeLix.Repository.Infos
{
	#region ExternalRefreshPathInfo
	/// <summary>
	/// Holds a path to refresh and whether to recurse into it. It has no child collections, so
	/// Initialize has nothing to build.
	/// </summary>
	internal class ExternalRefreshPathInfo : IRequiresInfoProvider, IInfo, IExternalRefreshPathInfo
	{
		protected IRuleAppInfoProvider _provider;

		#region OnSet/OnDoAfter Handler Methods

		protected virtual void Initialize()
		{
			//When overriding, call the base method first and then add additional logic...
		}

		#endregion
		#region Synthetic Properties

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
		}

		#endregion

		#region IRequiresInfoProvider<IRuleAppInfoProvider> Members

		/// <summary>
		/// The provider is stored before Initialize, so code overriding Initialize can already read
		/// Provider.
		/// </summary>
		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			Initialize();
		}

		/// <summary>
		/// Provider used by this info object.
		/// </summary>
		public IRuleAppInfoProvider Provider
		{
			get
			{
				return _provider;
			}
		}

		#endregion
		#region IInfo Members

		/// <summary>    
		/// Gets or sets a unique integer identifier for this info object.
		/// </summary>
		public int InfoId { get; set; }
		#endregion
		#region Object Accessors

		#endregion

		#region Properties and methods To Be Overridden by RuleApplication

		#endregion

		/// <summary>
		/// Get or sets the path to refresh.
		/// </summary>
		public string Path { get; set; }
		/// <summary>
		/// Whether or not the path should be refreshed recursively.
		/// </summary>
		public bool IsRecursive { get; set; }
	}
	#endregion
}
