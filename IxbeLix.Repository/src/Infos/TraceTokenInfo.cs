/*
 * Abstract base for the tokens of a trace message, where each subclass names its TokenType. The
 * provider arrives only through the explicit SetInfoProvider, which stores it before calling the
 * Initialize hook. Initialize and AppendInfoUsages do nothing here and exist for subclasses to
 * extend.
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

	#region Abstract Info
	internal abstract class TraceTokenInfo : IRequiresInfoProvider, IInfo, ITraceTokenInfo
	{
		#region Fields
		protected IRuleAppInfoProvider _provider;
		#endregion

		#region Enums

		public abstract TraceTokenType TokenType {
			get;
		}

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
			// Called after the assignment so subclass initialization can already use Provider.
			Initialize();
		}

		#endregion

		#region Public Properties

		public IRuleAppInfoProvider Provider
		{
			get
			{
				return _provider;
			}
		}
		public int InfoId {
			get;
			set;
		}
		#endregion
	}
	#endregion
}
