/*
 * Compiles a choice among several version-specific values. The version index argument, cast to
 * int, drives a switch whose cases are the compiled value arguments in their given order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal;

internal sealed class GetVersionedValueFunction : Function
{
	public override Guid Id => GetVersionedValueFunctionBuilder.FunctionId;

	protected override Expression BuildExpression(IxbeLix.Repository.Infos.IInfo info, FunctionCompileContext compileContext)
	{
		IxbeLix.Repository.Infos.IGetVersionedValueEvalInfo getVersionedValueEval = (IxbeLix.Repository.Infos.IGetVersionedValueEvalInfo)info;
		Expression switchValue = ExpressionBuilder.BuildFunctionArgument(compileContext, getVersionedValueEval.VersionIndexEvalInfo, LogicInfoArgument.FunctionArg_GetVersionedValue_VersionIndex).EnsureCastToInt32();
		Expression[] cases = getVersionedValueEval.VersionValues.Select((IxbeLix.Repository.Infos.IEvalInfo valueInfo) => ExpressionBuilder.BuildFunctionArgument(compileContext, valueInfo, LogicInfoArgument.FunctionArg_GetVersionedValue_Value)).ToArray();
		List<SwitchCase> customCases = new List<SwitchCase>();
		// Starting at 1 is needed because cases[0] is the switch default, so index 0 and any index
		// outside 1..n-1 yield the first value. With three values, index 2 selects cases[2] and
		// index 7 falls back to cases[0].
		for (int i = 1; i < cases.Length; i++)
		{
			customCases.Add(Expression.SwitchCase(cases[i], Expression.Constant(i)));
		}
		return Expression.Switch(switchValue, cases[0], customCases.ToArray());
	}
}
