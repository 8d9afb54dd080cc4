/*
 * Compiles an expression that fetches a state element from the current context container. The
 * element is chosen by the ElementOrdinal of the value info carried by the eval info, and no
 * arguments are compiled.
 */
using System;
using System.Linq.Expressions;

using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal;

internal class GetFieldElementReferenceFunction : Function
{
	public static Guid FunctionId = FunctionIds.GetFieldReferenceFunction;

	public override Guid Id => FunctionId;

	protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
	{
		IValueInfo valueInfo = ((IValueEvalInfo)targetInfo).ValueInfo;
		return StateContainer.Expressions.GetElement(compileContext.ContextExpr, valueInfo.ElementOrdinal);
	}
}
