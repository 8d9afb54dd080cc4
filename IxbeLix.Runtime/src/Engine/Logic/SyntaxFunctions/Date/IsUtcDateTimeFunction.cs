/*
 * Casts the first argument to DateTime and builds an EqualToExpression between its Kind and
 * DateTimeKind.Utc. DateTime.UtcNow matches, while DateTime.Now (Local) and a DateTime constructed
 * without a kind (Unspecified) do not.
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
	internal sealed class IsUtcDateTimeFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = IsUtcDateTimeFunctionBuilder.FunctionId;
		public override Guid Id => FunctionId;

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
        {
            return new EqualToExpression(ExpressionFactory.Property<DateTime>(args[0].EnsureCastToDateTime(), dt => dt.Kind), Expression.Constant(DateTimeKind.Utc));
        }
	}
}
