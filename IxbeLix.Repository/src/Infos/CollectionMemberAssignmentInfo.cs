/*
 * Holds a target and a source expression for one collection member assignment, and runs Initialize
 * as soon as its info provider is set.
 */
namespace IxbeLix.Repository.Infos
{
	internal class CollectionMemberAssignmentInfo : IRequiresInfoProvider, ICollectionMemberAssignmentInfo
	{
		protected IRuleAppInfoProvider _provider;
		protected virtual void Initialize()
		{
		}

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
		}

        void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			// Runs after the provider is stored, so an override can already read Provider.
			Initialize();
		}
		public IRuleAppInfoProvider Provider { get { return _provider; } }

		public int InfoId { get; set; }
		public string TargetExpression { get; set; }
		public string SourceExpression { get; set; }
	}
}
