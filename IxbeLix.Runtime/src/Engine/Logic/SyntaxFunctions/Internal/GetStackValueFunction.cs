/*
 * Compiles a read of a named value: the eval info's ValueKey is passed to the compile context's
 * Lookup, and whatever expression it returns for that key becomes the result.
 */
using System;
using System.Linq.Expressions;

using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal;

internal class GetStackValueFunction : Function
{
	public static Guid FunctionId = FunctionIds.GetStackValueFunction;

	public override Guid Id => FunctionId;

	protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
	{
		string valueKey = ((IStackValueEvalInfo)targetInfo).ValueKey;
		return compileContext.Lookup(valueKey);
	}
}
