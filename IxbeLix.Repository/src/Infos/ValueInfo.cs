namespace IxbeLix.Repository.Infos
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using IxbeLix.Repository.Infos.Builders;

	#endregion

	#region OnValueChangedActions Collections
	/// <summary>
	/// Read-only view of the expressions run when a value changes.
	/// </summary>
	internal class ReadOnlyValueInfoOnValueChangedActionsCollection : ReadOnlyInfoCollection<IEvalInfo>, IValueInfoOnValueChangedActionsCollection
	{
		internal ReadOnlyValueInfoOnValueChangedActionsCollection(List<IEvalInfo> inner)
		 : base(inner)
		{
		}
	}

	/// <summary>
	/// Expressions run when the value changes. Any change sets the value's flag and drops the
	/// cached view.
	/// </summary>
	internal class ValueInfoOnValueChangedActionsCollection : InfoCollection<EvalInfo, IEvalInfo>
	{
		public ValueInfo ValueInfo { get; private set; }

		public ValueInfoOnValueChangedActionsCollection(ValueInfo parentInfo)
		 : base(parentInfo.Provider, null)
		{
			this.ValueInfo = parentInfo;
		}

		private ReadOnlyValueInfoOnValueChangedActionsCollection _readOnlyCopy = null;

		public ReadOnlyValueInfoOnValueChangedActionsCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyValueInfoOnValueChangedActionsCollection(this.ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			this.ValueInfo.OnValueChangedActions_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
	#endregion

	#region Info Class
	/// <summary>
	/// Shared base for the values held by a container: fields and logic elements. A value sits in
	/// its ParentContainer's Values and under a logical parent (the container itself, or a logic
	/// element such as a rule set) found by LogicalParentContainerInfoId.
	/// </summary>
	internal abstract class ValueInfo : IRequiresInfoProvider, IValueInfo, IDefInfo, INamedInfo, IExecutableInfo, ISchemaContext, IBuildableInfo, IBuildErrorOwner, IVisualDisplayInfo
	{
		protected IRuleAppInfoProvider _provider;

		#region Explicit IInfoMethods
		/// <summary>
		/// Runs once the provider is set; creates the owned collection.
		/// </summary>
		protected virtual void Initialize()
		{
			_onValueChangedActions = new ValueInfoOnValueChangedActionsCollection(this);
		}

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, OnValueChangedActions.Cast<IInfo>());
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
		#endregion

		#region Explicit Accessors
		ISourceDefInfo IValueInfo.SourceDefInfo
		{
			get { return SourceDefInfo; }
		}

		IDataTypeInfo IValueInfo.DataType
		{
			get { return DataType; }
		}

		IContainerInfo IValueInfo.ParentContainer
		{
			get { return ParentContainer; }
		}

		IValueInfoOnValueChangedActionsCollection IValueInfo.OnValueChangedActions
		{
			get { return OnValueChangedActions.ReadOnly; }
		}

		IClearAgendaBehaviorInfo IExecutableInfo.PreExecuteAgendaBehavior
		{
			get { return PreExecuteAgendaBehavior; }
		}

		IClearAgendaBehaviorInfo IExecutableInfo.PostExecuteAgendaBehavior
		{
			get { return PostExecuteAgendaBehavior; }
		}

		void IDefInfo.SetSourceDefInfo(SourceDefInfo sourceDefInfo)
		{
			SourceDefInfo = sourceDefInfo;
		}
		#endregion

		#region Public Properties
		public int InfoId { get; set; }

		public string Name { get; set; }

		public DataTypeInfo DataType { get; set; }

		public SourceDefInfo SourceDefInfo { get; set; }

		public Guid SourceDefGuid
		{
			get
			{
				// Guid.Empty means no source definition has been set.
				return SourceDefInfo != null ? SourceDefInfo.SourceDefGuid : Guid.Empty;
			}
		}

		public string AuthoringElementPath { get; set; }

		/// <summary>
		/// The container whose Values hold this value.
		/// </summary>
		public ContainerInfo ParentContainer { get; set; }

		public int LogicalParentContainerInfoId { get; set; }

		/// <summary>
		/// Looked up by LogicalParentContainerInfoId, so it follows whatever id is set; null when
		/// that id names no logical container.
		/// </summary>
		public ILogicalContainerInfo LogicalParentContainer
		{
			get { return _provider.GetInfo<IInfo>(LogicalParentContainerInfoId) as ILogicalContainerInfo; }
		}

		public string LogicalGroupKey { get; set; }

		public int RingNumber { get; set; }

		public int IntraRingSequence { get; set; }

		public int LoadSequence { get; set; }

		public int ElementOrdinal { get; set; }

		public bool IsMarkedAsTempField { get; set; }

		public bool IsCalculatedField { get; set; }

		public bool IsMetric { get; set; }

		public string BoundMemberName { get; set; }

		private ValueInfoOnValueChangedActionsCollection _onValueChangedActions;

		public ValueInfoOnValueChangedActionsCollection OnValueChangedActions
		{
			get { return _onValueChangedActions; }
		}

		public bool OnValueChangedActions_HasMembers { get; set; }

		/// <summary>
		/// The get-value eval built once for this value by ValueEvalInfo.Factory.BuildEvalToValueInfo.
		/// </summary>
		public ValueEvalInfo CachedValueEvalInfo { get; set; }

		private ValueInfoResultContext _cachedValueInfoResultContext;

		/// <summary>
		/// The context is created once and reused.
		/// </summary>
		public ValueInfoResultContext GetValueInfoResultContext()
		{
			if (_cachedValueInfoResultContext == null)
				_cachedValueInfoResultContext = new ValueInfoResultContext(this);

			return _cachedValueInfoResultContext;
		}
		#endregion

		#region Execution
		public ExecutionModel ExecutionModel { get; set; }

		public int MaxExecutionCount { get; set; }

		public Guid FunctionId { get; set; }

		public ActivationSetting ActivationSetting { get; set; }

		public ClearAgendaBehaviorInfo PreExecuteAgendaBehavior { get; set; }

		public ClearAgendaBehaviorInfo PostExecuteAgendaBehavior { get; set; }

		/// <summary>
		/// Set by EnsureCachedRightHandElementId from the logical parent; null until then.
		/// </summary>
		public string RightHandElementId { get; private set; }

		internal void EnsureCachedRightHandElementId()
		{
			if (RightHandElementId == null)
				RightHandElementId = LogicalParentContainer.GetRightHandElementId(this);
		}

		public bool IsCollection
		{
			get { return DataType != null && DataType.IsCollection; }
		}

		public bool IsEntity
		{
			get { return DataType != null && DataType.IsEntity; }
		}
		#endregion

		#region Value Info Augments
		public virtual string FullName
		{
			get
			{
				return (LogicalParentContainer != null)
						   ? LogicalParentContainer.FullName + "." + Name
						   : Name;
			}
		}

		public virtual bool DependencyPublisher
		{
			get { return false; }
		}

		public virtual bool DependencyOwner
		{
			get { return false; }
		}

		public virtual MarkDirtyBehavior MarkDirtyBehavior
		{
			get { return MarkDirtyBehavior.None; }
		}

		/// <summary>
		/// A value shows in the execution log when it comes from an authored definition.
		/// </summary>
		public virtual bool ShowInExecutionLog
		{
			get { return SourceDefInfo != null; }
		}

		public virtual bool ShowRuleValueChangeMessage
		{
			get { return false; }
		}

		public virtual bool ShowAsElementInDetailStats
		{
			get { return false; }
		}

		public virtual bool StoresExecutionResult
		{
			get { return true; }
		}

		public virtual bool RecordRuleValue
		{
			get { return false; }
		}

		/// <summary>
		/// Fields that are not calculated can be assigned; other values say so themselves.
		/// </summary>
		public virtual bool IsAssignable
		{
			get { return IsField && !IsCalculatedField; }
		}

		public virtual bool IsField
		{
			get { return false; }
		}

		public virtual bool IsClassification
		{
			get { return false; }
		}

		public virtual bool IsRuleSet
		{
			get { return false; }
		}

		public virtual bool IsAction
		{
			get { return false; }
		}

		public virtual bool IsRuleElement
		{
			get { return false; }
		}

		public virtual bool IsTransientState
		{
			get { return false; }
		}

		public virtual bool IsRuleSetParameter
		{
			get { return false; }
		}

		public virtual bool IsDeclaredVariable
		{
			get { return false; }
		}

		public virtual bool IsImplicitParentContextField
		{
			get { return false; }
		}

		public virtual bool IsComplex
		{
			get { return false; }
		}
		#endregion

		#region Visual Display
		protected abstract string GetIconName();

		protected virtual bool SupportsTraceEvaluationDetail()
		{
			return false;
		}

		public string TreeIconName
		{
			get { return GetIconName(); }
		}

		bool IVisualDisplayInfo.SupportsTraceEvaluationDetail
		{
			get { return SupportsTraceEvaluationDetail(); }
		}
		#endregion

		#region Resolution and Validation
		/// <summary>
		/// A value typed as a container resolves the names of that container; other values add none.
		/// </summary>
		public virtual IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
		{
			if (checkList.FailedToAdd(InfoId)) yield break;

			if (DataType != null && DataType.IsContainer)
			{
				foreach (ResolvableNamePath path in DataType.ToContainerInfo().GetResolvableNames(checkList, localOnly, matchingName))
					yield return path;
			}
		}

		public virtual IEnumerable<ResolvableNamePath> GetResolvableInstanceMethodContainers(InfoHashSet checkList, bool localOnly)
		{
			if (DataType != null && DataType.IsContainer)
			{
				foreach (ResolvableNamePath path in DataType.ToContainerInfo().GetResolvableInstanceMethodContainers(checkList, localOnly))
					yield return path;
			}
		}

		/// <summary>
		/// The vocabulary this value brings into scope; rule sets give their own.
		/// </summary>
		protected virtual VocabularyInfo GetContextualVocabulary()
		{
			return null;
		}

		/// <summary>
		/// Templates of this value's own vocabulary come first. A field then adds those of its
		/// container type; logic adds those of its logical parent.
		/// </summary>
		public virtual IEnumerable<ExpressionTemplateInfo> GetResolvableExpressionTemplates(InfoHashSet checkList)
		{
			if (checkList.FailedToAdd(InfoId)) yield break;

			VocabularyInfo vocabulary = GetContextualVocabulary();
			if (vocabulary != null)
			{
				foreach (ExpressionTemplateInfo info in vocabulary.ExpressionTemplates)
					yield return info;
			}

			IEnumerable<ExpressionTemplateInfo> inherited = null;
			if (IsField)
			{
				if (DataType != null && DataType.IsContainer)
					inherited = DataType.ToContainerInfo().GetResolvableExpressionTemplates(checkList);
			}
			else if (LogicalParentContainer is ValueInfo)
				inherited = ((ValueInfo)LogicalParentContainer).GetResolvableExpressionTemplates(checkList);
			else if (LogicalParentContainer is ContainerInfo)
				inherited = ((ContainerInfo)LogicalParentContainer).GetResolvableExpressionTemplates(checkList);

			if (inherited != null)
			{
				foreach (ExpressionTemplateInfo info in inherited)
					yield return info;
			}
		}

		/// <summary>
		/// Values use the formulas of their logical parent.
		/// </summary>
		public virtual VersionSelectionFormulasInfo GetVersionSelectionFormulas(BuildEngine engine)
		{
			return LogicalParentContainer.GetVersionSelectionFormulas(engine);
		}

		public virtual bool SupportsAuthoredValueAssignment(ISchemaContext fromCallingContext, out BuildErrorMessage reasonForNotSupporting)
		{
			return DataType.DataTypeSupportsAuthoredValueAssignment(out reasonForNotSupporting);
		}

		public virtual bool SupportsAuthoredValueAccess(ISchemaContext fromCallingContext, out BuildErrorMessage reasonForNotSupporting)
		{
			reasonForNotSupporting = null;
			return true;
		}
		#endregion

		#region Build
		void IBuildableInfo.Build(BuildEngine engine, BuildTaskFrame taskFrame)
		{
			Build(engine, taskFrame);
		}

		protected virtual void Build(BuildEngine engine, BuildTaskFrame taskFrame)
		{
			EnsureCachedRightHandElementId();
		}

		protected virtual Guid GetBuildErrorOwnerDefGuid()
		{
			return SourceDefGuid;
		}

		Guid IBuildErrorOwner.GetBuildErrorOwnerDefGuid()
		{
			return GetBuildErrorOwnerDefGuid();
		}

		string IBuildErrorOwner.GetBuildErrorOwnerFullName()
		{
			return FullName;
		}

		string IBuildErrorOwner.GetBuildErrorOwnerLocalName()
		{
			return Name;
		}
		#endregion
	}
	#endregion
}
