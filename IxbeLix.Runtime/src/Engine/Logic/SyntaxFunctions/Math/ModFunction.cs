/*
 * Compiles a floored modulo of two arguments cast to decimal, via IEEERemainder: lhs - rhs *
 * Floor(lhs / rhs).
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
    internal sealed class ModFunction : MathFunctionBase
    {
        public static Guid FunctionId = ModFunctionBuilder.FunctionId;

        public override Guid Id
        {
            get { return FunctionId; }
        }

        protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
        {
            compileContext.State.CheckForMathExceptions = true;
            // The result follows the divisor's sign: -7 mod 3 = -7 - 3 * (-3) = 2. A zero divisor
            // throws DivideByZeroException.
            return Expressions.Mod(args[0], args[1]);
        }
    }
}
