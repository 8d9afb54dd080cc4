/*
 * Compiles a digit count: the argument is cast to decimal and then to string, and GetNumDigits
 * counts the digits around the culture's decimal separator.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
    internal sealed class NumDigitsFunction : MathFunctionBase
    {
        public static readonly Guid FunctionId = NumDigitsFunctionBuilder.FunctionId;

        public override Guid Id
        {
            get { return FunctionId; }
        }

        protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
        {
            // Trailing fractional zeros are dropped, so 1.50 gives 2, while 100 gives 3.
            return Expressions.NumDigits(args[0]);
        }
    }
}
