/*
 * Base for data infos that receive a rule-app info provider after construction and then run the
 * Initialize hook, so subclasses can build state that needs the provider. It holds the source
 * definition, the owning rule app and the return type, and derives display values such as FullName
 * and the tree icon name from them.
 */
using System;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Infos
{
	abstract class DataInfo : IRequiresInfoProvider, IInfo, IDataInfo, IDefInfo, IVisualDisplayInfo
	{
		protected IRuleAppInfoProvider _provider;

		protected abstract string GetIconName();

		protected virtual void Initialize() { }

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
		}

		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			// Initialize runs only after _provider is assigned, so overrides can read Provider;
			// subclasses that build child collections from Provider depend on this order.
			Initialize();
		}

		public IRuleAppInfoProvider Provider
		{
			get { return _provider; }
		}

		public int InfoId { get; set; }

		ISourceDefInfo IDataInfo.SourceDefInfo
		{
			get { return SourceDefInfo; }
		}

		public Guid SourceDefGuid
		{
			get 
			{
				if (this.SourceDefInfo != null)
					return this.SourceDefInfo.SourceDefGuid;
				return Guid.Empty;
			}
		}

		void IDefInfo.SetSourceDefInfo(SourceDefInfo sourceDefInfo)
		{
			SourceDefInfo = sourceDefInfo;
		}

		public SourceDefInfo SourceDefInfo { get; set; }

		public abstract bool RequiresVersionDatesToResolve { get; }

		public string Name { get; set; }

		public RuleApplicationInfo ParentRuleApp { get; set; }

		public DataTypeInfo ReturnDataType { get; set; }

		bool IVisualDisplayInfo.SupportsTraceEvaluationDetail
		{
			get { return false; }
		}

		string IVisualDisplayInfo.TreeIconName
		{
			get { return GetIconName(); }
		}

		public string FullName
		{
			get
			{
				// With a parent named App and Name Rate this gives App.Rate; without a parent,
				// just Name.
				if (ParentRuleApp != null)
					return string.Format("{0}.{1}", ParentRuleApp.Name, Name);
				return Name;
			}
		}

		public override string ToString()
		{
			return string.Format("{0} ({1})",
				Name, GetType().Name);
		}
	}
}
