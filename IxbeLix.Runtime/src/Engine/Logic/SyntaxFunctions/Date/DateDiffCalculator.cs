/*
 * Computes calendar and elapsed differences between two dates for compiled expression trees. The
 * nested Expressions class caches reflection handles once, then emits trees of two kinds. Some
 * construct a DateDiffCalculator from both operands and read its YearDiff or MonthDiff field or
 * call GetWeekdayDiff. Others subtract the dates and convert a TimeSpan total to long. The
 * constructor does all calendar arithmetic, so the fields are set before any tree reads them.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using FieldInfo = System.Reflection.FieldInfo;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
	internal sealed class DateDiffCalculator
	{
		public static class Expressions
		{
			private static readonly FieldInfo _yearDiffFieldInfo;
			private static readonly FieldInfo _monthDiffFieldInfo;
			private static readonly PropertyInfo _timeSpanTotalDays;
			private static readonly PropertyInfo _timeSpanTotalHours;
			private static readonly PropertyInfo _timeSpanTotalMinutes;
			private static readonly PropertyInfo _timeSpanTotalSeconds;
			private static readonly PropertyInfo _timeSpanTotalMilliseconds;
			private static readonly ConstructorInfo _dateDiffCalculatorConstructorInfo;
			private static readonly MethodInfo _getWeekdayDiffMethodInfo;

			/// <summary>
			/// Each handle is taken from a lambda expression tree rather than looked up by a
			/// string, so a renamed member breaks compilation. The constructor lambda with
			/// DateTime.MinValue is only inspected, never run.
			/// </summary>
			static Expressions()
			{
				Expression<Func<DateDiffCalculator, long>> yearDiff = x => x.YearDiff;
				_yearDiffFieldInfo = (FieldInfo) ((MemberExpression) TypeUtils.UnwrapConversionExpression(yearDiff.Body)).Member;

				Expression<Func<DateDiffCalculator, long>> monthDiff = x => x.MonthDiff;
				_monthDiffFieldInfo = (FieldInfo) ((MemberExpression) TypeUtils.UnwrapConversionExpression(monthDiff.Body)).Member;

				Expression<Func<DateDiffCalculator, long>> weekdayDiff = x => x.GetWeekdayDiff();
				_getWeekdayDiffMethodInfo = ((MethodCallExpression) TypeUtils.UnwrapConversionExpression(weekdayDiff.Body)).Method;

				Expression<Func<DateDiffCalculator>> constructor = () => new DateDiffCalculator(DateTime.MinValue, DateTime.MinValue);
				_dateDiffCalculatorConstructorInfo = ((NewExpression) TypeUtils.UnwrapConversionExpression(constructor.Body)).Constructor;

				Expression<Func<TimeSpan, double>> daysDiff = ts => ts.TotalDays;
				_timeSpanTotalDays = (PropertyInfo) ((MemberExpression) TypeUtils.UnwrapConversionExpression(daysDiff.Body)).Member;

				Expression<Func<TimeSpan, double>> hoursDiff = ts => ts.TotalHours;
				_timeSpanTotalHours = (PropertyInfo) ((MemberExpression) TypeUtils.UnwrapConversionExpression(hoursDiff.Body)).Member;

				Expression<Func<TimeSpan, double>> minutesDiff = ts => ts.TotalMinutes;
				_timeSpanTotalMinutes = (PropertyInfo) ((MemberExpression) TypeUtils.UnwrapConversionExpression(minutesDiff.Body)).Member;

				Expression<Func<TimeSpan, double>> secondsDiff = ts => ts.TotalSeconds;
				_timeSpanTotalSeconds = (PropertyInfo) ((MemberExpression) TypeUtils.UnwrapConversionExpression(secondsDiff.Body)).Member;

				Expression<Func<TimeSpan, double>> millisecondsDiff = ts => ts.TotalMilliseconds;
				_timeSpanTotalMilliseconds = (PropertyInfo) ((MemberExpression) TypeUtils.UnwrapConversionExpression(millisecondsDiff.Body)).Member;
			}

			/// <summary>
			/// Reads YearDiff from a new calculator built from both operands cast to DateTime; only
			/// whole years count after borrowing. From 2020-03-15 to 2021-03-14 the result is 0.
			/// </summary>
			public static Expression YearDiff(Expression lhs, Expression rhs)
			{
				return Expression.Field(Expression.New(_dateDiffCalculatorConstructorInfo, lhs.EnsureCastToDateTime(), rhs.EnsureCastToDateTime()), _yearDiffFieldInfo);
			}

			/// <summary>
			/// The temporary lets one calculator serve both field reads. The result is MonthDiff
			/// plus YearDiff times 12, with overflow checks; 2021-01-31 to 2021-03-01 gives 0 years
			/// and 1 month, so 1.
			/// </summary>
			public static Expression MonthDiff(Expression lhs, Expression rhs)
			{
				var tempVar = Expression.Variable(typeof(DateDiffCalculator));
				return Expression.Block(
					new[] {tempVar},
					Expression.Assign(
						tempVar,
						Expression.New(_dateDiffCalculatorConstructorInfo, lhs.EnsureCastToDateTime(), rhs.EnsureCastToDateTime())
					),
					Expression.AddChecked(
						Expression.Field(tempVar, _monthDiffFieldInfo),
						Expression.MultiplyChecked(Expression.Field(tempVar, _yearDiffFieldInfo), Expression.Constant(12L))
					)
				);
			}

			/// <summary>
			/// The weekday count is produced at run time by GetWeekdayDiff, which iterates day by
			/// day over the span.
			/// </summary>
			public static Expression WeekdayDiff(Expression lhs, Expression rhs)
			{
				return ExpressionFactory.Call(Expression.New(_dateDiffCalculatorConstructorInfo, lhs.EnsureCastToDateTime(), rhs.EnsureCastToDateTime()), _getWeekdayDiffMethodInfo);
			}

			/// <summary>
			/// Subtracts lhs from rhs, so the result is positive when rhs is later. The TotalDays
			/// double converts to long by truncating toward zero: 1.9 days gives 1 and -1.9 gives
			/// -1. The hour, minute, second and millisecond variants below work the same way.
			/// </summary>
			public static Expression DayDiff(Expression lhs, Expression rhs)
			{
				return Expression.Convert(
					ExpressionFactory.Property(
						Expression.Subtract(rhs.EnsureCastToDateTime(), lhs.EnsureCastToDateTime()),
						_timeSpanTotalDays
					),
					typeof(long));
			}

			public static Expression HourDiff(Expression lhs, Expression rhs)
			{
				return Expression.Convert(
					ExpressionFactory.Property(
						Expression.Subtract(rhs.EnsureCastToDateTime(), lhs.EnsureCastToDateTime()),
						_timeSpanTotalHours
					),
					typeof(long));
			}

			public static Expression MinuteDiff(Expression lhs, Expression rhs)
			{
				return Expression.Convert(
					ExpressionFactory.Property(
						Expression.Subtract(rhs.EnsureCastToDateTime(), lhs.EnsureCastToDateTime()),
						_timeSpanTotalMinutes
					),
					typeof(long));
			}

			public static Expression SecondDiff(Expression lhs, Expression rhs)
			{
				return Expression.Convert(
					ExpressionFactory.Property(
						Expression.Subtract(rhs.EnsureCastToDateTime(), lhs.EnsureCastToDateTime()),
						_timeSpanTotalSeconds
					),
					typeof(long));
			}

			public static Expression MillisecondDiff(Expression lhs, Expression rhs)
			{
				return Expression.Convert(
					ExpressionFactory.Property(
						Expression.Subtract(rhs.EnsureCastToDateTime(), lhs.EnsureCastToDateTime()),
						_timeSpanTotalMilliseconds
					),
					typeof(long));
			}
		}

		/// <summary>
		/// Swaps the dates when needed so the arithmetic runs from earlier to later, recording the
		/// swap in _reversed. Each part is then a field subtraction with borrowing.
		/// </summary>
		public DateDiffCalculator(DateTime lhs, DateTime rhs)
		{
			if (lhs > rhs)
			{
				this._sourceDate1 = rhs;
				this._sourceDate2 = lhs;
				this._reversed = true;
			}
			else
			{
				this._sourceDate1 = lhs;
				this._sourceDate2 = rhs;
				this._reversed = false;
			}

			DayDiff = (this._sourceDate2.Day - this._sourceDate1.Day);
			MonthDiff = (this._sourceDate2.Month - this._sourceDate1.Month);
			YearDiff = (this._sourceDate2.Year - this._sourceDate1.Year);

			// A negative day part borrows one month and adds the length of the earlier date's
			// month. For 2021-01-31 to 2021-03-01, day is 1-31 = -30 and month is 2; after
			// borrowing, month is 1 and day is -30+31 = 1.
			if (DayDiff < 0L)
			{
				MonthDiff--;
				DayDiff = DayDiff + DateTime.DaysInMonth(this._sourceDate1.Year, this._sourceDate1.Month);
			}
			// A negative month part borrows a year, so a month part of -1 becomes 11 and the year
			// part drops by one.
			if (MonthDiff < 0L)
			{
				YearDiff -= 1L;
				MonthDiff = MonthDiff + 12L;
			}

			// Negating every part for swapped inputs means swapping lhs and rhs flips each sign
			// without changing its size.
			if (this._reversed)
			{
				YearDiff = -YearDiff;
				MonthDiff = -MonthDiff;
				DayDiff = -DayDiff;
			}
		}

		public readonly long YearDiff;
		public readonly long MonthDiff;
		public readonly long DayDiff;
		private readonly bool _reversed;
		private readonly DateTime _sourceDate1;
		private readonly DateTime _sourceDate2;

		/// <summary>
		/// Steps one day at a time from the earlier date while still before the later one, skipping
		/// Saturdays and Sundays, so the later date itself never counts. From a Friday to the
		/// following Monday at the same time, the result is 1; equal dates give 0.
		/// </summary>
		public long GetWeekdayDiff()
		{
			var workingDiff = 0;
			for (var x = this._sourceDate1; x < this._sourceDate2; x = x.AddDays(1.0))
			{
				if ((x.DayOfWeek == DayOfWeek.Sunday) || (x.DayOfWeek == DayOfWeek.Saturday))
				{
					continue;
				}
				workingDiff += 1;
			}
			return this._reversed ? workingDiff * -1 : workingDiff;
		}
	}
}
