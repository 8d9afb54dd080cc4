/*
 * Compiles a function that builds an ad hoc value list. Every argument is cast to string and
 * gathered into a string array, which is passed with the target info to the session data
 * provider's value-list expression.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Data
{
	internal sealed class ToValueListFunction : PreResolvedArgumentsFunction
	{
		public static readonly Guid FunctionId = ToValueListFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
		{
			// With zero arguments the array is empty.
			var argsExpr = Expression.NewArrayInit(typeof(string), args.Select(expr => expr.EnsureCastToString()));
			return RuleSessionDataProvider.Expressions.GetAdHocValueList(compileContext, targetInfo, argsExpr);
		}
	}
}
