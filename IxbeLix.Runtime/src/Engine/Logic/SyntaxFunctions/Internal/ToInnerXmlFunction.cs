/*
 * Compiles the inner-XML function from the first argument, or the compile context's ContextExpr
 * when there is none. The value goes into a StateContainer temporary so it is evaluated once. A
 * null value yields a null string; any other value yields StateContainer.Expressions.GetInnerXml.
 * The value's type must be assignable to StateContainer, or building the assignment throws.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal
{
	internal class ToInnerXmlFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = ToInnerXmlFunctionBuilder.FunctionId;

		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			Expression val = args.Length == 0 ? compileContext.ContextExpr : args[0];
			ParameterExpression stateContainerTempVar = Expression.Variable(typeof(StateContainer));
			return Expression.Block(
				new[] {stateContainerTempVar},
				Expression.Assign(stateContainerTempVar, val),
				Expression.Condition(
					ExpressionFactory.IsNull(stateContainerTempVar),
					Expression.Default(typeof(string)),
					StateContainer.Expressions.GetInnerXml(compileContext, stateContainerTempVar))
			);
		}		
	}
}
