/*
 * Compiles the greater-than function. Two strings compare culture-aware, and statically typed
 * operands that DecimalCaster can cast are compared directly. Everything else becomes a call to
 * IsObjectGreaterThan, which applies similar rules to the boxed values at run time and throws when
 * they cannot be compared as numbers.
 */
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.String;
using System.Linq.Expressions;
using System.Reflection;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison
{

	internal sealed class GreaterThanFunction : PreResolvedArgumentsFunction
	{
		public static System.Guid FunctionId = Repository.Infos.Builders.GreaterThanFunctionBuilder.FunctionId;
		public override System.Guid Id
		{
			get
			{
				return FunctionId;
			}
		}


		protected override System.Linq.Expressions.Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, System.Linq.Expressions.Expression[] args)
		{
			System.Linq.Expressions.Expression lhs = args[0];
			System.Linq.Expressions.Expression rhs = args[1];
			if (lhs.Type == typeof(string) && rhs.Type == typeof(string))
			{
				return System.Linq.Expressions.Expression.GreaterThan(StringFunctionBase.Expressions.ImplicitlyCompare(lhs, rhs, System.StringComparison.CurrentCulture), Int32Caster.Zero);
			}
			// Object-typed operands skip the typed cast attempt, because their real types are
			// known only at run time.
			if (lhs.Type != typeof(object) && rhs.Type != typeof(object) && DecimalCaster.TryGetCastedOperandsForComparison(lhs, rhs, out var castedLhsExpr, out var castedRhsExpr))
			{
				return System.Linq.Expressions.Expression.GreaterThan(castedLhsExpr, castedRhsExpr);
			}
			return Expressions.IsGreaterThan_Untyped(lhs, rhs);
		}

		/// <summary>
		/// Both null returns false. Enums turn into their names, so two enums, or an enum and a
		/// string, compare as text under the current culture. Otherwise a null side becomes decimal
		/// zero: null against -1 compares 0 &gt; -1 and returns true. If either value has no
		/// implicit cast to decimal, the engine exception is thrown.
		/// </summary>
		public static bool IsObjectGreaterThan(object lhs, object rhs)
		{
			bool lhsIsNull = lhs == null;
			bool rhsIsNull = rhs == null;
			if (lhsIsNull && rhsIsNull)
			{
				return false;
			}
			string lhsText = ((lhs is System.Enum) ? lhs.ToString() : (lhs as string));
			string rhsText = ((rhs is System.Enum) ? rhs.ToString() : (rhs as string));
			if (lhsText != null && rhsText != null)
			{
				return string.Compare(lhsText, rhsText, System.StringComparison.CurrentCulture) > 0;
			}
			lhs = lhs ?? decimal.Zero;
			rhs = rhs ?? decimal.Zero;
			if (ImplicitCaster.TryGetCastDelegate(lhs.GetType(), typeof(decimal), out var lhsCastDelegate) && ImplicitCaster.TryGetCastDelegate(rhs.GetType(), typeof(decimal), out var rhsCastDelegate))
			{
				return (decimal)lhsCastDelegate(lhs) > (decimal)rhsCastDelegate(rhs);
			}
			throw EngineExceptionFactory.OnlyPrimitiveTypesSupportedForScalerComparisons();
		}

		private static class Expressions
		{
			private static readonly MethodInfo _isObjectIsGreaterThanMethodInfo;

			static Expressions()
			{
				_isObjectIsGreaterThanMethodInfo = new System.Func<object, object, bool>(GreaterThanFunction.IsObjectGreaterThan).Method;
			}

			public static System.Linq.Expressions.Expression IsGreaterThan_Untyped(System.Linq.Expressions.Expression lhs, System.Linq.Expressions.Expression rhs)
			{
				return ExpressionFactory.Call(_isObjectIsGreaterThanMethodInfo, new System.Linq.Expressions.Expression[2] { BindingUtils.EnsureObjectResult(lhs), BindingUtils.EnsureObjectResult(rhs) });
			}
		}
	}
}
