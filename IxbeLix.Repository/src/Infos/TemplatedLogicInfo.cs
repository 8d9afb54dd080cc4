/*
 * Represents logic produced from a template. The nested loader resolves the template definition,
 * transforms it into an action definition and adds a TemplatedLogicInfo with one placeholder per
 * supplied value. It then loads the transformed logic as children under the InnerLogic group key.
 * The info acts as a logical container: its children live in the parent container's Values, keyed
 * by this info and that group key. Container settings are delegated to its own logical parent.
 * Building sets the templated-logic function id and then builds each inner element.
 */
namespace IxbeLix.Repository.Infos
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Security;
	using IxbeLix.Repository;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Infos.Builders;
	using IxbeLix.Repository.Vocabulary;
		using IxbeLix.Repository.RuleElements;

	using IxbeLix.Runtime.Tracing.Events;
	using IxbeLix.Runtime.Tracing.Frames;
	
	#endregion

	using IxbeLix.Repository.Infos.Loaders;
	using IxbeLix.Repository;
	using IxbeLix.Repository.Vocabulary;
	#region Info Class
	internal class TemplatedLogicInfo : LogicInfo, ITemplatedLogicInfo, ILogicElementsContainerInfo, ILogicalContainerInfo, ISchemaContext
	{
		#region Head LogicGroupKeys 
		public static class LogicGroupKeys
		{
			/// <summary>
			/// The group key shared by the loader, which stores the transformed children under it,
			/// and InnerLogic, which reads them back.
			/// </summary>
			public static string InnerLogic = "InnerLogic";
		}
		#endregion

		#region Static Load Helpers
		#region Def Loaders
		public static class TemplateValueDefLoader
		{
			public static void LoadTemplateValueDef(BuildTaskFrame taskFrame, LogicDefLoadContext loadContext, TemplateValueDef templateValueDef)
			{
				// Every check and the transform run before AddChildInfo, so a BuildException here
				// leaves no partial info behind. The definition must be both an IDynamicActionDef
				// and a TemplateDef.
				var sourceDef = loadContext.InfoLoadEngine.RuleAppDef.LookupDefByDefGuid(templateValueDef.SourceTemplateGuid);
				if(sourceDef == null)
					throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Failed to resolve source template definition"));
				if(!(sourceDef is IDynamicActionDef) || !(sourceDef is TemplateDef))
					throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Invalid source template definition type '" + sourceDef.Name + "'"));

				var dynamicActionDef = (IDynamicActionDef)sourceDef;
	
				var sourceLogicTemplate = loadContext.InfoLoadEngine.EnsureSourceLogicTemplateInfo((TemplateDef)dynamicActionDef);

				var transformedLogic = dynamicActionDef.BuildActionDef(templateValueDef);
				if(transformedLogic == null)
					throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Failed to tranform template '" + sourceDef.Name + "'"));

				var templatedLogicInfo = loadContext.AddChildInfo<TemplatedLogicInfo>(templateValueDef);
				templatedLogicInfo.SourceLogicTemplate = sourceLogicTemplate;

				// Each supplied pair becomes a placeholder: the key is the name and the value is
				// the source expression text.
				foreach (KeyValuePair<string, string> placeholderValue in templateValueDef.PlaceholderValues)
				{
					var placeholderInfo = templatedLogicInfo.Placeholders.AddNew();
					placeholderInfo.PlaceholderName = placeholderValue.Key;
					placeholderInfo.PlaceholderSourceExpression = placeholderValue.Value;
				}


				// Makes the new info the logical container, so the transformed logic lands in its
				// InnerLogic group.
				var innerLoadContext = loadContext.ForChildLogicContainer(templatedLogicInfo, LogicGroupKeys.InnerLogic);
				LogicDefLoader.LoadLogicElement(taskFrame, innerLoadContext, transformedLogic);
			}
		}
		#endregion
		#endregion

		#region Private Fields
		private TemplatedLogicInfoPlaceholdersCollection _placeholders;
		#endregion

		#region Public Properties
		ITemplatedLogicInfoPlaceholdersCollection ITemplatedLogicInfo.Placeholders
		{
			get { return Placeholders.ReadOnly; }
		}
	
		
		
		public string TemplateName {
			get;
			set;
		}
	
		public TemplatedLogicInfoPlaceholdersCollection Placeholders {
			get { return _placeholders; }
		}
	
		public bool Placeholders_HasMembers {
			get;
			set;
		}
	

	
		public LogicTemplateInfo SourceLogicTemplate {
			get;
			set;
		}
	
		#endregion

		#region Explicit IInfoMethods
		protected override void Initialize()
		{
			base.Initialize();
			// Built here rather than in a constructor because the collection reads Provider, which
			// is set just before Initialize runs.
			_placeholders = new TemplatedLogicInfoPlaceholdersCollection(this);
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			// Records that this element consumes the template it was made from.
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, SourceLogicTemplate);
		}
		#endregion

		private ILogicInfo[] _cachedChildLogicElements_ExcludingParameters;

		IEnumerable<ILogicInfo> ILogicElementsContainerInfo.ChildLogicElements_ExcludingParameters
		{
			get
			{
				// Filled on first read, dropping nulls and rule set parameters, and not cleared
				// anywhere here. Inner logic added later is not reflected.
				return _cachedChildLogicElements_ExcludingParameters
				       ??
				       (_cachedChildLogicElements_ExcludingParameters =
				        InnerLogic.Where(l => l != null && !(l is IRuleSetParameterInfo)).ToArray());
			}
		}

		IEnumerable<IValueInfo> ILogicElementsContainerInfo.GetChildElements()
		{
			return this.ParentContainer.Values.GetChildElementsUnder(this);
		}
		#region Render Methods
		protected override string GetIconName()
		{
			return "Template";
		}
		
		public override bool ShowRuleValueChangeMessage
		{
			get { return ShowInExecutionLog; }
		}

		string ILogicalContainerInfo.GetRightHandElementId(ValueInfo forChildValueInfo)
		{
			// For an element id "E" and a child named "Amount", the result is "E/Amount".
			return String.Format("{0}/{1}", ((IExecutableInfo)this).RightHandElementId, forChildValueInfo.Name);
		}

		#endregion

		#region Build Method
		protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
		{
			base.Build(engine, taskFrame);
			// The function id is set after the base build; each inner element is then built
			// through the engine in enumeration order.
			FunctionId = FunctionIds.TemplatedLogicFunction;
			foreach(LogicInfo l in InnerLogic)
				engine.BuildInfo(taskFrame, l);
		}

		bool ILogicalContainerInfo.IncludeGroupKeyInChildrenFullName(string logicGroupKey)
		{
			// Never includes the group key: a child "R1" under an element with full name "P.T" is
			// named "P.T.R1", not "P.T.InnerLogic.R1".
			return false;
		}

		#endregion

		#region Generic LogicalGroup Methods
		public IEnumerable<LogicInfo> InnerLogic
		{
			// Queried from the parent container on every read, not stored.
			get { return ParentContainer.Values.GetChildLogicFor(this, TemplatedLogicInfo.LogicGroupKeys.InnerLogic); }
		}

		#endregion

		IEnumerable<ILogicInfo> ITemplatedLogicInfo.InnerLogic
		{
			get { return InnerLogic.Cast<ILogicInfo>(); }
		}
   
		ContainerInfo ILogicalContainerInfo.ContainerInfo
		{
		    get { return this.ParentContainer; }
		}

		T ILogicalContainerInfo.AddNewChild<T>(string logicGroupKey)
		{
			// New children join the same parent-container values under this info and the given
			// group key, so InnerLogic finds them when that key is InnerLogic.
			return this.ParentContainer.Values.AddNew<T>(this, logicGroupKey);
		}

		bool ILogicalContainerInfo.ChildrenCanOwnDependencies
		{
			 // This and the next three settings pass through unchanged from this element's own
			 // logical parent.
			 get { return this.LogicalParentContainer.ChildrenCanOwnDependencies; }
		}

		bool ILogicalContainerInfo.ChildrenCanRunInParallel
		{
			 get { return this.LogicalParentContainer.ChildrenCanRunInParallel; }
		}

		ExecutionModel ILogicalContainerInfo.DefaultChildExecutionModel
		{
			 get { return this.LogicalParentContainer.DefaultChildExecutionModel; }
		}

		LogicDependencyRole ILogicalContainerInfo.DefaultChildLogicDependencyRole
		{
			 get { return this.LogicalParentContainer.DefaultChildLogicDependencyRole; }
		}
	}
	#endregion
}
