/*
 * Labels each node kind in an evaluation detail with one byte; None is 0, so an unset field reads
 * as None.
 */
namespace IxbeLix.Runtime.Tracing.Events
{
    public enum EvaluationDetailNodeType : byte
    {
        None,
        Literal,
        Value,
        Function,
        UserFunction,
        AlternativeConcatFunction,
        Operator,
        UnaryOperator,
        ContextOperator,
        CollectionMemberSet,
        ShortCircuitMetadata,
    }
}
