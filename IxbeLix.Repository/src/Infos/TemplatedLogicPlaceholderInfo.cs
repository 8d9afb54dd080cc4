/*
 * Stores one placeholder assignment of a templated logic element: the placeholder's name and the
 * expression text supplied for it, plus the info id. The provider is attached through
 * SetInfoProvider, which stores it and then calls Initialize. Both Initialize and AppendInfoUsages
 * do nothing here, so no usages are recorded for a placeholder.
 */
namespace IxbeLix.Repository.Infos
{
	#region Using Directives

	using System.Security;
	using IxbeLix.Repository;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Infos.Builders;
	using IxbeLix.Repository.Vocabulary;
		using IxbeLix.Repository.RuleElements;

	using IxbeLix.Runtime.Tracing.Events;
	using IxbeLix.Runtime.Tracing.Frames;
	
	#endregion

	/// <summary>
	/// One filled-in template placeholder: the name and the source expression given for it.
	/// </summary>
	internal class TemplatedLogicPlaceholderInfo : IRequiresInfoProvider, IInfo, ITemplatedLogicPlaceholderInfo
	{
		#region Private Fields
		protected IRuleAppInfoProvider _provider;
		#endregion
		#region Explicit IInfoMethods
		protected virtual void Initialize()
		{
		}

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
		}
		#endregion
		#region Explicit IRequiresInfoProvider Methods

		/// <summary>
		/// Initialize runs only after the provider is stored.
		/// </summary>
		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			Initialize();
		}

		public IRuleAppInfoProvider Provider
		{
			get { return _provider; }
		}
		#endregion
		#region Public Properties
		public int InfoId {
			get;
			set;
		}
	
		
		
		
		public string PlaceholderName {
			get;
			set;
		}
	
		
		
		/// <summary>
		/// Kept as text; the template loader copies it straight from the definition's placeholder
		/// map, keyed by PlaceholderName.
		/// </summary>
		public string PlaceholderSourceExpression {
			get;
			set;
		}
	
		#endregion
	}
}
