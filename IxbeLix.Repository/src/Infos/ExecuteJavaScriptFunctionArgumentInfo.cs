/*
 * Describes one named argument passed to a JavaScript function call and reports what it reads for
 * dependency ordering and debug output. The provider arrives through SetInfoProvider, which then
 * calls the virtual Initialize hook, so derived types can rely on the provider being set when
 * Initialize runs. The argument's link to its source definition is stored as a SourceDefInfo, and
 * its GUID is exposed as Guid.Empty when no source definition is attached. ToString and
 * LogicDebugString render the same argument in two forms: one for display and one for logic
 * debugging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing;

namespace IxbeLix.Repository.Infos
{
    internal class ExecuteJavaScriptFunctionArgumentInfo : IRequiresInfoProvider, IInfo, IExecuteJavaScriptFunctionArgumentInfo, IDefInfo, ILogicDebugString
    {
        /// <summary>
        /// Stays null until SetInfoProvider is called.
        /// </summary>
        protected IRuleAppInfoProvider _provider;
        protected virtual void Initialize()
        { }

        public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            // Records only InputValueEval as consumed, so logic ordering places this argument
            // after whatever produces that value.
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.InputValueEval);
        }

        void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
        {
            // The provider is assigned before Initialize runs, so an override of Initialize can
            // read Provider.
            this._provider = provider;
            Initialize();
        }

        #region Public properties

        public IRuleAppInfoProvider Provider
        {
            get { return _provider; }
        }

        public Int32 InfoId { get; set; }

        ISourceDefInfo IExecuteJavaScriptFunctionArgumentInfo.SourceDefInfo
        {
            get { return this.SourceDefInfo; }
        }

        IEvalInfo IExecuteJavaScriptFunctionArgumentInfo.InputValueEval
        {
            get { return InputValueEval; }
        }

        public Guid SourceDefGuid
        {
            // Returns Guid.Empty rather than throwing when no source definition has been attached.
            get { return this.SourceDefInfo == null ? Guid.Empty : this.SourceDefInfo.SourceDefGuid; }
        }

        void IDefInfo.SetSourceDefInfo(SourceDefInfo sourceDefInfo)
        {
            this.SourceDefInfo = sourceDefInfo;
        }

        public SourceDefInfo SourceDefInfo { get; set; }

        public string ArgumentName { get; set; }
        public string SourceExpression { get; set; }
        public EvalInfo InputValueEval { get; set; }
        #endregion


        public override string ToString()
        {
            // Renders, for example, ArgumentName "x" and SourceExpression "a+1" as "x=a+1";
            // String.Format writes a null part as an empty string.
            return String.Format("{0}={1}", ArgumentName, SourceExpression);
        }

        public string LogicDebugString
        {
            get
            {
                string name = "Argument";
                var items = new List<LogicDebugItem>()
                    {
                        new LogicDebugItem("ArgumentName", ArgumentName),
                        new LogicDebugItem("InputValueEval", InputValueEval),
                    };

                if (items.Count == 0)
                {
                    return name + "()";
                }
                // Joins the items with commas inside parentheses, passes that text through the
                // shared debug formatter, and prefixes it with "Argument".
                string debugString = "(" + String.Join(",", items.Select(item => item.ToString())) + ")";
                debugString = EvalInfo.FormatExpressionForDebug(debugString);
                return name + debugString;

            }
        }
    }
}
