/*
 * Defines EvaluationDetailType and the base evaluation contract that every EvalInfo interface here
 * extends. The contract exposes a function id and syntax, expression text, a result context and
 * result data type, and the provider. It also has flags for operator, element and literal
 * evaluations.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using System.Reflection.Emit;
using IxbeLix.Repository.Serialization;
using IxbeLix.Common;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime;
using IxbeLix.Common;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Exceptions;

namespace IxbeLix.Repository.Infos
{
    internal enum EvaluationDetailType
    {
        Attribute,
        Evaluation,
        ComposedAction,
        OrdinalComposedAction
    }
	
    internal interface IEvalInfo : IInfo
    {
        Guid FunctionId { get; }
        string FunctionSyntax { get; }
        ResultContext ResultContext { get; }
        IRuleAppInfoProvider Provider { get; }
        IDataTypeInfo ResultDataType { get; }
        string ExpressionSyntax { get; }
        bool IsOperator { get; }
        bool IsElementEvaluation { get; }
        bool IsLiteral { get; }
    }
}
