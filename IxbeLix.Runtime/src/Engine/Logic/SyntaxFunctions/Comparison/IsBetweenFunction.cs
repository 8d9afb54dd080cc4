/*
 * Implements an inclusive between test whose bounds may come in either order. At compile time it
 * picks a typed helper: string comparison when all three arguments are strings, decimal when each
 * can be cast to decimal, otherwise the object overload, which decides from runtime values. Each
 * helper returns true when the value lies between value1 and value2 inclusive, whichever bound is
 * larger.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;


namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison
{
	internal class IsBetweenFunction: PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = IsBetweenFunctionBuilder.FunctionId;
		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext2, Expression[] args)
		{
			var val = args[0];
			var min = args[1];
			var max = args[2];

			// All three must be strings; any mix falls through to the decimal or untyped path.
			if (val.Type == typeof(string)
			    && min.Type == typeof(string)
			    && max.Type == typeof(string))
			{
				return Expressions.IsBetween_String(val, min, max);
			}

			// The && chain short-circuits, so a failed cast on val skips the other casts and drops
			// to the untyped call.
			if (
				ImplicitCaster.TryGetCastExpression(val, typeof(decimal), out var valAsDecimal)
				&& ImplicitCaster.TryGetCastExpression(min, typeof(decimal), out var minAsDecimal)
				&& ImplicitCaster.TryGetCastExpression(max, typeof(decimal), out var maxAsDecimal))
			{
				return Expressions.IsBetween_Decimal(valAsDecimal, minAsDecimal, maxAsDecimal);
			}

			return Expressions.IsBetween_Untyped(val, min, max);
		}

		public static bool IsBetween(string test, string value1, string value2)
		{
			// The second clause covers reversed bounds: with culture-aware ordering it tests
			// value2 <= test <= value1.
			return
				(string.Compare(test,value1,StringComparison.CurrentCulture) >= 0 && string.Compare(test,value2,StringComparison.CurrentCulture) <= 0) ||
				string.Compare(test,value2,StringComparison.CurrentCulture) >= 0 && !(string.Compare(test,value1,StringComparison.CurrentCulture) > 0);
		}

		public static bool IsBetween(decimal test, decimal value1, decimal value2)
		{
			// Example: IsBetween(3, 5, 1) fails the first clause but passes the second, giving
			// true.
			return
				(test >= value1 && test <= value2) ||
				(test >= value2 && test <= value1);
		}


		public static bool IsBetween(object test, object value1, object value2)
		{	
			var isNullTest = test == null;
			var isNullValue1 = value1 == null;
			var isNullValue2 = value2 == null;
			// A null value counts as between when either bound is null; otherwise nulls reach the
			// decimal path below as 0.
			if (isNullTest && (isNullValue1 || isNullValue2))
			{
				return true;
			}

			// Enum values compare by their ToString names, so the string path applies only when
			// all three are strings or enums.
			var testOtherAsString = (test as Enum != null) ? test.ToString() : test as string;
			var value1OtherAsString = (value1 as Enum != null) ? value1.ToString() : value1 as string;
			var value2OtherAsString = (value2 as Enum != null) ? value2.ToString() : value2 as string;
			if (testOtherAsString != null && value1OtherAsString != null && value2OtherAsString != null)
			{
				return IsBetween(testOtherAsString, value1OtherAsString, value2OtherAsString);
			}

			// Example: test null with bounds 1 and 5 becomes 0 between 1 and 5, which is false.
			test = test ?? 0m;
			value1 = value1 ?? 0m;
			value2 = value2 ?? 0m;
			
			if (ImplicitCaster.TryGetCastDelegate(test.GetType(), typeof(decimal), out var castDelegateTest) &&
			    ImplicitCaster.TryGetCastDelegate(value1.GetType(), typeof(decimal), out var castDelegateValue1) &&
			    ImplicitCaster.TryGetCastDelegate(value2.GetType(), typeof(decimal), out var castDelegateValue2))
			{
				decimal testAsDecimal = (decimal) castDelegateTest(test);
				decimal value1AsDecimal = (decimal) castDelegateValue1(value1);
				decimal value2AsDecimal = (decimal) castDelegateValue2(value2);
				return
					(testAsDecimal >= value1AsDecimal && testAsDecimal <= value2AsDecimal) ||
					(testAsDecimal >= value2AsDecimal && testAsDecimal <= value1AsDecimal);
			}

			// Reached when any operand's runtime type has no decimal cast delegate.
			throw EngineExceptionFactory.OnlyPrimitiveTypesSupportedForScalerComparisons();
		}
        
        private static class Expressions
        {
			/// <summary>
			/// The casts to Func pick each IsBetween overload so its MethodInfo is looked up once
			/// and cached.
			/// </summary>
			private static readonly MethodInfo _isBetweenStringMethodInfo = ((Func<string, string, string, bool>)IsBetween).Method;
			private static readonly MethodInfo _IsBetweenDecimalMethodInfo = ((Func<decimal, decimal, decimal, bool>)IsBetween).Method;
			private static readonly MethodInfo _isBetweenUntypedMethodInfo = ((Func<object, object, object, bool>)IsBetween).Method;

			public static Expression IsBetween_String(Expression test, Expression value1, Expression value2)
			{
				return ExpressionFactory.Call(_isBetweenStringMethodInfo, test.EnsureCastToString(), value1.EnsureCastToString(), value2.EnsureCastToString());
			}

			public static Expression IsBetween_Decimal(Expression test, Expression value1, Expression value2)
			{
				return ExpressionFactory.Call(_IsBetweenDecimalMethodInfo, test.EnsureCastToDecimal(), value1.EnsureCastToDecimal(), value2.EnsureCastToDecimal());
			}

			public static Expression IsBetween_Untyped(Expression test, Expression value1, Expression value2)
			{
				return ExpressionFactory.Call(_isBetweenUntypedMethodInfo, test.EnsureObjectResult(), value1.EnsureObjectResult(), value2.EnsureObjectResult());
			}
        }
	}
}
