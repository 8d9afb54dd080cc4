/*
 * Compiles the membership test for value lists. The first argument is cast to a value list
 * container. A decimal or nullable decimal item goes through ContainsNumber for a numeric
 * comparison. Every other item is converted to a string and checked with the container's own value
 * test.
 */
using System;
using System.Linq;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Data
{
	/// <summary>
	/// Membership is tested on the string form of the item, so non-string values are converted
	/// before comparison; a Number is compared by value, so 2.0 is found as "2".
	/// </summary>
	internal class IsInValueListFunction : PreResolvedArgumentsFunction
	{
		public static readonly Guid FunctionId = IsInValueListFunctionBuilder.FunctionId;

		public override Guid Id { get { return FunctionId; } }

		protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
		{
			var vl = args[0].EnsureCastTo(typeof(ValueListDataContainer));
			// The number branch is picked from the argument's static type only, so a number held
			// as a string still takes the string path.
			if (args[1].Type == typeof(decimal) || args[1].Type == typeof(decimal?))
				return ExpressionFactory.Call(new Func<ValueListDataContainer, decimal?, bool>(ContainsNumber).Method, vl, args[1].EnsureCastToNullableDecimal());
			var itemExpr = args[1].EnsureCastToString();
			return ValueListDataContainer.Expressions.ContainsValue(vl, itemExpr);
		}

		public static bool ContainsNumber(ValueListDataContainer valueList, decimal? value)
		{
			// A null value delegates to ContainsValue(null). Otherwise each item's text is parsed
			// with decimal.TryParse, items that don't parse are skipped, and matches are compared
			// by value: an item "2.00" parses to 2.00, which equals 2.0, so the result is true.
			return value == null ? valueList.ContainsValue(null) : valueList.Items.Any(item => decimal.TryParse(item.Value, out var number) && number == value);
		}
	}

	/// <summary>
	/// Shares all compilation logic with its base and differs only in the Id it reports.
	/// </summary>
	internal sealed class _IsInFieldValueListFunction : IsInValueListFunction
	{
		public static readonly Guid FunctionId = _IsInFieldValueListFunctionBuilder.FunctionId;

		public override Guid Id { get { return FunctionId; } }
	}
}
