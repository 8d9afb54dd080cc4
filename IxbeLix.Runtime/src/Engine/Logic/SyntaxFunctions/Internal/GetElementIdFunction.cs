/*
 * Compiles a function that turns its first already-resolved argument, a state element, into that
 * element's identifier by delegating to StateElementExpressions.ToElementId; any further arguments
 * are ignored.
 */
using System;
using System.Linq.Expressions;

using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal;

internal class GetElementIdFunction : PreResolvedArgumentsFunction
{
	public static Guid FunctionId = GetElementIdFunctionBuilder.FunctionId;

	public override Guid Id => FunctionId;

	protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
	{
		return StateElementExpressions.ToElementId(args[0]);
	}
}
