/*
 * Holds the shared bookkeeping of an info object: its id, type name, build flags and rule-app
 * provider. The provider arrives only through the explicit SetInfoProvider. That method stores the
 * provider and then calls the overridable Initialize hook, so a subclass can use Provider inside
 * Initialize.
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

	internal class InfoTrackingRecord : IRequiresInfoProvider, IInfo, IInfoTrackingRecord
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

		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			// Runs after the assignment so that Initialize overrides already see the provider.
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
	
		
		
		
		public string InfoTypeName {
			get;
			set;
		}
	
		
		
		public bool IsBuilt {
			get;
			set;
		}
	
		
		
		public bool IsBuilding {
			get;
			set;
		}
	
		#endregion
	}
}
