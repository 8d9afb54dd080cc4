/*
 * Evaluation contract built from two argument evaluations, ContextArg and ValueArg. Each is itself
 * an IEvalInfo, so the context and the value are evaluated as separate subexpressions.
 */
using IxbeLix.Repository;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using System.Reflection.Emit;
using IxbeLix.Repository.Serialization;
using IxbeLix.Common;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime;
using IxbeLix.Common;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Exceptions;

namespace IxbeLix.Repository.Infos
{
    internal interface IContextValueEvalInfo : IEvalInfo, IInfo
    {
        IEvalInfo ContextArg { get; }
        IEvalInfo ValueArg { get; }
    }
}
