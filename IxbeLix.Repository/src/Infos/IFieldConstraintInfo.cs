/*
 * Constraint on a target field: its source expression and eval, a message, an IsAllowConstraint
 * flag and a source definition.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IFieldConstraintInfo : IInfo, Info
    {
        ISourceDefInfo SourceDefInfo { get; }

        string SourceExpression { get; }

        IFieldInfo TargetField { get; }

        IEvalInfo EvalInfo { get; }

        string Message { get; }

        bool IsAllowConstraint { get; }
    }
}
