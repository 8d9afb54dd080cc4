/*
 * Holds one argument of an execute-rule-set action: its name, its position, its raw formula and,
 * after association during the parent's build, its target parameter. Setting the provider stores
 * it and then runs Initialize.
 */
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime;

namespace IxbeLix.Repository.Infos
{
	internal class ExecuteRuleSetArgumentInfo : IRequiresInfoProvider, Info, IExecuteRuleSetArgumentInfo, IVisualDisplayInfo
	{
		protected IRuleAppInfoProvider _provider;

		protected virtual void Initialize() { }

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.ParameterInfo);
		}

		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			Initialize();
		}

		public IRuleAppInfoProvider Provider
		{
			get { return _provider; }
		}

		public int InfoId { get; set; }

		public string ArgumentName { get; set; }

		public int ArgumentIndex { get; set; }

		public string SourceExpression { get; set; }

		public RuleSetParameterInfo ParameterInfo { get; set; }

		bool IVisualDisplayInfo.SupportsTraceEvaluationDetail
		{
			get { return false; } //Node created during evaluation of the parent ExecuteRuleSetActionInfo
		}

		string IVisualDisplayInfo.TreeIconName
		{
			get
			{
				// The icon comes from the associated parameter, so ParameterInfo must be set
				// before the icon is read.
				return ((IVisualDisplayInfo)ParameterInfo).TreeIconName;
			}
		}
	}
}
