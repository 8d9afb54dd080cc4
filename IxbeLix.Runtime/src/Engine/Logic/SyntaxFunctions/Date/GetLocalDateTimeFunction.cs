/*
 * Compiles the local-time function by passing the first argument, or the compile context's NowExpr
 * when there is none, to Expressions.GetLocalDateTime.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
    internal sealed class GetLocalDateTimeFunction : DateFunctionBase
    {
        public static Guid FunctionId = IxbeLix.Repository.Infos.Builders.GetLocalDateTimeFunctionBuilder.FunctionId;

        public override Guid Id { get { return FunctionId; } }

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
        {
            // The conversion itself happens in TypeUtils.ToLocalDateTime when the compiled formula
            // runs.
            return Expressions.GetLocalDateTime(args.Length == 0 ? compileContext.NowExpr : args[0]);
        }
    }
}
