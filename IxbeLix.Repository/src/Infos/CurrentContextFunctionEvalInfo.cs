/*
 * Represents a function evaluation whose tail container context is rebuilt by the current-context
 * builder from the function's first argument.
 */
using System.Diagnostics;


namespace IxbeLix.Repository.Infos
{
    [DebuggerDisplay("{ToDebuggerDisplay()}")]
    internal class CurrentContextFunctionEvalInfo : FunctionEvalInfo, ICurrentContextFunctionEvalInfo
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
        /// Needs at least one argument; the first argument's tail context is wrapped back into a
        /// current-context function with the same FunctionSyntax.
        /// </summary>
        public override EvalInfo GetEvalToTailContainerContext(Builders.BuildEngine engine)
        {
            return Repository.Infos.Builders.CurrentContextFunctionBuilder.BuildEvalToCurrentContext(engine, this.Arguments[0].GetEvalToTailContainerContext(engine), this.FunctionSyntax);
        }
    }
}
