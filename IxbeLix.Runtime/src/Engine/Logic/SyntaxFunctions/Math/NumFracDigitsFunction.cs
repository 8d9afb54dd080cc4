/*
 * Compiles a fractional-digit count: the argument is cast to decimal and then to string, and
 * GetNumFracDigits counts the digits after the culture's decimal separator.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
    internal sealed class NumFracDigitsFunction : MathFunctionBase
    {
        public static readonly Guid FunctionId = NumFracDigitsFunctionBuilder.FunctionId;

        public override Guid Id
        {
            get { return FunctionId; }
        }

        protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
        {
            // Trailing zeros are dropped and a missing separator means 0, so 1.250 gives 2 and 12
            // gives 0.
            return Expressions.NumFracDigits(args[0]);
        }
    }
}
