/*
 * Evaluation node that asks for every external value to be refreshed; FunctionInfo emits it when a
 * function's RefreshAllExternalValues flag is set.
 */
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
    internal class RefreshAllExternalValuesEvalInfo : EvalInfo, IRefreshAllExternalValuesEvalInfo
    {
        protected override void Initialize()
        {
            base.Initialize();
        }

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
        }


        /// <summary>
        /// Fixes the function identity, and ExpressionSyntax renders it as
        /// "RefreshAllExternalValues()" with no arguments.
        /// </summary>
        public RefreshAllExternalValuesEvalInfo()
        {
            FunctionSyntax = "RefreshAllExternalValues"; // just so it'll have something as a place-holder.
            FunctionId = FunctionIds.RefreshAllExternalValuesFunction;
        }

        public override string ExpressionSyntax
        {
            get { return string.Format("{0}()", FunctionSyntax); }
        }
    }
}
