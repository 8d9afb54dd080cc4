/*
 * Pairs a target expression with a source expression, both held as text.
 */
using System.Reflection.Emit;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Infos
{
    internal interface ICollectionMemberAssignmentInfo : IInfo
    {
        string TargetExpression { get; }
        string SourceExpression { get; }
    }
}
