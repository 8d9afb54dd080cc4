/*
 * Compares the first argument's DateTime.Kind with DateTimeKind.Unspecified through an
 * EqualToExpression after casting it to DateTime. A DateTime built from year, month and day alone
 * has that kind and matches, while DateTime.Now and DateTime.UtcNow do not.
 */
using System;
 using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
	internal sealed class IsUnspecifiedDateTimeFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = IsUnspecifiedDateTimeFunctionBuilder.FunctionId;
		public override Guid Id => FunctionId;

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
        {
            return new EqualToExpression(ExpressionFactory.Property<DateTime>(args[0].EnsureCastToDateTime(), dt => dt.Kind), Expression.Constant(DateTimeKind.Unspecified));
        }
	}
}
