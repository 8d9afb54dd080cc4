#pragma warning disable 1591

namespace IxbeLix.Repository.Infos {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using IxbeLix.Repository;
	using IxbeLix.Repository.Infos.Builders;
	using Data=System.Data;
	using RuleElements=IxbeLix.Repository.RuleElements;


    /// <summary>
    /// Holds information about a Repository ExecuteMethodArgumentValue
    /// Arguments on repository Action
    /// </summary>
    internal class ExecuteMethodArgumentInfo : IRequiresInfoProvider, IExecuteMethodArgumentInfo, IDefInfo
    {
        /// <summary>
        /// This is assigned through SetInfoProvider, which calls Initialize, so anything that
        /// subclasses set up in Initialize can use the provider.
        /// </summary>
        protected IRuleAppInfoProvider _provider;

        /// <summary>
		/// Performs base class initialization.
		/// </summary>
		virtual protected void Initialize() {}

        /// <summary>
        /// Appends any required InfoUsages in the usageTable for this and any child infos.
        /// The InfoUsage api is most typically used by ILogicInfoScanners to retrieve the relationships
        /// so that logic can be ordered appropriately.
        /// The precedented InfoType is: UpdatesInfo
        /// </summary>
        /// <param name="infoUsageTable"></param>
        public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable) {
            // Either eval may be null depending on the parameter direction: Output has no input
            // eval, and Input has no target.
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, InputValueEval);
            infoUsageTable.AddUsage(this, InfoUsageType.Updates, EvalToOutputValueTarget);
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

        ISourceDefInfo IExecuteMethodArgumentInfo.SourceDefInfo
        {
            get { return this.SourceDefInfo; }
        }
        
        IFunctionParameterInfo IExecuteMethodArgumentInfo.ParameterInfo
        {
            get { return this.ParameterInfo; }
        }
        
        IEvalInfo IExecuteMethodArgumentInfo.EvalToOutputValueTarget
        {
            get { return this.EvalToOutputValueTarget; }            
        }
        
        IEvalInfo IExecuteMethodArgumentInfo.InputValueEval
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
                // Guid.Empty is returned when no source definition was attached.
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
        /// Object which holds a reference to the Function Param Info(ParameterInfo)
        /// </summary>
        public string ArgumentName { get; set; }
        
        /// <summary>
        /// Function Parameter Info
        /// </summary>
        public FunctionParameterInfo ParameterInfo { get; set; }
        
        /// <summary>
        /// Holds a Text String Representing an argument.  The value will be either a simple value or a Info Derived display name.
        /// </summary>
        public string SourceExpression { get; set; }
        
        /// <summary>
        /// SourceArgumentCLRTypeInfo
        /// </summary>
        public CLRTypeInfo SourceArgumentCLRTypeInfo { get; set; }
        
        /// <summary>
        /// Holds the Eval Statement which resolves to an 'Assignmnet Context', aka an Assignable element that is pointed to by the function parameter.
        /// </summary>
        public EvalInfo EvalToOutputValueTarget { get; set; }
        
        /// <summary>
        /// Holds the Eval Statement(s) which represent the "Source Value" aka inputs that are passed to the function parameter
        /// </summary>
        public EvalInfo InputValueEval { get; set; }
        #endregion
        
        public override String ToString() {
            return String.Format("{0}={1}", ArgumentName, SourceExpression);
        }

        public string LogicDebugString
        {
            get
            {
                string name = "Argument";
                var args = new List<LogicDebugItem>
                {
                    new LogicDebugItem("ArgumentName", ArgumentName),
                    new LogicDebugItem("InputValueEval", InputValueEval),
                    new LogicDebugItem("EvalToOutputValueTarget", EvalToOutputValueTarget),
                };
                // The list always has three items, so this branch is never taken as written.
                if (args.Count == 0)
                {
                    return name + "()";
                }

                string argList = "(" + string.Join(",", args.Select(item => item.ToString())) + ")";
                // The joined item text is passed through the shared expression formatter, so
                // argument debug text matches the way evals are displayed.
                argList = EvalInfo.FormatExpressionForDebug(argList);
                return name + argList;
            }
        }
    }
}
