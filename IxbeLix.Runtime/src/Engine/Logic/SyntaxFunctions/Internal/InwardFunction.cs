/*
 * Compiles the evaluation of a value argument inside a different state container. The context
 * argument is evaluated and cast to StateContainer. The current value stack is saved and replaced
 * by an indented one that holds the outer context under "outerContext", and the value argument is
 * compiled against the entered container. A try/finally puts the saved stack back afterwards. The
 * ordinary and assignment-target entry points share BuildInward and differ only in how the value
 * argument is compiled.
 */
using System;
using System.Linq.Expressions;

using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal;

internal class InwardFunction : Function
{
	public static Guid FunctionId = _inwardFunctionBuilder.FunctionId;

	public override Guid Id => FunctionId;

	/// <summary>
	/// The assignment-target variant of BuildExpression: the value argument is compiled as the
	/// target inside the other container, with the same stack handling.
	/// </summary>
	public override Expression BuildAssignmentTargetExpressionTree(IEvalInfo targetInfo, FunctionCompileContext compileContext)
	{
		return ExpressionBuilder.InstrumentFunction(compileContext, targetInfo, GetType(), (info, cc) => BuildInward(info, cc, true));
	}

	protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
	{
		return BuildInward(targetInfo, compileContext, false);
	}

	private static Expression BuildInward(IInfo targetInfo, FunctionCompileContext compileContext, bool asAssignmentTarget)
	{
		ContextValueEvalInfo contextValueEvalInfo = (ContextValueEvalInfo)targetInfo;
		// This is made with Expression.Parameter but listed among the block's variables, so it
		// serves as a local that holds the entered container for the value argument.
		ParameterExpression enteringContextExpr = Expression.Parameter(typeof(StateContainer));
		Expression assignContextExpr = Expression.Assign(enteringContextExpr, ExpressionBuilder.BuildFunctionArgument(compileContext, contextValueEvalInfo.ContextArg, LogicInfoArgument.FunctionArg_Inward_Context).EnsureCastTo(typeof(StateContainer)));
		ParameterExpression originalStackVar = Expression.Variable(typeof(IValueStack));
		BinaryExpression originalStackExpr = Expression.Assign(originalStackVar, compileContext.ValueStackExpr);
		BinaryExpression instrumentedStackExpr = Expression.Assign(compileContext.ValueStackExpr, ValueStack.Expressions.Indent(compileContext.ValueStackExpr));
		// The outer context is written after the indent, so it lands on the indented stack rather
		// than on the saved one that the finally block restores.
		Expression injectOuterContext = ValueStack.Expressions.SetValue(compileContext.ValueStackExpr, "outerContext", compileContext.ContextExpr);
		BinaryExpression instrumentedFinallyExpr = Expression.Assign(compileContext.ValueStackExpr, originalStackVar);
		Expression valueExpr = asAssignmentTarget
			? ExpressionBuilder.BuildFunctionArgumentAssignmentTargetWithNewContext(compileContext, contextValueEvalInfo.ValueArg, LogicInfoArgument.ValueArgNewContext, enteringContextExpr)
			: ExpressionBuilder.BuildFunctionArgumentWithNewContext(compileContext, contextValueEvalInfo.ValueArg, enteringContextExpr);
		return Expression.Block(new ParameterExpression[2] { enteringContextExpr, originalStackVar }, assignContextExpr, originalStackExpr, instrumentedStackExpr, injectOuterContext, Expression.TryFinally(valueExpr, instrumentedFinallyExpr));
	}
}
