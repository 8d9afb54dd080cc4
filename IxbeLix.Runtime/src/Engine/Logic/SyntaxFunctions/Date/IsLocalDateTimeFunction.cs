/*
 * Casts the first argument to DateTime and builds a boolean comparison of its Kind against
 * DateTimeKind.Local. A value from DateTime.Now matches, while one from DateTime.UtcNow or a
 * DateTime constructed without a kind does not.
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
	internal sealed class IsLocalDateTimeFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = IsLocalDateTimeFunctionBuilder.FunctionId;
		public override Guid Id => FunctionId;

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
        {
            return new EqualToExpression(ExpressionFactory.Property<DateTime>(args[0].EnsureCastToDateTime(), dt => dt.Kind), Expression.Constant(DateTimeKind.Local));
        }
	}
}
