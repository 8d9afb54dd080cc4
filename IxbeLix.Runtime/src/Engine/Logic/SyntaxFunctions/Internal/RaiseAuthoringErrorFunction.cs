using System;
using System.Linq.Expressions;

using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal;

/// <summary>
/// Stands for an expression that failed to build: building it raises the recorded authoring
/// error, which the delegate compiler defers until the element runs.
/// </summary>
internal class RaiseAuthoringErrorFunction : Function
{
	public static Guid FunctionId = FunctionIds.RaiseAuthoringErrorFunction;

	public override Guid Id => FunctionId;

	protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
	{
		IAuthoringErrorEvalInfo eval = (IAuthoringErrorEvalInfo)targetInfo;
		throw new ExpressionCompilerException(eval, eval.ErrorInfo.UserMessage);
	}
}
