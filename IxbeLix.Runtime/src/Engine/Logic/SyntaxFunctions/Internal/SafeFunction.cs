/*
 * Compiles a fallback: the first argument is evaluated inside a try, and any Exception makes the
 * second argument the result instead.
 */
using System;
using System.Linq.Expressions;

using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal;

internal class SafeFunction : PreResolvedArgumentsFunction
{
	public static Guid FunctionId = SafeFunctionBuilder.FunctionId;

	public override Guid Id => FunctionId;

	protected override Expression EvaluateFromResolvedArguments(IxbeLix.Repository.Infos.IInfo info, Compiler.FunctionCompileContext compileContext, Expression[] args)
	{
		// The try and catch bodies must share one type. When both arguments already match, the
		// fallback is cast to that type; otherwise both are turned into object results.
		if (args[0].Type == args[1].Type)
		{
			return Expression.TryCatch(args[0], new CatchBlock[1]
			{
				Expression.Catch(typeof(Exception), args[1].EnsureCastTo(args[0].Type))
			});
		}
		return Expression.TryCatch(args[0].EnsureObjectResult(), new CatchBlock[1]
		{
			Expression.Catch(typeof(Exception), args[1].EnsureObjectResult())
		});
	}
}
