/*
 * Compiles the evaluation of a rule-set parameter stored as an element of the current container.
 * When the parameter has an auto-create expression, the element's value is read and, if null,
 * replaced by that expression's result. Otherwise the value is read only when argument tracing is
 * on, so that it can be instrumented. In each case the block ends with TrueExpression.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal;

internal class RuleSetParameterFunction : Function
{
	private static readonly Guid FunctionId = FunctionIds.RuleSetParameterFunction;

	public override Guid Id => FunctionId;

	protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
	{
		IRuleSetParameterInfo ruleSetParameterInfo = (IRuleSetParameterInfo)targetInfo;
		Type clrType = TypeUtils.ToCLRType(ruleSetParameterInfo.DataType, true);
		ParameterExpression elementVar = Expression.Variable(typeof(IStateElement));
		ParameterExpression valueVar = Expression.Variable(clrType);
		List<Expression> expressions = new List<Expression>();
		if (ruleSetParameterInfo.AutoCreateWhenNullEvalInfo != null)
		{
			expressions.Add(Expression.Assign(elementVar, StateContainer.Expressions.GetElement(compileContext.ContextExpr, ruleSetParameterInfo.ElementOrdinal)));
			expressions.Add(Expression.Assign(valueVar, StateElementExpressions.GetValue(compileContext, elementVar).EnsureCastTo(clrType)));
			// Tracing records the value as it was read, before any auto-create replaces it.
			if (compileContext.ShouldInstrument_TraceEvaluateFunctionArgument)
			{
				expressions.Add(ExpressionBuilder.InstrumentFunctionArgument(compileContext, ruleSetParameterInfo, LogicInfoArgument.EvaluateRuleSetParameterInstrumented_RuleSetParameterReferenceValue, valueVar));
			}
			// The auto-create expression runs only when the value read is null, so an existing
			// value is not overwritten.
			expressions.Add(Expression.IfThen(ExpressionFactory.IsNull(valueVar), StateElementExpressions.SetValue(compileContext, elementVar, ExpressionBuilder.BuildFunctionArgument(compileContext, ruleSetParameterInfo.AutoCreateWhenNullEvalInfo))));
		}
		else if (compileContext.ShouldInstrument_TraceEvaluateFunctionArgument)
		{
			expressions.Add(Expression.Assign(elementVar, StateContainer.Expressions.GetElement(compileContext.ContextExpr, ruleSetParameterInfo.ElementOrdinal)));
			expressions.Add(Expression.Assign(valueVar, StateElementExpressions.GetValue(compileContext, elementVar).EnsureCastTo(clrType)));
			expressions.Add(ExpressionBuilder.InstrumentFunctionArgument(compileContext, ruleSetParameterInfo, LogicInfoArgument.EvaluateRuleSetParameterInstrumented_RuleSetParameterReferenceValue, valueVar));
		}
		expressions.Add(TrueExpression);
		return Expression.Block(new ParameterExpression[2] { elementVar, valueVar }, expressions);
	}
}
