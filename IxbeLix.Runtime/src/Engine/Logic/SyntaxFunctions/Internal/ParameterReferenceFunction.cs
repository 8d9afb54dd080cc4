/*
 * Compiles a reference to a lambda parameter. The compile context's GetOrAddLambdaParameter
 * supplies the parameter expression for this eval info, and that expression is the function's
 * result.
 */
using System;
using System.Linq.Expressions;

using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal;

internal sealed class ParameterReferenceFunction : Function
{
	public override Guid Id => ParameterReferenceEvalInfo.FunctionId;

	protected override Expression BuildExpression(IInfo info, FunctionCompileContext compileContext)
	{
		ParameterReferenceEvalInfo parameterReferenceEvalInfo = (ParameterReferenceEvalInfo)info;
		return compileContext.GetOrAddLambdaParameter(parameterReferenceEvalInfo);
	}
}
