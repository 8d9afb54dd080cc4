/*
 * Converts values to decimal? instead of decimal, so a missing input stays null rather than
 * becoming zero. Non-nullable sources reuse the base decimal conversion and lift its result to
 * decimal?. Nullable sources test HasValue, then either call this class's own CastFrom override on
 * the value or yield NullableExpressions<decimal>.NullValue. Inputs that are not variables or
 * constants are stored in a temporary so they are evaluated once. The static TryCast and
 * equivalence helpers from DecimalCaster are inherited unchanged.
 */
namespace IxbeLix.Runtime.Engine.ImplicitCasting {
  #region Using Directives

  using IxbeLix.Runtime.Engine.Compiler;
  using System;
  using System.Linq.Expressions;
  #endregion Using Directives
	internal sealed class NullableDecimalCaster : DecimalCaster {
		/// <summary>
		/// Sets the type that the Type property reports.
		/// </summary>
		static NullableDecimalCaster() {
			NullableCasterType = typeof(decimal?);
		}

    public NullableDecimalCaster(int casterIndex) : base(casterIndex) {
    }
    #region Fields
    public static readonly Type NullableCasterType;
    #endregion Fields

    /// <summary>
    /// Unlike the base caster, a missing value here is a real null.
    /// </summary>
    public override object Null {
      get {
        return null;
      }
    }

    public override Type Type {
      get {
        return NullableCasterType;
      }
    }

    /// <summary>
    /// Calls this class's CastFromInt64, not the base one, so the present-value branch is already
    /// decimal?; Expression.Condition needs both arms to share that type with NullValue.
    /// </summary>
    public override Expression CastFromNullableInt64(Expression value) {
			if (ExpressionFactory.IsVariableOrConstant(value)) {
				return Expression.Condition(
					NullableExpressions<long>.HasValue(value),
					CastFromInt64(NullableExpressions<long>.Value(value)),
					NullableExpressions<decimal>.NullValue
				);
			}

			// The temporary keeps a non-variable input from being evaluated twice.
			var tempVariable = Expression.Variable(typeof(long?));
			return Expression.Block(
				new[] {
					tempVariable
				},
				Expression.Assign(tempVariable, value),
				Expression.Condition(
					NullableExpressions<long>.HasValue(tempVariable),
					CastFromInt64(NullableExpressions<long>.Value(tempVariable)),
					NullableExpressions<decimal>.NullValue
				)
			);
		}

		/// <summary>
		/// The input already has the target type.
		/// </summary>
		public override Expression CastFromNullableDecimal(Expression value) {
			return value;
		}

		/// <summary>
		/// A missing bool stays null instead of becoming Zero, while true and false give 1 and 0 as
		/// decimal?.
		/// </summary>
		public override Expression CastFromNullableBoolean(Expression value) {
			if (ExpressionFactory.IsVariableOrConstant(value)) {
				return Expression.Condition(
					NullableExpressions<bool>.HasValue(value),
					CastFromBoolean(NullableExpressions<bool>.Value(value)),
					NullableExpressions<decimal>.NullValue
				);
			}

			var tempVariable = Expression.Variable(typeof(bool?));
			return Expression.Block(
				new[] {
					tempVariable
				},
				Expression.Assign(tempVariable, value),
				Expression.Condition(
					NullableExpressions<bool>.HasValue(tempVariable),
					CastFromBoolean(NullableExpressions<bool>.Value(tempVariable)),
					NullableExpressions<decimal>.NullValue
				)
			);
		}

		/// <summary>
		/// A missing Date stays null; a present one uses the lifted CastFromDate below.
		/// </summary>
		public override Expression CastFromNullableDate(Expression value) {
			if (ExpressionFactory.IsVariableOrConstant(value)) {
				return Expression.Condition(
					NullableExpressions<Date>.HasValue(value),
					CastFromDate(NullableExpressions<Date>.Value(value)),
					NullableExpressions<decimal>.NullValue
				);
			}

			var tempVariable = Expression.Variable(typeof(Date?));
			return Expression.Block(
				new[] {
					tempVariable
				},
				Expression.Assign(tempVariable, value),
				Expression.Condition(
					NullableExpressions<Date>.HasValue(tempVariable),
					CastFromDate(NullableExpressions<Date>.Value(tempVariable)),
					NullableExpressions<decimal>.NullValue
				)
			);
		}

		public override Expression CastFromNullableDateTime(Expression value) {
			if (ExpressionFactory.IsVariableOrConstant(value)) {
				return Expression.Condition(
					NullableExpressions<DateTime>.HasValue(value),
					CastFromDateTime(NullableExpressions<DateTime>.Value(value)),
					NullableExpressions<decimal>.NullValue
				);
			}

			var tempVariable = Expression.Variable(typeof(DateTime?));
			return Expression.Block(
				new[] {
					tempVariable
				},
				Expression.Assign(tempVariable, value),
				Expression.Condition(
					NullableExpressions<DateTime>.HasValue(tempVariable),
					CastFromDateTime(NullableExpressions<DateTime>.Value(tempVariable)),
					NullableExpressions<decimal>.NullValue
				)
			);
		}

		/// <summary>
		/// Each non-nullable source reuses the base decimal conversion and then lifts it to
		/// decimal?, so the numeric rules live in one place.
		/// </summary>
		public override Expression CastFromInt32(Expression value) {
			return Expression.Convert(
				base.CastFromInt32(value),
				NullableCasterType
			);
		}

		public override Expression CastFromInt64(Expression value) {
			return Expression.Convert(
				base.CastFromInt64(value),
				NullableCasterType
			);
		}

		/// <summary>
		/// The base would return a decimal input unchanged, so only the lift is needed.
		/// </summary>
		public override Expression CastFromDecimal(Expression value) {
			return Expression.Convert(
				value,
				NullableCasterType
			);
		}

		public override Expression CastFromDouble(Expression value) {
			return Expression.Convert(
				base.CastFromDouble(value),
				NullableCasterType
			);
		}

		public override Expression CastFromBoolean(Expression value) {
			return Expression.Convert(
				base.CastFromBoolean(value),
				NullableCasterType
			);
		}

		public override Expression CastFromDate(Expression value) {
			return Expression.Convert(
				base.CastFromDate(value),
				NullableCasterType
			);
		}

		public override Expression CastFromDateTime(Expression value) {
			return Expression.Convert(
				base.CastFromDateTime(value),
				NullableCasterType
			);
		}

		/// <summary>
		/// Text equal to StringCaster.NullString becomes null, and any other text goes through
		/// ConvertStringToDecimal and is lifted. Expression.Equal on strings uses the string
		/// equality operator, so equal content matches even in a different instance.
		/// </summary>
		public override Expression CastFromString(Expression value) {
			if (ExpressionFactory.IsVariableOrConstant(value)) {
				//Value IS a variable or constant:
				// value == StringCaster.NullString ? null : (decimal?)ConvertStringToDecimal(value)
				return Expression.Condition(
					Expression.Equal(
						value,
						StringCaster.NullString
					),
					NullableExpressions<decimal>.NullValue,
					Expression.Convert(
						Expressions.ConvertStringToDecimal(value),
						NullableCasterType
					)
				);
			}

			//Value is NOT a variable or constant:
			// var tempStringVar = value;
			// tempStringVar == StringCaster.NullString ? null : (decimal?)ConvertStringToDecimal(tempStringVar)
			var tempStringVariable = Expression.Variable(typeof(string));
			// Stores the string once, so the NullString test and the conversion read the same
			// evaluated value.
			return Expression.Block(
				new[] { tempStringVariable },
				Expression.Assign(tempStringVariable, value),
				Expression.Condition(
					Expression.Equal(
						tempStringVariable,
						StringCaster.NullString
					),
					NullableExpressions<decimal>.NullValue,
					Expression.Convert(
						Expressions.ConvertStringToDecimal(tempStringVariable),
						NullableCasterType
					)
				)
			);
		}
	}
}
