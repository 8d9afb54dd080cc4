/*
 * Shared date helpers for the date syntax functions. One part is plain static methods that run
 * when a compiled formula executes: weekday tests, weekday arithmetic and string date checks. The
 * other is a nested Expressions class that builds expression-tree nodes calling those helpers or
 * DateTime and TimeSpan members. The Expressions static constructor resolves its constructor,
 * property and method handles once. The builders then cast their operands through the EnsureCastTo
 * extensions to the parameter types a handle expects, and create a New, Call or Property node.
 * Functions such as DaysInMonthFunction pick their first argument, or the compile context's
 * NowExpr when none is given, and pass it to one of these builders.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
    /// <summary>
    /// Subclasses such as DaysInMonthFunction reach the nested Expressions builders unqualified
    /// through this inheritance.
    /// </summary>
    internal abstract class DateFunctionBase : PreResolvedArgumentsFunction
    {
        /// <summary>
        /// Only Saturday and Sunday count as non-weekdays; culture and time of day play no part.
        /// Compiled formulas reach this through Expressions.IsWeekday.
        /// </summary>
        public static bool DateTimeIsWeekday(System.DateTime dateTime)
        {
            switch (dateTime.DayOfWeek)
            {
                case DayOfWeek.Saturday:
                case DayOfWeek.Sunday:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Moves one calendar day at a time in the sign's direction and counts only days that land
        /// on Monday to Friday, so weekend days are stepped over without counting. Example: Friday
        /// plus 1 passes Saturday and Sunday uncounted and stops on Monday; Monday minus 1 returns
        /// the previous Friday. The time of day is kept and the start day itself is never counted.
        /// Zero returns the input unchanged, even when it falls on a weekend.
        /// </summary>
        public static System.DateTime DateTimeAddWeekdays(System.DateTime dateTime, int days)
        {
            int step = 0;
            // A zero count also picks -1 here, but the loop below then runs no times.
            int inc = days > 0 ? 1 : -1;
            // Math.Abs throws OverflowException for int.MinValue, so that count fails here before
            // any stepping.
            days = System.Math.Abs(days);
            while (step < days)
            {
                dateTime = dateTime.AddDays(inc);
                switch (dateTime.DayOfWeek)
                {
                    case DayOfWeek.Sunday:
                    case DayOfWeek.Saturday:
                        break;
                    default:
                        step++;
                        break;
                }
            }

            return dateTime;
        }

        /// <summary>
        /// Accepts a string only if it parses as a date with no time part. The parsed value must
        /// sit at midnight and must not depend on today's date being filled in. Example:
        /// "2024-01-05" passes, "2024-01-05 10:30" fails the midnight test, and "00:00" fails
        /// because its date would come from the current day.
        /// </summary>
        public static bool StringIsDate(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return false;

            // Trailing whitespace is dropped first so that a 'Z' followed by spaces is still the
            // last character checked. The string cannot be empty here, because whitespace-only
            // input has already returned false.
            value = value.TrimEnd();
            if (value[value.Length - 1] == 'Z' || value[value.Length - 1] == 'z') // remove trailing zulu time values
            {
                value = value.Substring(0, value.Length - 1);
            }

            // With a Z present, DateTime.TryParse returns the value converted to local time, which
            // can move a UTC midnight away from midnight. Stripping the Z keeps the clock value as
            // written for the midnight test.
            System.DateTime parsedDateTime;
            if (!System.DateTime.TryParse(value, out parsedDateTime))
                return false;
            // The second parse uses NoCurrentDateDefault, which fills a missing date with 1
            // January of year 1 instead of today. The two results therefore differ when the string
            // carries no date of its own. Both parses use the current culture, since the provider
            // is null.
            return parsedDateTime.Date == parsedDateTime && System.DateTime.Parse(value, null, DateTimeStyles.NoCurrentDateDefault) == parsedDateTime;
        }

        /// <summary>
        /// Like StringIsDate, but any time of day is allowed and a trailing Z is kept, so
        /// "2024-01-05 10:30" passes. Strings whose date comes from the current day, such as
        /// "10:30", are rejected by the comparison below.
        /// </summary>
        public static bool StringIsDateTime(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return false;

            System.DateTime parsedDateTime;
            if (!System.DateTime.TryParse(value, out parsedDateTime))
                return false;
            return System.DateTime.Parse(value, null, DateTimeStyles.NoCurrentDateDefault) == parsedDateTime;
        }

        /// <summary>
        /// Nothing here evaluates a date. It only turns argument expressions into tree nodes over
        /// reflection handles resolved once in the static constructor.
        /// </summary>
        public static class Expressions
        {
            /// <summary>
            /// Handles for DateTime(year, month, day, hour, minute, second, millisecond, kind),
            /// DateTime(year, month, day), DateTime(ticks) and TimeSpan(days, hours, minutes,
            /// seconds, milliseconds), matching the signatures requested below.
            /// </summary>
            private static readonly ConstructorInfo _dateTimeConstructorInfo;
            private static readonly ConstructorInfo _dateTimeDateConstructorInfo;
            private static readonly ConstructorInfo _dateTimeTicksConstructorInfo;
            private static readonly ConstructorInfo _timeSpanConstructorInfo;

            private static readonly PropertyInfo _dateTimeMonthPropertyInfo;
            private static readonly PropertyInfo _dateTimeYearPropertyInfo;
            private static readonly PropertyInfo _dateTimeDatePropertyInfo;
            private static readonly PropertyInfo _dateTimeTicksPropertyInfo;
            private static readonly PropertyInfo _dateTimeTimeOfDayPropertyInfo;
            private static readonly PropertyInfo _timeSpanTicksPropertyInfo;
            private static readonly PropertyInfo _dateTimeDayOfWeekPropertyInfo;

            private static readonly MethodInfo _dateTimeIsLeapYearMethodInfo;
            private static readonly MethodInfo _dateTimeDaysInMonthMethodInfo;

            private static readonly MethodInfo _toLocalDateTimeMethodInfo;
            private static readonly MethodInfo _toUnspecifiedDateTimeMethodInfo;
            private static readonly MethodInfo _toUtcDateTimeMethodInfo;

            private static readonly MethodInfo _isWeekdayMethodInfo;
            private static readonly MethodInfo _dateTimeAddYearsMethodInfo;
            private static readonly MethodInfo _dateTimeAddMonthsMethodInfo;
            private static readonly MethodInfo _dateTimeAddDaysMethodInfo;
            private static readonly MethodInfo _dateTimeAddHoursMethodInfo;
            private static readonly MethodInfo _dateTimeAddMinutesMethodInfo;
            private static readonly MethodInfo _dateTimeAddSecondsMethodInfo;
            private static readonly MethodInfo _dateTimeAddMillisecondsMethodInfo;

            private static readonly MethodInfo _addWeekdaysMethodInfo;
            private static readonly MethodInfo _isDateMethodInfo;
            private static readonly MethodInfo _isDateTimeMethodInfo;
            private static readonly MethodInfo _specifyKindMethodInfo;

            /// <summary>
            /// These are long constants so that the conditional in DaysInYearFunction gets two
            /// branches of one type. The same node instances are reused in every tree that
            /// references them.
            /// </summary>
            public static readonly ConstantExpression DaysInYear = Expression.Constant(365L);
            public static readonly ConstantExpression DaysInLeapYear = Expression.Constant(366L);

            /// <summary>
            /// If any lookup here throws, the first use of Expressions raises
            /// TypeInitializationException, and every later access raises it again.
            /// </summary>
            static Expressions()
            {
                _dateTimeConstructorInfo = typeof(System.DateTime).GetConstructor(new[] {typeof(Int32), typeof(Int32), typeof(Int32), typeof(Int32), typeof(Int32), typeof(Int32), typeof(Int32), typeof(DateTimeKind)});
                _dateTimeDateConstructorInfo = typeof(System.DateTime).GetConstructor(new[] { typeof(Int32), typeof(Int32), typeof(Int32) });
                _dateTimeTicksConstructorInfo = typeof(System.DateTime).GetConstructor(new[] { typeof(long) });
                _timeSpanConstructorInfo = typeof(System.TimeSpan).GetConstructor(new[] { typeof(Int32), typeof(Int32), typeof(Int32), typeof(Int32), typeof(Int32) });

                // Properties are taken from lambda trees rather than from name strings, so the
                // compiler checks that each member exists.
                Expression<Func<System.DateTime, Int32>> memberMonth = dt => dt.Month;
                Expression<Func<System.DateTime, Int32>> memberYear = dt => dt.Year;
                Expression<Func<System.DateTime, System.DateTime>> memberDate = dt => dt.Date;
                Expression<Func<System.DateTime, System.TimeSpan>> memberTimeOfDay = dt => dt.TimeOfDay;
                Expression<Func<System.DateTime, long>> memberTicks = dt => dt.Ticks;
                Expression<Func<System.TimeSpan, long>> memberTimeSpan = ts => ts.Ticks;
                Expression<Func<System.DateTime, System.DayOfWeek>> memberDayOfWeek = dt => dt.DayOfWeek;

                // Each body goes through TypeUtils.UnwrapConversionExpression and is then cast to
                // MemberExpression. Any other node type would make the cast throw during type
                // initialization.
                _dateTimeMonthPropertyInfo = (PropertyInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(memberMonth.Body)).Member;
                _dateTimeYearPropertyInfo = (PropertyInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(memberYear.Body)).Member;
                _dateTimeDatePropertyInfo = (PropertyInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(memberDate.Body)).Member;
                _dateTimeTimeOfDayPropertyInfo = (PropertyInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(memberTimeOfDay.Body)).Member;
                _dateTimeTicksPropertyInfo = (PropertyInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(memberTicks.Body)).Member;
                _timeSpanTicksPropertyInfo = (PropertyInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(memberTimeSpan.Body)).Member;
                _dateTimeDayOfWeekPropertyInfo = (PropertyInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(memberDayOfWeek.Body)).Member;

                // Method handles come from delegates bound to the target methods, and .Method
                // yields the MethodInfo without a name lookup.
                _dateTimeIsLeapYearMethodInfo = new Func<int, bool>(System.DateTime.IsLeapYear).Method;
                _dateTimeDaysInMonthMethodInfo = new Func<int, int, int>(System.DateTime.DaysInMonth).Method;
                _toLocalDateTimeMethodInfo = new Func<DateTime, DateTime>(TypeUtils.ToLocalDateTime).Method;
                _toUnspecifiedDateTimeMethodInfo = new Func<DateTime, DateTime>(TypeUtils.ToUnspecifiedDateTime).Method;
                _toUtcDateTimeMethodInfo = new Func<DateTime, DateTime>(TypeUtils.ToUtcDateTime).Method;

                _isWeekdayMethodInfo = new Func<DateTime, bool>(DateTimeIsWeekday).Method;
                // DateTime.MinValue is only the receiver used to form each instance delegate. The
                // resulting MethodInfo is the unbound AddYears, AddMonths and so on, and the
                // builders below supply the real instance expression.
                _dateTimeAddYearsMethodInfo = new Func<int, DateTime>(DateTime.MinValue.AddYears).Method;
                _dateTimeAddMonthsMethodInfo = new Func<int, DateTime>(DateTime.MinValue.AddMonths).Method;
                _dateTimeAddDaysMethodInfo = new Func<double, DateTime>(DateTime.MinValue.AddDays).Method;
                _dateTimeAddHoursMethodInfo = new Func<double, DateTime>(DateTime.MinValue.AddHours).Method;
                _dateTimeAddMinutesMethodInfo = new Func<double, DateTime>(DateTime.MinValue.AddMinutes).Method;
                _dateTimeAddSecondsMethodInfo = new Func<double, DateTime>(DateTime.MinValue.AddSeconds).Method;
                _dateTimeAddMillisecondsMethodInfo = new Func<double, DateTime>(DateTime.MinValue.AddMilliseconds).Method;

                _addWeekdaysMethodInfo = new Func<DateTime, int, DateTime>(DateTimeAddWeekdays).Method;
                _isDateMethodInfo = new Func<string, bool>(StringIsDate).Method;
                _isDateTimeMethodInfo = new Func<string, bool>(StringIsDateTime).Method;
                // This one targets IxbeLix.Runtime.Date, not System.DateTime, which is why
                // DateSpecifyKind casts with EnsureCastToDate.
                _specifyKindMethodInfo = new Func<IxbeLix.Runtime.Date, DateTimeKind, IxbeLix.Runtime.Date>(IxbeLix.Runtime.Date.SpecifyKind).Method;
            }

            /// <summary>
            /// The kind is embedded as a constant node, so it is fixed when the tree is built
            /// rather than chosen per evaluation. DateTime's constructor throws at run time for
            /// out-of-range parts, such as month 13.
            /// </summary>
            public static Expression NewDateTime(Expression years, Expression months, Expression days, Expression hours, Expression minutes, Expression seconds, Expression milliseconds, DateTimeKind kind)
            {
                return Expression.New(
                    _dateTimeConstructorInfo,
                    years.EnsureCastToInt32(),
                    months.EnsureCastToInt32(),
                    days.EnsureCastToInt32(),
                    hours.EnsureCastToInt32(),
                    minutes.EnsureCastToInt32(),
                    seconds.EnsureCastToInt32(),
                    milliseconds.EnsureCastToInt32(),
                    Expression.Constant(kind));
            }

            /// <summary>
            /// Builds a midnight DateTime of Unspecified kind from year, month and day.
            /// </summary>
            public static Expression NewDateTime(Expression years, Expression months, Expression days)
            {
                return Expression.New(
                    _dateTimeDateConstructorInfo,
                    years.EnsureCastToInt32(),
                    months.EnsureCastToInt32(),
                    days.EnsureCastToInt32());
            }

            /// <summary>
            /// The ticks constructor takes a long, so the operand goes through EnsureCastToInteger
            /// instead of the Int32 cast used by the other constructors.
            /// </summary>
            public static Expression NewDateTime(Expression ticks)
            {
                return Expression.New(_dateTimeTicksConstructorInfo, ticks.EnsureCastToInteger());
            }

            /// <summary>
            /// TimeSpan normalises components beyond one unit, so 90 minutes becomes 1 hour 30
            /// minutes.
            /// </summary>
            public static Expression NewTimeSpan(Expression days, Expression hours, Expression minutes, Expression seconds, Expression milliseconds)
            {
                return Expression.New(
                    _timeSpanConstructorInfo,
                    days.EnsureCastToInt32(),
                    hours.EnsureCastToInt32(),
                    minutes.EnsureCastToInt32(),
                    seconds.EnsureCastToInt32(),
                    milliseconds.EnsureCastToInt32());
            }

            public static Expression IsLeapYear(Expression year)
            {
                return ExpressionFactory.Call(_dateTimeIsLeapYearMethodInfo, year.EnsureCastToInt32());
            }

            /// <summary>
            /// The value is stored in a block-scoped variable so it is evaluated once and then read
            /// by both Year and Month; inlining it twice would repeat any work it contains.
            /// Example: 2024-02-10 yields DaysInMonth(2024, 2), which is 29.
            /// </summary>
            public static Expression DaysInMonth(Expression value)
            {
                ParameterExpression tempValue = Expression.Variable(typeof (DateTime));
                return Expression.Block
                (
                    new[] {tempValue},
                    Expression.Assign(tempValue, value.EnsureCastToDateTime()),
                    ExpressionFactory.Call(_dateTimeDaysInMonthMethodInfo, Year(tempValue), Month(tempValue))
                );
            }

            public static Expression Month(Expression value)
            {
                return ExpressionFactory.Property(value.EnsureCastToDateTime(), _dateTimeMonthPropertyInfo);
            }

            public static Expression Year(Expression value)
            {
                return ExpressionFactory.Property(value.EnsureCastToDateTime(), _dateTimeYearPropertyInfo);
            }

            public static Expression Date(Expression value)
            {
                return ExpressionFactory.Property(value.EnsureCastToDateTime(), _dateTimeDatePropertyInfo);
            }

            public static Expression GetLocalDateTime(Expression value)
            {
                return ExpressionFactory.Call(_toLocalDateTimeMethodInfo, value.EnsureCastToDateTime());
            }

            public static Expression GetUnspecifiedDateTime(Expression value)
            {
                return ExpressionFactory.Call(_toUnspecifiedDateTimeMethodInfo, value.EnsureCastToDateTime());
            }

            public static Expression GetUtcDateTime(Expression value)
            {
                return ExpressionFactory.Call(_toUtcDateTimeMethodInfo, value.EnsureCastToDateTime());
            }

            public static Expression IsWeekday(Expression value)
            {
                return ExpressionFactory.Call(_isWeekdayMethodInfo, value.EnsureCastToDateTime());
            }

            /// <summary>
            /// AddYears and AddMonths take an int, so the second operand is cast to Int32 and the
            /// date becomes the call's instance.
            /// </summary>
            public static Expression DateTimeAddYears(Expression dateTime, Expression days)
            {
                return ExpressionFactory.Call(dateTime.EnsureCastToDateTime(), _dateTimeAddYearsMethodInfo, days.EnsureCastToInt32());
            }

            public static Expression DateTimeAddMonths(Expression dateTime, Expression days)
            {
                return ExpressionFactory.Call(dateTime.EnsureCastToDateTime(), _dateTimeAddMonthsMethodInfo, days.EnsureCastToInt32());
            }

            /// <summary>
            /// The day-and-smaller adders take a double, so fractions survive: AddDays(1.5) adds
            /// one day and twelve hours.
            /// </summary>
            public static Expression DateTimeAddDays(Expression dateTime, Expression days)
            {
                return ExpressionFactory.Call(dateTime.EnsureCastToDateTime(), _dateTimeAddDaysMethodInfo, days.EnsureCastToDouble());
            }

            public static Expression DateTimeAddHours(Expression dateTime, Expression days)
            {
                return ExpressionFactory.Call(dateTime.EnsureCastToDateTime(), _dateTimeAddHoursMethodInfo, days.EnsureCastToDouble());
            }

            public static Expression DateTimeAddMinutes(Expression dateTime, Expression days)
            {
                return ExpressionFactory.Call(dateTime.EnsureCastToDateTime(), _dateTimeAddMinutesMethodInfo, days.EnsureCastToDouble());
            }

            public static Expression DateTimeAddSeconds(Expression dateTime, Expression days)
            {
                return ExpressionFactory.Call(dateTime.EnsureCastToDateTime(), _dateTimeAddSecondsMethodInfo, days.EnsureCastToDouble());
            }            

            public static Expression DateTimeAddMilliseconds(Expression dateTime, Expression days)
            {
                return ExpressionFactory.Call(dateTime.EnsureCastToDateTime(), _dateTimeAddMillisecondsMethodInfo, days.EnsureCastToDouble());
            }

            /// <summary>
            /// This is a static call, unlike the DateTime adders, so the date is the first argument
            /// rather than the instance.
            /// </summary>
            public static Expression AddWeekdays(Expression dateTime, Expression days)
            {
                return ExpressionFactory.Call(_addWeekdaysMethodInfo, dateTime.EnsureCastToDateTime(), days.EnsureCastToInt32());
            }

            /// <summary>
            /// IsDate and IsDateTime run the string checks above when the compiled formula
            /// executes, not while the tree is built.
            /// </summary>
            public static Expression IsDate(Expression value)
            {
                return ExpressionFactory.Call(_isDateMethodInfo, value.EnsureCastToString());
            }

            public static Expression IsDateTime(Expression value)
            {
                return ExpressionFactory.Call(_isDateTimeMethodInfo, value.EnsureCastToString());
            }

            public static Expression DateTimeTicks(Expression dateTime)
            {
                return ExpressionFactory.Property(dateTime.EnsureCastToDateTime(), _dateTimeTicksPropertyInfo);
            }

            /// <summary>
            /// No cast is applied, so the operand is expected to be TimeSpan-typed already, such as
            /// the result of TimeOfDay below.
            /// </summary>
            public static Expression TimeSpanTicks(Expression timeSpan)
            {
                return ExpressionFactory.Property(timeSpan, _timeSpanTicksPropertyInfo);
            }

            public static Expression TimeOfDay(Expression dateTime)
            {
                return ExpressionFactory.Property(dateTime.EnsureCastToDateTime(), _dateTimeTimeOfDayPropertyInfo);
            }

            /// <summary>
            /// The kind is fixed as a constant node when the tree is built.
            /// </summary>
            public static Expression DateSpecifyKind(Expression date, DateTimeKind kind)
            {
                return ExpressionFactory.Call(_specifyKindMethodInfo, date.EnsureCastToDate(), Expression.Constant(kind));
            }

            /// <summary>
            /// Yields the DayOfWeek enum itself; DayOfWeekFunction converts it to Int64, where
            /// Sunday is 0.
            /// </summary>
            public static Expression DayOfWeek(Expression dateTime)
            {
                return ExpressionFactory.Property(dateTime.EnsureCastToDateTime(), _dateTimeDayOfWeekPropertyInfo);
            }
        }
    }
}
