/*
 * Converts values of other engine types to decimal, both as expression trees for compiled code
 * and, for string, double, float and their nullable forms, as direct tries at runtime. The static
 * constructor fills _tryCasts with one TryCaster per such source type; each wraps one public
 * TryCast method both as an expression builder and as a compiled delegate that takes a boxed
 * value. The CastFrom overrides emit plain conversions and map a missing nullable value to Zero.
 * TryGetTryIsEquivalent and its runtime twin look up _tryCasts so that a side which cannot become
 * a decimal makes the comparison false.
 */
namespace IxbeLix.Runtime.Engine.ImplicitCasting {
	#region Using Directives

	using IxbeLix.Runtime.Engine.Compiler;
	using IxbeLix.Runtime.Engine.Logic;
	using System;
  using System.Linq.Expressions;
	using System.Reflection;
	using System.Collections.Generic;
	#endregion Using Directives
	internal class DecimalCaster : ImplicitCaster {
		#region TryCaster Implementation

		/// <summary>
		/// Pairs one TryCast method with its source type: TryCastExpression inlines a call to it
		/// into a larger tree, and TryCast is the same call compiled for boxed values.
		/// </summary>
		private sealed class TryCaster {
			#region Constructors

			public TryCaster(MethodInfo methodInfo, Type sourceType) {
				// The builder only wraps the call; the caller supplies the input expression and a
				// decimal variable that receives the out result, as TryGetTryIsEquivalent does.
				TryCastExpression = (value, castedValue) => ExpressionFactory.Call(methodInfo, value, castedValue);
				var objValue = Expression.Parameter(typeof(object));
				// A by-ref decimal parameter lets the compiled lambda match TryCastDelegate's out
				// parameter.
				var decimalValue = Expression.Parameter(typeof(decimal).MakeByRefType());
				// The object argument is converted to sourceType before the call, so a boxed
				// double reaches TryCastDouble as a double, and a null object reaches
				// TryCastString or the nullable methods as null.
				TryCast = (TryCastDelegate)Expression.Lambda(typeof(TryCastDelegate), TryCastExpression(Expression.Convert(objValue, sourceType), decimalValue), objValue, decimalValue).Compile();
			}

			#endregion Constructors
			#region Fields

			public readonly Func<Expression, Expression, Expression> TryCastExpression;
			public readonly TryCastDelegate TryCast;

			#endregion Fields
		}

		#endregion TryCaster Implementation
		#region Delegates

		/// <summary>
		/// Shape of the compiled TryCaster.TryCast: the value arrives as object, so the runtime
		/// comparison needs no static type.
		/// </summary>
		private delegate bool TryCastDelegate(object value, out decimal castedValue);

		#region TryCastExpressionDelegate

		/// <summary>
		/// Used only in the static constructor, to select each typed TryCast method and take its
		/// MethodInfo.
		/// </summary>
		private delegate bool TryCastDelegate<T>(T candidate, out decimal value);

		#endregion TryCastExpressionDelegate

		#endregion Delegates
		/// <summary>
		/// Builds all shared static state once; _tryCasts is filled last because each TryCaster
		/// needs the MethodInfo fields set just before it.
		/// </summary>
		static DecimalCaster() {
			CasterType = typeof(decimal);
			Zero = Expression.Constant(decimal.Zero);
			One = Expression.Constant(decimal.One);
			// The range limits are taken from decimal's bounds after rounding to double and float.
			// Values at or beyond them would throw in the decimal constructor, so the TryCast methods
			// reject them first.
			_minDoubleValue = System.Convert.ToDouble(decimal.MinValue);
			_maxDoubleValue = System.Convert.ToDouble(decimal.MaxValue);
			_minFloatValue = System.Convert.ToSingle(decimal.MinValue);
			_maxFloatValue = System.Convert.ToSingle(decimal.MaxValue);

			// Creating a delegate and reading its Method yields the MethodInfo without looking the
			// method up by a name string.
			_tryCastStringMethodInfo = new TryCastDelegate<string>(TryCastString).Method;
			_tryCastDoubleMethodInfo = new TryCastDelegate<double>(TryCastDouble).Method;
			_tryCastFloatMethodInfo = new TryCastDelegate<float>(TryCastFloat).Method;
			_tryCastNullableDoubleMethodInfo = new TryCastDelegate<double?>(TryCastNullableDouble).Method;
			_tryCastNullableFloatMethodInfo = new TryCastDelegate<float?>(TryCastNullableFloat).Method;

			// Only these five source types get try-cast handling; the TryGet methods return false
			// when neither side has one of them.
			_tryCasts = new Dictionary<Type, TryCaster>();
			_tryCasts[typeof(string)] = new TryCaster(_tryCastStringMethodInfo, typeof(string));
			_tryCasts[typeof(double)] = new TryCaster(_tryCastDoubleMethodInfo, typeof(double));
			_tryCasts[typeof(float)] = new TryCaster(_tryCastFloatMethodInfo, typeof(float));
			_tryCasts[typeof(double?)] = new TryCaster(_tryCastNullableDoubleMethodInfo, typeof(double?));
			_tryCasts[typeof(float?)] = new TryCaster(_tryCastNullableFloatMethodInfo, typeof(float?));
		}

    public DecimalCaster(int casterIndex) : base(casterIndex) {
    }
    #region Fields
    public static readonly Type CasterType;
		public static readonly ConstantExpression Zero;
		public static readonly ConstantExpression One;

		private static readonly double _minDoubleValue;
		private static readonly double _maxDoubleValue;
		private static readonly float _minFloatValue;
		private static readonly float _maxFloatValue;
		/// <summary>
		/// Keyed by exact Type, so a string-typed expression matches but an object-typed one
		/// holding a string does not.
		/// </summary>
		private static readonly Dictionary<Type, TryCaster> _tryCasts;
		private static readonly MethodInfo _tryCastStringMethodInfo;
		private static readonly MethodInfo _tryCastDoubleMethodInfo;
		private static readonly MethodInfo _tryCastFloatMethodInfo;
		private static readonly MethodInfo _tryCastNullableDoubleMethodInfo;
		private static readonly MethodInfo _tryCastNullableFloatMethodInfo;
    #endregion Fields

    /// <summary>
    /// Tries empty text, then decimal, boolean and date-time readings in that order, and the first
    /// that succeeds wins. Null, empty or whitespace text gives 0 and true. The decimal parse sees
    /// the untrimmed text; the boolean and date-time parses see it trimmed. Example: text that
    /// parses as true yields 1.
    /// </summary>
    public static bool TryCastString(string stringValue, out decimal decimalValue) {
			if (string.IsNullOrWhiteSpace(stringValue)) {
				decimalValue = new decimal();
				return true;
			}

			if (TryParseDecimal(stringValue, out decimalValue)) {
				return true;
			}

			// Trimming happens only after the decimal parse has failed, so the later parses see
			// text without surrounding whitespace.
			stringValue = stringValue.Trim();
			if (TryParseBool(stringValue, out var booleanValue)) {
				decimalValue = booleanValue ? decimal.One : decimal.Zero;
				return true;
			}

			if (TryParseDateTime(stringValue, out var dateTimeValue)) {
				decimalValue = CastDateTimeToDecimal(dateTimeValue);
				return true;
			}

			// On failure the out value is still set, to 0.
			decimalValue = new decimal();
			return false;
		}

		/// <summary>
		/// Example: 1.5 gives 1.5 and true; NaN, either infinity, or a value at or beyond the
		/// rounded bounds gives 0 and false.
		/// </summary>
		public static bool TryCastDouble(double doubleValue, out decimal decimalValue) {
			// NaN needs its own test because every comparison with NaN is false, so the range test
			// alone would let it through.
			if (double.IsNaN(doubleValue) || double.IsInfinity(doubleValue) || doubleValue >= _maxDoubleValue || doubleValue <= _minDoubleValue) {
				decimalValue = new decimal();
				return false;
			}

			decimalValue = new decimal(doubleValue);
			return true;
		}

		/// <summary>
		/// Same rules as TryCastDouble, with the bounds rounded to float precision.
		/// </summary>
		public static bool TryCastFloat(float floatValue, out decimal decimalValue) {
			if (float.IsNaN(floatValue) || float.IsInfinity(floatValue) || floatValue >= _maxFloatValue || floatValue <= _minFloatValue) {
				decimalValue = new decimal();
				return false;
			}

			decimalValue = new decimal(floatValue);
			return true;
		}

		public static bool TryCastNullableDouble(double? doubleValue, out decimal decimalValue) {
			// A missing value counts as a successful cast to 0, so in the equivalence checks a
			// null double? equals a decimal 0.
			if (doubleValue == null) {
				decimalValue = new decimal();
				return true;
			}

			var parsedDoubleValue = doubleValue.Value;
			if (double.IsNaN(parsedDoubleValue) || double.IsInfinity(parsedDoubleValue) || parsedDoubleValue >= _maxDoubleValue || parsedDoubleValue <= _minDoubleValue) {
				decimalValue = new decimal();
				return false;
			}

			decimalValue = new decimal(parsedDoubleValue);
			return true;
		}

		/// <summary>
		/// Nullable form of TryCastFloat: null gives 0 and true; otherwise the float rules apply.
		/// </summary>
		public static bool TryCastNullableFloat(float? floatValue, out decimal decimalValue) {
			if (floatValue == null) {
				decimalValue = new decimal();
				return true;
			}

			var parsedFloatValue = floatValue.Value;
			if (float.IsNaN(parsedFloatValue) || float.IsInfinity(parsedFloatValue) || parsedFloatValue >= _maxFloatValue || parsedFloatValue <= _minFloatValue) {
				decimalValue = new decimal();
				return false;
			}

			decimalValue = new decimal(parsedFloatValue);
			return true;
		}

		/// <summary>
		/// Decimal has no null, so this caster reports zero, the same value the nullable CastFrom
		/// methods below produce for a missing input.
		/// </summary>
		public override object Null {
			get {
				return 0M;
			}
		}

		public override Type Type {
			get {
				return CasterType;
			}
		}

		/// <summary>
		/// A missing value becomes Zero, and a present one gets a plain decimal conversion, which
		/// every long value fits.
		/// </summary>
		public override Expression CastFromNullableInt64(Expression value) {
			// A variable or constant can be read twice with the same result and no side effects,
			// so it feeds HasValue and Value directly.
			if (ExpressionFactory.IsVariableOrConstant(value)) {
				return Expression.Condition(
					NullableExpressions<long>.HasValue(value),
					Expression.Convert(
						NullableExpressions<long>.Value(value),
						CasterType
					),
					Zero
				);
			}

			// Any other expression is stored once in a temporary, so it is evaluated a single time
			// even if it has side effects.
			var tempVariable = Expression.Variable(typeof(long?));
			return Expression.Block(
				new[] { tempVariable },
				Expression.Assign(tempVariable, value),
				Expression.Condition(
					NullableExpressions<long>.HasValue(tempVariable),
					Expression.Convert(
						NullableExpressions<long>.Value(tempVariable),
						CasterType
					),
					Zero
				)
			);
		}

		/// <summary>
		/// Unwraps the nullable and maps a missing value to Zero, with the same single-evaluation
		/// pattern as CastFromNullableInt64.
		/// </summary>
		public override Expression CastFromNullableDecimal(Expression value) {
			if (ExpressionFactory.IsVariableOrConstant(value)) {
				return Expression.Condition(
					NullableExpressions<decimal>.HasValue(value),
					NullableExpressions<decimal>.Value(value),
					Zero
				);
			}

			var tempVariable = Expression.Variable(typeof(decimal?));
			return Expression.Block(
				new[] { tempVariable },
				Expression.Assign(tempVariable, value),
				Expression.Condition(
					NullableExpressions<decimal>.HasValue(tempVariable),
					NullableExpressions<decimal>.Value(tempVariable),
					Zero
				)
			);
		}

		/// <summary>
		/// Nested conditions: a missing value or false gives Zero, and true gives One.
		/// </summary>
		public override Expression CastFromNullableBoolean(Expression value) {
			if (ExpressionFactory.IsVariableOrConstant(value)) {
				return Expression.Condition(
					NullableExpressions<bool>.HasValue(value),
					Expression.Condition(
						NullableExpressions<bool>.Value(value),
						One,
						Zero
					),
					Zero
				);
			}

			var tempVariable = Expression.Variable(typeof(bool?));
			return Expression.Block(
				new[] { tempVariable },
				Expression.Assign(tempVariable, value),
				Expression.Condition(
					NullableExpressions<bool>.HasValue(tempVariable),
					Expression.Condition(
						NullableExpressions<bool>.Value(tempVariable),
						One,
						Zero
					),
					Zero
				)
			);
		}

		/// <summary>
		/// A missing date becomes Zero; a present one goes through
		/// Expressions.ConvertDateToDecimal.
		/// </summary>
		public override Expression CastFromNullableDate(Expression value) {
			if (ExpressionFactory.IsVariableOrConstant(value)) {
				return Expression.Condition(
					NullableExpressions<Date>.HasValue(value),
					Expressions.ConvertDateToDecimal(NullableExpressions<Date>.Value(value)),
					Zero
				);
			}

			var tempVariable = Expression.Variable(typeof(Date?));
			return Expression.Block(
				new[] { tempVariable },
				Expression.Assign(tempVariable, value),
				Expression.Condition(
					NullableExpressions<Date>.HasValue(tempVariable),
					Expressions.ConvertDateToDecimal(NullableExpressions<Date>.Value(tempVariable)),
					Zero
				)
			);
		}

		public override Expression CastFromNullableDateTime(Expression value) {
			if (ExpressionFactory.IsVariableOrConstant(value)) {
				return Expression.Condition(
					NullableExpressions<DateTime>.HasValue(value),
					Expressions.ConvertDateTimeToDecimal(NullableExpressions<DateTime>.Value(value)),
					Zero
				);
			}

			var tempVariable = Expression.Variable(typeof(DateTime?));
			return Expression.Block(
				new[] { tempVariable },
				Expression.Assign(tempVariable, value),
				Expression.Condition(
					NullableExpressions<DateTime>.HasValue(tempVariable),
					Expressions.ConvertDateTimeToDecimal(NullableExpressions<DateTime>.Value(tempVariable)),
					Zero
				)
			);
		}

		/// <summary>
		/// Every int fits in decimal, so the plain conversion cannot overflow.
		/// </summary>
		public override Expression CastFromInt32(Expression value) {
			return Expression.Convert(value, CasterType);
		}

		public override Expression CastFromInt64(Expression value) {
			return Expression.Convert(value, CasterType);
		}

		/// <summary>
		/// The input is already decimal, so it is returned as is, with no conversion node.
		/// </summary>
		public override Expression CastFromDecimal(Expression value) {
			return value;
		}

		public override Expression CastFromDouble(Expression value) {
			return Expressions.ConvertDoubleToDecimal(value);
		}

		/// <summary>
		/// true maps to One and false to Zero, matching how TryCastString reads boolean text.
		/// </summary>
		public override Expression CastFromBoolean(Expression value) {
			return Expression.Condition(value, One, Zero);
		}

		public override Expression CastFromDate(Expression value) {
			return Expressions.ConvertDateToDecimal(value);
		}

		public override Expression CastFromDateTime(Expression value) {
			return Expressions.ConvertDateTimeToDecimal(value);
		}

		public override Expression CastFromString(Expression value) {
			return Expressions.ConvertStringToDecimal(value);
		}

		/// <summary>
		/// Both operands must cast. If only the left one succeeds, both outs are still reset to
		/// null, so a half-cast pair is never returned.
		/// </summary>
		public static bool TryGetCastedOperandsForComparison(Expression lhs, Expression rhs, out Expression castedLhs, out Expression castedRhs) {
			if (TryGetCastExpression(lhs, CasterType, out castedLhs) && TryGetCastExpression(rhs, CasterType, out castedRhs)) {
				return true;
			}

			castedLhs = null;
			castedRhs = null;
			return false;
		}

		/// <summary>
		/// Builds lhs == rhs as a decimal comparison when at least one side's static type is in
		/// _tryCasts. That side is try-cast, and a failed try makes the result false; the other
		/// side goes through EnsureCastToDecimal. Example: a double NaN against a decimal 0 fails
		/// TryCastDouble, so the expression yields false. With neither side registered, this
		/// returns false and a null expression.
		/// </summary>
		public static bool TryGetTryIsEquivalent(Expression lhs, Expression rhs, out Expression tryEquality) {
			if (_tryCasts.TryGetValue(lhs.Type, out var lhsTryCast)) {
				var lhsDecimal = Expression.Variable(lhs.Type);
				var lhsDecimalValue = Expression.Variable(typeof(decimal));
				var rhsDecimalValue = Expression.Variable(typeof(decimal));

				if (_tryCasts.TryGetValue(rhs.Type, out var rhsTryCast)) {
					//Both lhs and rhs types have a specialized decimal TryCast:
					// (TryCastLhs(lhsDecimal, lhsDecimalValue) && TryCastRhs(rhsDecimal, rhsDecimalValue) && lhsDecimalValue == rhsDecimalValue) ? true : false
					var rhsDecimal = Expression.Variable(rhs.Type);
					// Both operands are assigned to block variables first, left before right, so
					// each is evaluated once and in source order; AndAlso then skips the right
					// try-cast when the left one fails.
					tryEquality = Expression.Block(
						new[] { lhsDecimal, lhsDecimalValue, rhsDecimal, rhsDecimalValue },
						Expression.Assign(lhsDecimal, lhs),
						Expression.Assign(rhsDecimal, rhs),
						Expression.Condition(
							Expression.AndAlso(lhsTryCast.TryCastExpression(lhsDecimal, lhsDecimalValue), rhsTryCast.TryCastExpression(rhsDecimal, rhsDecimalValue)),
							Expression.Equal(lhsDecimalValue, rhsDecimalValue),
							Function.FalseExpression
						)
					);
				} else {
					//Only lhs type has a specialized decimal TryCast:
					// (TryCastLhs(lhsDecimal, lhsDecimalValue) && lhsDecimalValue.Equals(rhsDecimalValue)) ? true : false
					tryEquality = Expression.Block(
						new[] { lhsDecimal, lhsDecimalValue, rhsDecimalValue },
						Expression.Assign(lhsDecimal, lhs),
						Expression.Assign(rhsDecimalValue, rhs.EnsureCastToDecimal()),
						Expression.Condition(
							lhsTryCast.TryCastExpression(lhsDecimal, lhsDecimalValue),
							Expression.Equal(lhsDecimalValue, rhsDecimalValue),
							Function.FalseExpression
						)
					);
				}

				return true;
			}

			// The left side is cast and assigned before the right one is stored, which keeps
			// left-to-right evaluation order.
			if (_tryCasts.TryGetValue(rhs.Type, out var tryCaster)) {
				//Only rhs type has a specialized decimal TryCast:
				// (TryCastRhs(rhsDecimal, rhsDecimalValue) && lhsDecimalValue.Equals(rhsDecimalValue)) ? true : false
				var lhsDecimalValue = Expression.Variable(typeof(decimal));
				var rhsDecimal = Expression.Variable(rhs.Type);
				var rhsDecimalValue = Expression.Variable(typeof(decimal));
				tryEquality = Expression.Block(
					new[] { lhsDecimalValue, rhsDecimal, rhsDecimalValue },
					Expression.Assign(lhsDecimalValue, lhs.EnsureCastToDecimal()),
					Expression.Assign(rhsDecimal, rhs),
					Expression.Condition(
						tryCaster.TryCastExpression(rhsDecimal, rhsDecimalValue),
						Expression.Equal(lhsDecimalValue, rhsDecimalValue),
						Function.FalseExpression
					)
				);

				return true;
			}

			tryEquality = null;
			return false;
		}

		/// <summary>
		/// Runtime form of TryGetTryIsEquivalent for boxed operands, choosing among the same three
		/// cases by the given types. The return value only says whether a try-cast applied, and the
		/// comparison result goes to isEqual. decimal.Equals compares numeric value, so 1.0 and 1
		/// count as equal.
		/// </summary>
		public static bool TryGetTryIsEqulivalentAtRuntime(Type lhsType, object lhs, Type rhsType, object rhs, out bool isEqual) {
			if (_tryCasts.TryGetValue(lhsType, out var lhsTryCast)) {
				if (_tryCasts.TryGetValue(rhsType, out var rhsTryCast)) {
					isEqual = lhsTryCast.TryCast(lhs, out var lhsValue) && rhsTryCast.TryCast(rhs, out var rhsValue) && lhsValue.Equals(rhsValue);
				} else {
					// The unregistered side goes through ConvertNonNull and is then unboxed to
					// decimal.
					isEqual = lhsTryCast.TryCast(lhs, out var lhsValue) && lhsValue.Equals((decimal)ConvertNonNull(rhs, typeof(decimal)));
				}

				return true;
			}

			if (_tryCasts.TryGetValue(rhsType, out var tryCaster)) {
				isEqual = tryCaster.TryCast(rhs, out var rhsValue) && ((decimal)ConvertNonNull(lhs, typeof(decimal))).Equals(rhsValue);
				return true;
			}

			isEqual = false;
			return false;
		}
	}
}
