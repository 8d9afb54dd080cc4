/*
 * Extension helpers that turn an expression-tree node into one producing a fixed target type.
 * Every helper passes its type to EnsureCastTo, which hands the node and type to
 * CastExpression.Create. Most helpers differ only in the target CLR type they choose.
 */
using System;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Engine.ImplicitCasting
{
	internal static class ImplicitCastExtensions
	{
        /// <summary>
        /// The result of CastExpression.Create is returned unchanged, so what a cast does for any
        /// given source type depends entirely on that method.
        /// </summary>
        public static Expression EnsureCastTo(this Expression expr, Type targetType)
		{
			return CastExpression.Create(expr, targetType);
		}

        /// <summary>
        /// "Integer" here means a 64-bit long, not int. EnsureCastToInt32 is the helper for a
        /// 32-bit target.
        /// </summary>
        public static Expression EnsureCastToInteger(this Expression value)
		{
			return value.EnsureCastTo(typeof(long));
		}

        public static Expression EnsureCastToDecimal(this Expression value)
		{
			return value.EnsureCastTo(typeof(decimal));
		}

        public static Expression EnsureCastToDouble(this Expression value)
		{
			return value.EnsureCastTo(typeof(double));
		}

        public static Expression EnsureCastToInt32(this Expression value)
		{
			return value.EnsureCastTo(typeof(int));
		}

        public static Expression EnsureCastToBool(this Expression value)
		{
			return value.EnsureCastTo(typeof(bool));
		}

        public static Expression EnsureCastToDate(this Expression value)
		{
			return value.EnsureCastTo(typeof(Date));
		}

        public static Expression EnsureCastToDateTime(this Expression value)
		{
			return value.EnsureCastTo(typeof(DateTime));
		}

		public static Expression EnsureCastToString(this Expression value)
		{
			return value.EnsureCastTo(typeof(string));
		}

        /// <summary>
        /// Like EnsureCastToInteger, the nullable integer form targets long? rather than int?.
        /// </summary>
        public static Expression EnsureCastToNullableInteger(this Expression value)
		{
			return value.EnsureCastTo(typeof(long?));
		}

        public static Expression EnsureCastToNullableDecimal(this Expression value)
		{
			return value.EnsureCastTo(typeof(decimal?));
		}

        public static Expression EnsureCastToNullableBool(this Expression value)
		{
			return value.EnsureCastTo(typeof(bool?));
		}

        public static Expression EnsureCastToNullableDate(this Expression value)
		{
			return value.EnsureCastTo(typeof(Date?));
		}

        public static Expression EnsureCastToNullableDateTime(this Expression value)
		{
			return value.EnsureCastTo(typeof(DateTime?));
		}
	}
}
