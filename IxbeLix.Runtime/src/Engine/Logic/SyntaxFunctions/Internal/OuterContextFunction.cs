using System;
using System.Linq.Expressions;

using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal;

/// <summary>
/// Evaluates its single argument in the outer context.
/// </summary>
internal class OuterContextFunction : Function
{
	public static Guid FunctionId = OuterContextFunctionBuilder.FunctionId;

	public override Guid Id => FunctionId;

	protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
	{
		FunctionEvalInfo info = (FunctionEvalInfo) targetInfo;

		// The builder gives this function exactly one argument, which is compiled under the outer
		// context rather than the current one.
		return compileContext.BuildFunctionArgumentWithOuterContext(info.Arguments[0], LogicInfoArgument.ContextOf);
	}
}
