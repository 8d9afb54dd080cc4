/*
 * Compiles a numeric test by converting the first argument to a string and calling IsNumeric,
 * which succeeds when that text parses as a decimal under the current culture.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;


namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison
{
	internal class IsNumericFunction: PreResolvedArgumentsFunction
	{
		public static readonly Guid FunctionId = IsNumericFunctionBuilder.FunctionId;
		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			return Expressions.IsValueNumeric(args[0]);
		}

		public static bool IsNumeric(string input)
		{
			// NumberStyles.Number allows signs, thousands separators and a decimal point but no
			// currency symbol or exponent, so "1e3" yields false; null input also yields false.
			return
				decimal.TryParse(input, NumberStyles.Number, CultureInfo.CurrentCulture, out var decimalValue);
		}

		private static class Expressions
		{
			private static readonly MethodInfo _isNumericMethodInfo = ((Func<string, bool>) IsNumeric).Method;
			public static Expression IsValueNumeric(Expression arg)
			{
				return ExpressionFactory.Call(_isNumericMethodInfo, arg.EnsureCastToString());
			}
		}
	}
}
