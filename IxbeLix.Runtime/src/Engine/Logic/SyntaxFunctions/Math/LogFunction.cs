/*
 * Compiles the natural log: the argument goes to Math.Log as a double, and the result is converted
 * to decimal.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
    internal sealed class LogFunction : MathFunctionBase
    {
        public static readonly Guid FunctionId = LogFunctionBuilder.FunctionId;

        public override Guid Id
        {
            get { return FunctionId; }
        }

        protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
        {
            // Zero gives negative infinity and a negative input gives NaN; converting either one
            // to decimal throws OverflowException.
            return Expressions.Log(args[0]);
        }
    }
}
