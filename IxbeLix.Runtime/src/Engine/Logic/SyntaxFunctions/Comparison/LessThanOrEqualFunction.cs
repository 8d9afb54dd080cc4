/*
 * Compiles a less-than-or-equal comparison with the same three paths as LessThanFunction:
 * culture-aware string comparison, decimal comparison when neither operand is statically object
 * and both cast, and otherwise the runtime helper IsObjectLessThanOrEqualTo.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.String;


namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison
{
	internal sealed class LessThanOrEqualFunction: PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = LessThanOrEqualFunctionBuilder.FunctionId;
		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			var lhs = args[0];
			var rhs = args[1];
			if (lhs.Type == typeof(string) && rhs.Type == typeof (string))
			{
				// A compare result of zero or below means lhs orders before or equal to rhs.
				return Expression.LessThanOrEqual(StringFunctionBase.Expressions.ImplicitlyCompare(lhs, rhs, StringComparison.CurrentCulture), Int32Caster.Zero);
			}
			// Object-typed operands skip this path since their real type is only known at run
			// time.
			if (lhs.Type != typeof(object)
				&& rhs.Type != typeof(object)
				&& DecimalCaster.TryGetCastedOperandsForComparison(lhs, rhs, out var lhsAsDecimal, out var rhsAsDecimal))
			{
				return Expression.LessThanOrEqual(lhsAsDecimal, rhsAsDecimal);
			}
			return Expressions.IsLessThanOrEqualTo_Untyped(lhs, rhs);
		}

		public static bool IsObjectLessThanOrEqualTo(object lhs, object rhs)
		{
			var isNullLhs = lhs == null;
			var isNullRhs = rhs == null;
			// Two nulls count as equal, so the result is true; a single null is compared as 0
			// further down.
			if (isNullLhs && isNullRhs)
			{
				return true;
			}
			// Enums compare by their ToString names; the string path needs both operands to be
			// strings or enums.
			var lhsOtherAsString = (lhs as Enum != null) ? lhs.ToString() : lhs as string;
			var rhsOtherAsString = (rhs as Enum != null) ? rhs.ToString() : rhs as string;
			if (lhsOtherAsString != null && rhsOtherAsString != null)
			{
				return string.Compare(lhsOtherAsString, rhsOtherAsString, StringComparison.CurrentCulture) <= 0;
			}

			// Example: 3 <= null becomes 3 <= 0, which is false.
			lhs = lhs ?? 0m;
			rhs = rhs ?? 0m;

			if (ImplicitCaster.TryGetCastDelegate(lhs.GetType(), typeof(decimal), out var lhsCastDelegate)
			    && ImplicitCaster.TryGetCastDelegate(rhs.GetType(), typeof(decimal), out var rhsCastDelegate))
			{
				decimal lhsAsDecimal = (decimal) lhsCastDelegate(lhs);
				decimal rhsAsDecimal = (decimal) rhsCastDelegate(rhs);
				return
					lhsAsDecimal <= rhsAsDecimal;
			}

			// Reached when either runtime type has no decimal cast delegate.
			throw EngineExceptionFactory.OnlyPrimitiveTypesSupportedForScalerComparisons();
		}
        
		private static class Expressions
		{
			private static readonly MethodInfo _isObjectLessThanOrEqualToMethodInfo = ((Func<object, object, bool>)IsObjectLessThanOrEqualTo).Method;

			public static Expression IsLessThanOrEqualTo_Untyped(Expression lhs, Expression rhs)
			{
				return ExpressionFactory.Call(_isObjectLessThanOrEqualToMethodInfo, lhs.EnsureObjectResult(), rhs.EnsureObjectResult());
			}
		}
	}
}
