/*
 * Compiles the format syntax function into an expression tree. The formatter is chosen from the
 * static type of the first argument, and the second argument is passed through unchanged as the
 * format.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.String
{
	internal sealed class FormatFunction : StringFunctionBase
	{
		public static readonly Guid FunctionId = FormatFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			var firstArgumentExpression = args[0];
			// Numeric values and strings both take the decimal formatting path.
			if (TypeUtils.IsNumeric(firstArgumentExpression.Type) || firstArgumentExpression.Type == typeof(string))
			{
				return Expressions.FormatDecimal(firstArgumentExpression, args[1]);
			}
			// DateTime and Date, each in nullable or non-nullable form, take the date-time path.
			if (firstArgumentExpression.Type == typeof(DateTime) || firstArgumentExpression.Type == typeof(DateTime?) || firstArgumentExpression.Type == typeof(IxbeLix.Runtime.Date) || firstArgumentExpression.Type == typeof(IxbeLix.Runtime.Date?))
			{
				return Expressions.FormatDateTime(firstArgumentExpression, args[1]);
			}
			// Any other first-argument type fails at compile time, and the error carries the
			// type's full name.
			throw EngineExceptionFactory.InvalidDataTypeForFormatFunction(firstArgumentExpression.Type.FullName);
		}

	}
}
