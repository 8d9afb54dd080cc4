/*
 * Compiles a function that yields the entity id for the state element given as its first resolved
 * argument. The work is delegated to StateElementExpressions.GetEntityIdFromElement, which also
 * receives the compile context.
 */
using System;
using System.Linq.Expressions;

using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal;

internal class GetEntityIdFunction : PreResolvedArgumentsFunction
{
	public static Guid FunctionId = GetEntityIdFunctionBuilder.FunctionId;

	public override Guid Id => FunctionId;

	protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
	{
		return StateElementExpressions.GetEntityIdFromElement(compileContext, args[0]);
	}
}
