using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Common.Utilities;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
    /// <summary>
    /// Base class for math functions: Expressions builds the call trees, and the static helpers
    /// below are what those trees call at run time.
    /// </summary>
    internal abstract class MathFunctionBase : PreResolvedArgumentsFunction
    {
        #region HelperMethods

        protected override Expression BuildExpression(Repository.Infos.IInfo targetInfo, FunctionCompileContext compileContext)
        {
            return base.BuildExpression(targetInfo, compileContext);
        }

        /// <summary>
        /// One Random shared by every compiled expression, so its calls run against a single seeded
        /// sequence for the process.
        /// </summary>
        private static readonly Random _random = new Random();

        /// <summary>
        /// Wraps an expression so that runtime overflow and divide-by-zero come out as the engine's
        /// own errors, keeping the original result type.
        /// </summary>
        public static Expression MakeMathTryCatchExpression(FunctionCompileContext compileContext, Expression expression)
        {
            return Expression.TryCatch(expression, Expression.Catch(typeof(OverflowException),
                Expression.Throw(EngineExceptionFactory.Expressions.NumericOverflow(), expression.Type)),
                Expression.Catch(typeof(DivideByZeroException),
                Expression.Throw(EngineExceptionFactory.Expressions.DivideByZero(), expression.Type)));
        }

        #endregion

        public static class Expressions
        {
            #region Cached Methods

            /// <summary>
            /// Resolved once through delegate casts, so each compiled expression reuses the same
            /// MethodInfo with no reflection lookup.
            /// </summary>
            private static readonly MethodInfo _mathAbsDecimalMethodInfo = ((Func<decimal, decimal>)System.Math.Abs).Method;
            private static readonly MethodInfo _mathAbsLongMethodInfo = ((Func<long, long>)System.Math.Abs).Method;
            private static readonly MethodInfo _mathRoundMethodInfo = ((Func<decimal, int, MidpointRounding, decimal>)System.Math.Round).Method;
            private static readonly MethodInfo _mathExpMethodInfo = ((Func<double, double>)System.Math.Exp).Method;
            private static readonly MethodInfo _mathLogMethodInfo = ((Func<double, double>)System.Math.Log).Method;
            private static readonly MethodInfo _mathSqrtMethodInfo = ((Func<double, double>)System.Math.Sqrt).Method;
            private static readonly MethodInfo _getNumDigitsMethodInfo = ((Func<string, int>)MathFunctionBase.GetNumDigits).Method;
            private static readonly MethodInfo _getNumFracDigitsMethodInfo = ((Func<string, int>)MathFunctionBase.GetNumFracDigits).Method;
            private static readonly MethodInfo _getNumIntDigitsMethodInfo = ((Func<string, int>)MathFunctionBase.GetNumIntDigits).Method;
            private static readonly MethodInfo _calcFutureValueMethodInfo = ((Func<double, double, double, double, double>)MathFunctionBase.CalcFutureValue).Method;
            private static readonly MethodInfo _calcPresenteValueMethodInfo = ((Func<double, double, double, double, double>)MathFunctionBase.CalcPresentValue).Method;
            private static readonly MethodInfo _calcPMTMethodInfo = ((Func<double, double, double, double>)MathFunctionBase.CalcPMT).Method;
            private static readonly MethodInfo _calcIPMTMethodInfo = ((Func<double, double, double, double, double>)MathFunctionBase.CalcIPMT).Method;
            private static readonly MethodInfo _calcPPMTMethodInfo = ((Func<double, double, double, double, double>)MathFunctionBase.CalcPPMT).Method;
            private static readonly MethodInfo _calcRateMethodInfo = ((Func<double, double, double, double>)MathFunctionBase.CalcRate).Method;
            private static readonly MethodInfo _enumerableDecimalMinMethodInfo = ((Func<IEnumerable<decimal>, decimal>)System.Linq.Enumerable.Min).Method;
            private static readonly MethodInfo _enumerableDecimalMaxMethodInfo = ((Func<IEnumerable<decimal>, decimal>)System.Linq.Enumerable.Max).Method;
            private static readonly MethodInfo _ieeeRemainderMethodInfo = ((Func<decimal, decimal, decimal>)MathFunctionBase.IEEERemainder).Method;
            private static readonly MethodInfo _nextRandomMethodInfo = ((Func<int, int, int>)MathFunctionBase.NextRandom).Method;
            private static readonly MethodInfo _roundDownMethodInfo = ((Func<decimal, int, decimal>)MathFunctionBase.GetRoundDown).Method; 
            private static readonly MethodInfo _roundUpMethodInfo = ((Func<decimal, int, decimal>)MathFunctionBase.GetRoundUp).Method;

            #endregion

            // Returns absolute value or value. Will always cast to decimal, unless is integral, then will cast to long/Int64
            public static Expression Abs(Expression value)
            {
                // Integral inputs go through the long overload, so their result stays an integer;
                // every other type is turned into decimal.
                if (!value.Type.IsIntegral())
                {
                    return ExpressionFactory.Call(_mathAbsDecimalMethodInfo, value.EnsureCastToDecimal());
                }

                return ExpressionFactory.Call(_mathAbsLongMethodInfo, value.EnsureCastToInteger());
            }

            // Rounds a decimal value to a specified number of decimal places. Uses MidpointRounding enum to specify the type of round to use.
            public static Expression Round(Expression value, Expression digits, MidpointRounding rounding)
            {
                // Value is rounded as decimal and digits is cast to int, with the caller's
                // MidpointRounding baked in as a constant.
                return ExpressionFactory.Call(_mathRoundMethodInfo, value.EnsureCastToDecimal(), digits.EnsureCastToInt32(), Expression.Constant(rounding));
            }

            // Returns value of Euler's Constant (Base of natural log) raised to a specified power.
            public static Expression Exp(Expression value)
            {
                // Exp runs on double and is converted to decimal; a result above decimal's range
                // overflows during that conversion.
                return Expression.Convert(ExpressionFactory.Call(_mathExpMethodInfo, value.EnsureCastToDouble()), typeof(decimal));
            }

            // Returns logarithmic value of a specified value. IxbeLix Function only does Natural Log, also known as base e.
            public static Expression Log(Expression value)
            {
                // Log of zero or a negative number gives infinity or NaN in double, and converting
                // those to decimal fails.
                return Expression.Convert(ExpressionFactory.Call(_mathLogMethodInfo, value.EnsureCastToDouble()), typeof(decimal));
            }

            // Returns square root of a specified number
            public static Expression Sqrt(Expression value)
            {
                return ExpressionFactory.Call(_mathSqrtMethodInfo, value.EnsureCastToDouble()).EnsureCastToDecimal();
            }

            // returns number of digits of a number
            public static Expression NumDigits(Expression value)
            {
                // The value is formatted as a decimal string, so the digit helpers parse the text
                // using the culture's decimal separator.
                return ExpressionFactory.Call(_getNumDigitsMethodInfo, value.EnsureCastToDecimal().EnsureCastToString());
            }

            // Returns the number of fractional digits in a number
            public static Expression NumFracDigits(Expression value)
            {
                return ExpressionFactory.Call(_getNumFracDigitsMethodInfo, value.EnsureCastToDecimal().EnsureCastToString());
            }

            // returns the number of integer digits in a number
            public static Expression NumIntDigits(Expression value)
            {
                return ExpressionFactory.Call(_getNumIntDigitsMethodInfo, value.EnsureCastToDecimal().EnsureCastToString());
            }

            // returns future value
            public static Expression FV(Expression rate, Expression numberOfPeriods, Expression paymentAmount, Expression presentValue)
            {
                // All four finance arguments are passed as doubles, so decimal precision is lost
                // before the calculation starts.
                return ExpressionFactory.Call(_calcFutureValueMethodInfo, rate.EnsureCastToDouble(), numberOfPeriods.EnsureCastToDouble(), paymentAmount.EnsureCastToDouble(), presentValue.EnsureCastToDouble());
            }

            //returns present value
            public static Expression PV(Expression rate, Expression numberOfPeriods, Expression paymentAmount, Expression presentValue)
            {
                return ExpressionFactory.Call(_calcPresenteValueMethodInfo, rate.EnsureCastToDouble(), numberOfPeriods.EnsureCastToDouble(), paymentAmount.EnsureCastToDouble(), presentValue.EnsureCastToDouble());
            }

            // returns PMT(value)
            public static Expression PMT(Expression rate, Expression totalPayments, Expression presentValue)
            {
                return ExpressionFactory.Call(_calcPMTMethodInfo, rate.EnsureCastToDouble(), totalPayments.EnsureCastToDouble(), presentValue.EnsureCastToDouble());
            }

            // returns IPMT
            public static Expression IPMT(Expression rate, Expression paymentNumber, Expression totalPayments, Expression presentValue)
            {
                return ExpressionFactory.Call(_calcIPMTMethodInfo, rate.EnsureCastToDouble(), paymentNumber.EnsureCastToDouble(), totalPayments.EnsureCastToDouble(), presentValue.EnsureCastToDouble());
            }

            // returns the principal part of a payment
            public static Expression PPMT(Expression rate, Expression paymentNumber, Expression totalPayments, Expression presentValue)
            {
                return ExpressionFactory.Call(_calcPPMTMethodInfo, rate.EnsureCastToDouble(), paymentNumber.EnsureCastToDouble(), totalPayments.EnsureCastToDouble(), presentValue.EnsureCastToDouble());
            }

            // returns the per-period interest rate of an annuity.
            public static Expression Rate(Expression numberOfPeriods, Expression futureValue, Expression presentValue)
            {
                // Argument order here is periods, future value, present value, which matches
                // CalcRate's parameters.
                return ExpressionFactory.Call(_calcRateMethodInfo, numberOfPeriods.EnsureCastToDouble(), futureValue.EnsureCastToDouble(), presentValue.EnsureCastToDouble());
            }

            // Returns the smallest value from a list of values.
            public static Expression Smallest(Expression[] values)
            {
                // Values are boxed into a decimal array for Enumerable.Min; an empty argument list
                // makes Min throw at run time.
                return ExpressionFactory.Call(_enumerableDecimalMinMethodInfo,
                    Expression.NewArrayInit(typeof(decimal), values.Select(value => value.EnsureCastToDecimal())));
            }

            // Returns the largest value from a list of values.
            public static Expression Largest(Expression[] values)
            {
                return ExpressionFactory.Call(_enumerableDecimalMaxMethodInfo,
                    Expression.NewArrayInit(typeof(decimal), values.Select(value => value.EnsureCastToDecimal())));
            }

            // Returns a remainder of divided values
            public static Expression Mod(Expression lhs, Expression rhs)
            {
                // Computes a floored remainder in decimal: lhs minus rhs times the floor of
                // lhs/rhs, so the result takes the sign of rhs.
                return ExpressionFactory.Call(_ieeeRemainderMethodInfo, lhs.EnsureCastToDecimal(), rhs.EnsureCastToDecimal());
            }

            // Returns a random number between given values
            public static Expression Random(Expression min, Expression max)
            {
                // min and max are cast to int; NextRandom puts them in order before calling
                // Random.Next.
                return ExpressionFactory.Call(_nextRandomMethodInfo, min.EnsureCastToInt32(), max.EnsureCastToInt32());
            }

            // Returns a value round off to specified range
            public static Expression RoundDown(Expression value, Expression digits)
            {
                // Rounds toward negative infinity at the given number of decimal places, computed
                // in decimal.
                return ExpressionFactory.Call(_roundDownMethodInfo, value.EnsureCastToDecimal(), digits.EnsureCastToInt32());
            }

            // Rturns a value round up to specified range
            public static Expression RoundUp(Expression value, Expression digits)
            {
                return ExpressionFactory.Call(_roundUpMethodInfo, value.EnsureCastToDecimal(), digits.EnsureCastToInt32());
            }
        }

        #region Function Helper Methods

        /// <summary>
        /// Counts significant digits in a formatted number; leading zeros are skipped, and a zero
        /// counts only after a nonzero digit.
        /// </summary>
        public static int GetNumDigits(string digits)
        {
            // no digits found, short circuit
            var length = digits.Length;
            // An empty string has no digits, so it returns 0 before the separator is read.
            if (length == 0) return 0;

            var dcnt = 0;            // digit counter       (counts from the first nonzero digit)

            // start index of the number selected (set to minvalue to allow start of index 0)  (select from substring)
            var numstartidx = int.MinValue;

            // start index of the fraction part of the number (set to minvalue) (const - to get the decimal position - so as to skip looking at fraction digits - ex:123.123 - here decimal position is 3)
            var numfracidx = int.MinValue;

            // get decimal separator for the culture/invariant
            var dc = CultureUtility.GetDecimalSeparator();

            for (var i = 0; i < digits.Length; ++i)
            {

                if (char.IsDigit(digits[i]))
                {
                    // zero - count it only once a non-zero digit has been found
                    if (digits[i] == 48 /*'0'*/)
                    {
                        // A zero before any nonzero digit is a leading zero and is not counted.
                        if (numstartidx == int.MinValue)
                            continue;

                        ++dcnt;

                        continue;
                    }

                    numstartidx = i;
                    ++dcnt;
                }

                // Only the first character of the culture separator is compared, so a separator of
                // several characters matches on its first character alone.
                if (digits[i] == dc[0])
                {
                    // set fraction index
                    numfracidx = i;

                    // set the current position
                    numstartidx = i;
                }
            }

            // does the number have a fraction part
            if (numfracidx != int.MinValue)
            {
                // if number index is greater than frac index - set fraction
                if (numstartidx > numfracidx)
                    return dcnt - (digits.Length - numstartidx) + 1;

                // else - return non-zero digits 
                return dcnt - (digits.Length - numfracidx) + 1;
            }

            // return non-zero digits
            return dcnt;
        }

        /// <summary>
        /// Counts fractional digits after the separator, trimming trailing zeros through the last
        /// nonzero position.
        /// </summary>
        public static int GetNumFracDigits(string digits)
        {
            // no digits found, short circuit
            var length = digits.Length;
            if (length == 0) return 0;

            var fcnt = 0;            // fraction digit counter

            // start index of the number selected (set to minvalue to allow start of index 0) (select from index)
            var numstartidx = int.MinValue;

            // index for the fraction part of the number (set to minvalue) (const - to get the decimal position - ex:123.123 - here decimal is at 3)
            var numfracidx = int.MinValue;

            // gets the decimal separator for the culture/invariant
            var dc = CultureUtility.GetDecimalSeparator();

            for (var i = 0; i < digits.Length; ++i)
            {
                // found decimal - set the index
                if (digits[i] == dc[0]) numfracidx = i;

                // found decimal and is digit
                if (numfracidx != int.MinValue && char.IsDigit(digits[i]))
                {
                    // non-zero - remember the position of the last non-zero digit
                    if (digits[i] != 48 /*'0'*/)
                        numstartidx = i;

                    // Every digit after the separator is counted, zeros included; the arithmetic
                    // below removes the trailing positions again.
                    ++fcnt;
                }
            }

            // if fraction exists
            if (numfracidx != int.MinValue)
            {
                // if number index is greater than frac index
                if (numstartidx > numfracidx)
                    return fcnt - (digits.Length - numstartidx) + 1;

                // return non-zero digits
                return fcnt - (digits.Length - numfracidx) + 1;
            }

            // return non-zero digits
            return fcnt;
        }

        /// <summary>
        /// Counts integer digits before the separator, ignoring leading zeros; "007.5" gives 1,
        /// while "100" gives 3.
        /// </summary>
        public static int GetNumIntDigits(string digits)
        {
            if (digits.Length == 0) return 0;

            var digCnt = 0;
            var numDigIdx = Int32.MinValue;
            var decSep = CultureUtility.GetDecimalSeparator();

            for (int i = 0; i < digits.Length; ++i)
            {
                // Scanning stops at the separator, so fraction digits are never counted.
                if (digits[i] == decSep[0])
                    break;

                if (Char.IsDigit(digits[i]))
                {
                    if (digits[i] == 48)
                    {
                        if (numDigIdx != Int32.MinValue)
                            ++digCnt;
                    }
                    else
                    {
                        numDigIdx = i;
                        ++digCnt;
                    }
                }
            }

            return digCnt;
        }

        /// <summary>
        /// Future value with payments at the end of each period; with a zero rate it falls back to
        /// the plain sum, e.g. pv 100, pmt 10, n 3 gives -130.
        /// </summary>
        public static double CalcFutureValue(double rate, double totalPeriods, double paymentAmount, double presentValue)
        {
            // A zero rate must be handled separately because the general formula divides by rate.
            if (rate.Equals(0))
                return -presentValue - paymentAmount * totalPeriods;
            var cte = System.Math.Pow(rate + 1, totalPeriods);

            // cte is (1+rate)^n; for rate 0.1, n 2, pv 100, pmt 0 it gives -121.
            return -presentValue * cte - paymentAmount / rate * (cte - 1);
        }

        /// <summary>
        /// Present value that discounts the future value and the payments by (1+rate)^n; the result
        /// sign is opposite to the inputs.
        /// </summary>
        public static double CalcPresentValue(double rate, double totalPeriods, double paymentAmount, double futureValue)
        {
            if (rate.Equals(0))
                return -futureValue - paymentAmount * totalPeriods;
            var cte = System.Math.Pow(rate + 1, totalPeriods);

            return -(futureValue + paymentAmount * ((cte - 1) / rate)) / cte;
        }

        public static double CalcPMT(double rate, double totalPeriods, double presentValue)
        {
            // A zero period count would divide by zero in both branches, so it is rejected with an
            // engine error.
            if (totalPeriods.Equals(0))
                throw EngineExceptionFactory.PMTFunctionInvalidTotalPeriod("PMT");

            if (rate.Equals(0))
                return presentValue / totalPeriods;

            // Annuity payment: pv 1000, rate 0.1, n 2 gives about 576.19, with the same sign as
            // presentValue.
            return presentValue * (rate / (1 - System.Math.Pow(1 + rate, -totalPeriods)));
        }

        /// <summary>
        /// Interest part of a payment: the balance after period-1 payments, multiplied by the rate.
        /// </summary>
        public static double CalcIPMT(double rate, double period, double totalPeriods, double presentValue)
        {
            if (totalPeriods.Equals(0))
                throw EngineExceptionFactory.PMTFunctionInvalidTotalPeriod("IPMT");

            // period must be in the range 1 to totalPeriods; a fractional value inside that range
            // passes the check.
            if (period <= 0 || period > totalPeriods)
                throw EngineExceptionFactory.PMTFunctionInvalidPeriodNumber(period.ToString(), "IPMT", totalPeriods.ToString());

            // The payment is negated so that CalcFutureValue returns the remaining balance with
            // the sign convention it expects.
            var payment = -CalcPMT(rate, totalPeriods, presentValue);
            var fv = CalcFutureValue(rate, period - 1, payment, presentValue);

            return fv * rate;
        }

        /// <summary>
        /// Principal part is the payment minus the interest part; it repeats the IPMT steps instead
        /// of calling CalcIPMT.
        /// </summary>
        public static double CalcPPMT(double rate, double period, double totalPeriods, double presentValue)
        {
            if (totalPeriods.Equals(0))
                throw EngineExceptionFactory.PMTFunctionInvalidTotalPeriod("PPMT");

            if (period <= 0 || period > totalPeriods)
                throw EngineExceptionFactory.PMTFunctionInvalidPeriodNumber(period.ToString(), "PPMT", totalPeriods.ToString());

            var payment = -CalcPMT(rate, totalPeriods, presentValue);
            var fv = CalcFutureValue(rate, period - 1, payment, presentValue);
            var ipmt = fv * rate;

            return payment - ipmt;
        }

        /// <summary>
        /// Solves for a constant growth rate: (fv/pv)^(1/n) - 1, e.g. pv 100, fv 121, n 2 gives
        /// 0.1.
        /// </summary>
        public static double CalcRate(double totalPeriods, double futureValue, double presentValue)
        {
            if (presentValue.Equals(0))
                throw EngineExceptionFactory.RateFunctionPresentValueCannotBeZero();

            if (futureValue.Equals(0))
                throw EngineExceptionFactory.RateFunctionFutureValueCannotBeZero();

            if (totalPeriods <= 0)
                throw EngineExceptionFactory.RateFunctionNumberOfPeriodsMustBeGreaterThanZero();

            // Values of opposite sign would make the power base negative, and Pow would then
            // return NaN.
            if ((presentValue > 0 && futureValue < 0) || (presentValue < 0 && futureValue > 0))
                throw EngineExceptionFactory.RateFunctionPresentValueAndFutureValueMustBeSameSign();

            return (System.Math.Pow((presentValue / futureValue), (1 / (-totalPeriods)))) - 1;
        }

        /// <summary>
        /// Despite its name, this is a floored modulo, not an IEEE remainder: 7 mod -3 gives -2. A
        /// zero rhs throws DivideByZeroException.
        /// </summary>
        public static decimal IEEERemainder(decimal lhs, decimal rhs)
        {
            return lhs - (rhs * (decimal.Floor(lhs / rhs)));
        }

        public static int NextRandom(int min, int max)
        {
            // Arguments are put in order so either order works; Random.Next excludes the upper
            // bound, so max itself is never returned.
            return _random.Next(min <= max ? min : max, min <= max ? max : min);
        }

        public static decimal GetRoundDown(decimal value, int digits)
        {
            // 10^digits scales the value; a negative digits count rounds to tens, hundreds and so
            // on. Floor(1.239*100)/100 gives 1.23.
            var rn = (decimal)System.Math.Pow(10, digits);
            return System.Math.Floor(value * rn) / rn;
        }

        public static decimal GetRoundUp(decimal value, int digits)
        {
            // Rounds toward positive infinity: Ceiling(1.231*100)/100 gives 1.24.
            var rn = (decimal)System.Math.Pow(10, digits);
            return System.Math.Ceiling(value * rn) / rn;
        }
        #endregion
    }
}
