
/*
 * Eval targeting a rule set, held both as an IRuleSetInfo and as an eval, with an independent
 * container info and argument values.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExecuteRuleSetEvalInfo : IEvalInfo, IInfo, Info
    {
        IRuleSetInfo TargetRuleSetInfo { get; }

        IEvalInfo TargetRuleSetEvalInfo { get; }

        IContainerInfo IndependentRulesetContainerInfo { get; }

        IExecuteRuleSetEvalInfoArgumentValuesCollection ArgumentValues { get; }

        bool ArgumentValues_HasMembers { get; }
    }
}
