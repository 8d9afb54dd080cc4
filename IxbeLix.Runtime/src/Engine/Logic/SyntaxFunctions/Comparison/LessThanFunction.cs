/*
 * Compiles a less-than comparison. Two string operands compare with the current culture; operands
 * that are not statically object and both convert to decimal compare as decimals; anything else
 * goes to IsObjectLessThan, which inspects the runtime values.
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
	internal sealed class LessThanFunction: PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = LessThanFunctionBuilder.FunctionId;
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
				// The compare result is below zero exactly when lhs orders before rhs.
				return Expression.LessThan(StringFunctionBase.Expressions.ImplicitlyCompare(lhs, rhs, StringComparison.CurrentCulture), Int32Caster.Zero);
			}
			// Object-typed operands are excluded here because only their runtime values show
			// whether they are strings, enums or numbers.
			if (lhs.Type != typeof(object)
				&& rhs.Type != typeof(object)
				&& DecimalCaster.TryGetCastedOperandsForComparison(lhs, rhs, out var lhsAsDecimal, out var rhsAsDecimal))
			{
				return Expression.LessThan(lhsAsDecimal, rhsAsDecimal);
			}
			return Expressions.IsLessThan_Untyped(lhs, rhs);
		}

		public static bool IsObjectLessThan(object lhs, object rhs)
		{
			var isNullLhs = lhs == null;
			var isNullRhs = rhs == null;
			// Two nulls are not less than each other; a single null is compared as 0 further down.
			if (isNullLhs && isNullRhs)
			{
				return false;
			}
			// Enums compare by name through ToString, so an enum and a string order
			// alphabetically.
			var lhsOtherAsString = (lhs as Enum != null) ? lhs.ToString() : lhs as string;
			var rhsOtherAsString = (rhs as Enum != null) ? rhs.ToString() : rhs as string;
			if (lhsOtherAsString != null && rhsOtherAsString != null)
			{
				return string.Compare(lhsOtherAsString, rhsOtherAsString, StringComparison.CurrentCulture) < 0;
			}

			// Example: null < 5 becomes 0 < 5, which is true.
			lhs = lhs ?? 0m;
			rhs = rhs ?? 0m;

			if (ImplicitCaster.TryGetCastDelegate(lhs.GetType(), typeof(decimal), out var lhsCastDelegate)
			    && ImplicitCaster.TryGetCastDelegate(rhs.GetType(), typeof(decimal), out var rhsCastDelegate))
			{
				decimal lhsAsDecimal = (decimal) lhsCastDelegate(lhs);
				decimal rhsAsDecimal = (decimal) rhsCastDelegate(rhs);
				return
					lhsAsDecimal < rhsAsDecimal;
			}

			// Reached when either runtime type has no decimal cast delegate.
			throw EngineExceptionFactory.OnlyPrimitiveTypesSupportedForScalerComparisons();
		}
        
		private static class Expressions
		{
			private static readonly MethodInfo _isObjectLessThanMethodInfo = ((Func<object, object, bool>)IsObjectLessThan).Method;

			public static Expression IsLessThan_Untyped(Expression lhs, Expression rhs)
			{
				return ExpressionFactory.Call(_isObjectLessThanMethodInfo, lhs.EnsureObjectResult(), rhs.EnsureObjectResult());
			}
		}
	}
}
