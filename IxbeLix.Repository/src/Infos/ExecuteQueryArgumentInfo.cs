#pragma warning disable 1591

namespace IxbeLix.Repository.Infos {
	using System;
	using IxbeLix.Repository;
	using IxbeLix.Repository.Expressions;
	using IxbeLix.Repository.Infos.Builders;
	using IxbeLix.Repository.Infos.Loaders;
	using Data=System.Data;
	using RuleElements=IxbeLix.Repository.RuleElements;
	using Runtime=IxbeLix.Runtime;
	using Runtime.Tracing;
	using Runtime.Tracing.Events;
	using Runtime.Tracing.Frames;


    /// <summary>
    /// Holds information about an Repository DatabaseArgumentParameter
    /// </summary>
    internal class ExecuteQueryArgumentInfo : IRequiresInfoProvider, IExecuteQueryArgumentInfo, IDefInfo, ILogicDebugString
    {
        /// <summary>
        /// Set through SetInfoProvider, and Initialize runs right after it.
        /// </summary>
        protected IRuleAppInfoProvider _provider;

        /// <summary>
		/// Performs base class initialization.
		/// </summary>
		protected virtual void Initialize() {}

        /// <summary>
        /// Appends any required InfoUsages in the usageTable for this and any child infos.
        /// The InfoUsage api is most typically used by ILogicInfoScanners to retrieve the relationships
        /// so that logic can be ordered appropriately.
        /// The precedented InfoType is: UpdatesInfo
        /// </summary>
        /// <param name="infoUsageTable"></param>
        public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable) {
            // Only the input eval is registered. Query arguments never write values back.
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, InputValueEval);
        }

        void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider) {
            _provider = provider;
            Initialize();
        }

        /// <summary>
        /// Returns the provider with which this Info was initially associated.
        /// </summary>
        public IRuleAppInfoProvider Provider
        {
            get { return _provider; }
        }

        /// <summary>
        /// The Info's associated ID
        /// </summary>
        public int InfoId { get; set; }  
      
        #region Fields

        ISourceDefInfo IExecuteQueryArgumentInfo.SourceDefInfo
        {
            get { return this.SourceDefInfo; }
        }
        
        IParameterInfo IExecuteQueryArgumentInfo.ParameterInfo
        {
            get { return this.ParameterInfo; }
        }
        
        IEvalInfo IExecuteQueryArgumentInfo.InputValueEval
        {
            get { return this.InputValueEval; }            
        }

        /// <summary>
        /// SourceDef
        /// </summary>
        public Guid SourceDefGuid {
            get {
                if (SourceDefInfo != null) {
                    return SourceDefInfo.SourceDefGuid;
                }
                // Guid.Empty means no source definition is attached.
                return Guid.Empty;
            }
        }

        /// <summary>
        /// DefInfo Set Source
        /// </summary>
        /// <param name="sourceDefInfo"></param>
        void IDefInfo.SetSourceDefInfo(SourceDefInfo sourceDefInfo) {
            SourceDefInfo = sourceDefInfo;
        }

        /// <summary>
        /// SourceDef Property
        /// </summary>
        public SourceDefInfo SourceDefInfo { get; set; }
        
        /// <summary>
        /// Parameter names must match the names defined on the IExecuteQueryActionInfo target, (even though the actually database proc/func parameter names may be different)
        /// </summary>
        public ParameterInfo ParameterInfo { get; set; }
        
        /// <summary>
        /// The rule formula source expression that will evaluate to a value passed to the DB proc/function, based the plain-old CLR type used for the ParameterInfo
        /// </summary>
        public string SourceExpression { get; set; }
        
        /// <summary>
        /// Expression used to determine the input argument value.
        /// </summary>
        public EvalInfo InputValueEval { get; set; }
        #endregion

        string ILogicDebugString.LogicDebugString {
            get {
                // The debug string and ToString render the same text, built from the source
                // expression only.
                return FunctionEvalInfo.RenderToFunctionString("Arg", SourceExpression);
            }
        }


        public override String ToString() {
            return FunctionEvalInfo.RenderToFunctionString("Arg", SourceExpression);
        }
    }
}
