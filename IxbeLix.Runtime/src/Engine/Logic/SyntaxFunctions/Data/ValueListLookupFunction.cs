/*
 * Compiles a value-list lookup. The first argument is cast to a value-list container, and the item
 * to look up and the optional default are cast to string. The container's Lookup expression then
 * performs the search.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Conversion;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Data
{
	internal sealed class ValueListLookupFunction : PreResolvedArgumentsFunction
	{
		public static readonly Guid FunctionId = ValueListLookupFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
		{
			var valueListExpr = args[0].EnsureCastTo(typeof(ValueListDataContainer));
			var itemExpr = args[1].EnsureCastToString();
			// Three arguments means a default was given; with two, a typed string default
			// expression is used instead.
			var defaultValueExpr = args.Length == 3 ? args[2].EnsureCastToString() : new DefaultValueExpression(typeof(string));

			return ValueListDataContainer.Expressions.Lookup(valueListExpr, itemExpr, defaultValueExpr);
		}
	}
}
