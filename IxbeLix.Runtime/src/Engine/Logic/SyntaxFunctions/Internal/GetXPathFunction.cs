/*
 * Compiles a function that returns the XPath of a state element. The element is turned into its
 * element id, that id is parsed into an ElementIdentifier, and GetXPath on the parsed identifier
 * gives the string result.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal;

internal class GetXPathFunction : PreResolvedArgumentsFunction
{
	internal static class Expressions
	{
		private static readonly MethodInfo _parseMethodInfo;

		private static readonly MethodInfo _getXPathMethodInfo;

		static Expressions()
		{
			// Only the method handle is kept here. ElementIdentifier.Null merely lets the instance
			// method bind to a delegate, and the real instance comes from the Parse call at run
			// time.
			Func<string> m0 = ElementIdentifier.Null.GetXPath;
			MethodInfo methodInfo = (_getXPathMethodInfo = m0.Method);
			Func<string,  ElementIdentifier> m1 = ElementIdentifier.Parse;
			MethodInfo methodInfo2 = (_parseMethodInfo = m1.Method);
		}

		public static Expression GetXPathFromStateElement(Expression stateElement)
		{
			Expression expression = StateElementExpressions.ToElementId(stateElement);
			return ExpressionFactory.Call(Expression.Convert(ExpressionFactory.Call(_parseMethodInfo, expression), typeof(ElementIdentifier)), _getXPathMethodInfo).EnsureCastToString();
		}
	}

	public static Guid FunctionId = GetXPathFunctionBuilder.FunctionId;

	public override Guid Id => FunctionId;

	protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
	{
		return Expressions.GetXPathFromStateElement(args[0]);
	}
}
