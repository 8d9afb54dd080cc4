#pragma warning disable 1591

namespace IxbeLix.Repository.Infos {
	using System.Linq;
	using System.Collections;
	using System.Collections.Generic;
	using IxbeLix.Repository.Infos.Builders;
	using IxbeLix.Repository.Infos.Loaders;
	using Data=System.Data;
	using RuleElements=IxbeLix.Repository.RuleElements;
	using Runtime=IxbeLix.Runtime;
	using Runtime.Tracing;
	using Runtime.Tracing.Events;
	using Runtime.Tracing.Frames;


    /// <summary>
    /// Serves several purposes. 
    /// 
    /// Repository authors place instances of this info into their rules.
    /// 
    /// Used by JIT compiler logic and rule execution to determine what to do.
    /// </summary>
    internal abstract class ExecuteQueryActionInfo : ActionInfo, IExecuteQueryActionInfo
    {
        /// <summary>
        /// Each concrete query action supplies the activity type used in its trace events.
        /// </summary>
        protected abstract TraceActivityType TraceEventActivityType {get; }
        private ExecuteQueryActionInfoArgumentsCollection _arguments;
        /// <summary>
        /// Performs base class initialization.
        /// </summary>
        protected override void Initialize() {
            base.Initialize();
            // The collection reads this info's Provider, so it can only be created after the
            // provider is set, which is why it happens in Initialize.
            _arguments = new ExecuteQueryActionInfoArgumentsCollection(this);
        }

        /// <summary>
        /// Appends any required InfoUsages in the usageTable for this and any child infos.
        /// The InfoUsage api is most typically used by ILogicInfoScanners to retrieve the relationships
        /// so that logic can be ordered appropriately.
        /// The precedented InfoType is: UpdatesInfo
        /// </summary>
        /// <param name="infoUsageTable"></param>
        public override void AppendInfoUsages(InfoUsageTable infoUsageTable) {
             base.AppendInfoUsages(infoUsageTable);
             // Arguments are consumed and the result mapping is updated. The ordering scanners use
             // these edges.
             infoUsageTable.AddUsage(this, InfoUsageType.Consumes, Arguments.Cast<IInfo>());
             infoUsageTable.AddUsage(this, InfoUsageType.Updates, ResultMapping);
        }

        #region Fields

        IValueMappingInfo IExecuteQueryActionInfo.ResultMapping
        {
            get { return this.ResultMapping; }
        }
        
        IExecuteQueryActionInfoArgumentsCollection IExecuteQueryActionInfo.Arguments
        {
            get { return this.Arguments.ReadOnly; }            
        }
        
        /// <summary>
        /// ValueMappingInfo
        /// </summary>
        public ValueMappingInfo ResultMapping { get; set; }
        
        /// <summary>
        /// Collection of the parameters required for the rules datasource.
        /// </summary>
        public ExecuteQueryActionInfoArgumentsCollection Arguments
        {
            get { return _arguments; }
        }

        
        public bool Arguments_HasMembers { get; set; }
        #endregion

        public override IEnumerable<IxbeLix.Repository.Infos.LogicDebugItem> GetLogicDebugItems() {
            return base.GetLogicDebugItems().Union(new[] {
                new LogicDebugItem("Arguments", Arguments.Cast<ILogicDebugString>()),
                new LogicDebugItem("ResultMapping", ResultMapping),
            });
        }

        #region Load methods
        /// <summary>
        /// Builds the infoTypes which result in execution of the contained logic.
        /// </summary>
        protected static void BuildMapping(BuildEngine engine, BuildTaskFrame taskFrame, 
            ValueMappingInfo mappingInfo, ISchemaContext callingContext, EvalSchemaContext evalSchemaContext, bool forUpdate) {
            mappingInfo.Build(engine, taskFrame, callingContext, evalSchemaContext, forUpdate);
        }


        /// <summary>
        /// Builds the Datasource Arguments
        /// </summary>
        /// <param name="engine">An instance of the Build engine. Used to build EvalInfos.</param>
        /// <param name="taskFrame">TaskFrame to be used during this builds</param>
        /// <param name="argument">Argument which we will build.</param>
        protected static void BuildArgumentInputValue(BuildEngine engine, BuildTaskFrame taskFrame, ExecuteQueryArgumentInfo argument, EvalSchemaContext evalSchemaContext) {
            // The expression is evaluated in the given schema context, not in this action's own
            // context. No direction or type check is done here.
            argument.InputValueEval = engine.BuildEvalInfo(taskFrame, evalSchemaContext, argument.SourceExpression);
        }

        #endregion

    }
}
