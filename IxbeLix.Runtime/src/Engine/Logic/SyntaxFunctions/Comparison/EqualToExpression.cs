/*
 * Compiles the language's equality operator into a LINQ expression node whose comparison is chosen
 * when the tree is reduced. Reduce looks at the operands' static types and picks one of several
 * comparisons: culture-aware string, ordinal string, object.Equals, or a decimal comparison. When
 * a type is too loose to decide, Reduce emits a call to IsObjectEqulivalent, which applies similar
 * rules to the boxed values at run time. The nested Expressions class caches reflection handles in
 * its static constructor and builds the call and string-comparison trees that Reduce returns.
 */
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.String;
using IxbeLix.Runtime.Engine.State;
using System.Linq.Expressions;
using System.Reflection;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison
{
	
	/// <summary>
	/// A custom extension node of type bool. Because CanReduce is true, the expression compiler
	/// calls Reduce before compiling, so this node never executes itself.
	/// </summary>
	internal class EqualToExpression : System.Linq.Expressions.Expression
	{
		private readonly System.Linq.Expressions.Expression _lhs;

		private readonly System.Linq.Expressions.Expression _rhs;

		public override bool CanReduce => true;

		public override ExpressionType NodeType => System.Linq.Expressions.ExpressionType.Extension;

		public override System.Type Type => typeof(bool);

		public EqualToExpression(System.Linq.Expressions.Expression lhs, System.Linq.Expressions.Expression rhs)
		{
			_lhs = lhs;
			_rhs = rhs;
		}


		/// <summary>
		/// Checks run in a fixed order and the first match wins, so reordering them changes
		/// results. An object-typed operand goes to the runtime helper before any string rule
		/// applies. Two strings use culture-aware comparison, while a string against a
		/// StateContainer uses ordinal comparison of the container's string form. For example, an
		/// int and a decimal match none of the early rules and reach the DecimalCaster steps; if
		/// neither step produces an expression, the runtime helper decides.
		/// </summary>
		public override System.Linq.Expressions.Expression Reduce()
		{
			System.Type lhsType = _lhs.Type;
			System.Type rhsType = _rhs.Type;
			TypeInfo lhsTypeInfo = lhsType.GetTypeInfo();
			TypeInfo rhsTypeInfo = rhsType.GetTypeInfo();
			if (lhsType == typeof(object) || rhsType == typeof(object))
			{
				return Expressions.IsObjectEqualivant(_lhs, _rhs);
			}
			if (lhsType == typeof(string) && rhsType == typeof(string))
			{
				return EqualToExpression.Expressions.StringsAreEquivalent(_lhs, _rhs, System.StringComparison.CurrentCulture);
			}
			if (lhsType == rhsType && !TypeUtils.IsIxbeLixPrimitive(lhsType))
			{
				return EqualToExpression.Expressions.ObjectEquals(_lhs, _rhs);
			}
			// If either side is an enum, both sides are converted to strings and compared
			// ordinally.
			if (lhsTypeInfo.IsEnum || rhsTypeInfo.IsEnum)
			{
				return EqualToExpression.Expressions.StringsAreEquivalent(_lhs.EnsureCastToString(), _rhs.EnsureCastToString(), System.StringComparison.Ordinal);
			}
			// Matched by full name because System.RuntimeType is not a public type; such operands
			// compare with object.Equals.
			if (string.Compare(lhsType.FullName, "System.RuntimeType", System.StringComparison.Ordinal) == 0 || string.Compare(rhsType.FullName, "System.RuntimeType", System.StringComparison.Ordinal) == 0)
			{
				return EqualToExpression.Expressions.ObjectEquals(_lhs, _rhs);
			}
			if (lhsType == typeof(string) && rhsType == typeof(StateContainer))
			{
				return EqualToExpression.Expressions.StringsAreEquivalent(_lhs, _rhs.EnsureCastToString(), System.StringComparison.Ordinal);
			}
			if (lhsType == typeof(StateContainer) && rhsType == typeof(string))
			{
				return EqualToExpression.Expressions.StringsAreEquivalent(_lhs.EnsureCastToString(), _rhs, System.StringComparison.Ordinal);
			}
			// A ready-made equivalence expression from DecimalCaster takes precedence. Only if
			// DecimalCaster declines are the operands cast for comparison and joined with
			// Expression.Equal.
			if (DecimalCaster.TryGetTryIsEquivalent(_lhs, _rhs, out var equivalentExpr))
			{
				return equivalentExpr;
			}
			if (DecimalCaster.TryGetCastedOperandsForComparison(_lhs, _rhs, out var castedLhs, out var castedRhs))
			{
				return System.Linq.Expressions.Expression.Equal(castedLhs, castedRhs);
			}
			return EqualToExpression.Expressions.IsObjectEqualivant(_lhs, _rhs);
		}

		/// <summary>
		/// Runtime counterpart of Reduce, called from the compiled tree with boxed operands. Null
		/// equals null, and null equals the empty string on either side. Enums compare by name
		/// against strings, and against any other value only when it has the same enum type. A
		/// remaining null side becomes decimal zero before the numeric checks. For example, with
		/// lhs null and rhs 0, lhs becomes 0m, and the DecimalCaster check or the decimal cast
		/// decides. object.Equals is the last resort.
		/// </summary>
		public static bool IsObjectEqulivalent(object lhs, object rhs)
		{
			bool lhsIsNull = lhs == null;
			bool rhsIsNull = rhs == null;
			if (lhsIsNull && rhsIsNull)
			{
				return true;
			}
			string lhsText = lhs as string;
			string rhsText = rhs as string;
			if (lhsText != null)
			{
				if (rhsIsNull && lhsText.Length == 0)
				{
					return true;
				}
				if (rhsText != null)
				{
					return string.Equals(lhsText, rhsText, System.StringComparison.CurrentCulture);
				}
				// A string against a StateContainer compares ordinally with the container's
				// ToString text. Any other non-string right side falls through to the enum and
				// numeric rules below.
				if (rhs is StateContainer)
				{
					return string.Equals(lhsText, rhs.ToString(), System.StringComparison.Ordinal);
				}
			}
			else if (rhsText != null)
			{
				if (lhsIsNull && rhsText.Length == 0)
				{
					return true;
				}
				if (lhs is StateContainer)
				{
					return string.Equals(lhs.ToString(), rhsText, System.StringComparison.Ordinal);
				}
			}
			if (lhs is System.Enum)
			{
				if (rhsText != null)
				{
					return string.Equals(lhs.ToString(), rhsText, System.StringComparison.Ordinal);
				}
				if (rhsIsNull)
				{
					return false;
				}
				// Two enums are equal only when they share the exact runtime type and Equals
				// agrees, so an enum against a number is false.
				return rhs.GetType() == lhs.GetType() && lhs.Equals(rhs);
			}
			if (rhs is System.Enum)
			{
				return lhsText != null && string.Equals(lhsText, rhs.ToString(), System.StringComparison.Ordinal);
			}
			// At most one side can still be null here, because the both-null case returned
			// earlier.
			if (lhsIsNull)
			{
				lhs = decimal.Zero;
			}
			else if (rhsIsNull)
			{
				rhs = decimal.Zero;
			}
			System.Type lhsType = lhs.GetType();
			System.Type rhsType = rhs.GetType();
			if (DecimalCaster.TryGetTryIsEqulivalentAtRuntime(lhsType, lhs, rhsType, rhs, out var isEquivalent))
			{
				return isEquivalent;
			}
			// Both casts must exist; if either type has no implicit cast to decimal, the values
			// fall through to object.Equals.
			if (ImplicitCaster.TryGetCastDelegate(lhsType, typeof(decimal), out var lhsCastDelegate) && ImplicitCaster.TryGetCastDelegate(rhsType, typeof(decimal), out var rhsCastDelegate))
			{
				return (decimal)lhsCastDelegate(lhs) == (decimal)rhsCastDelegate(rhs);
			}
			return object.Equals(lhs, rhs);
		}

		/// <summary>
		/// Holds the MethodInfo and PropertyInfo handles, filled once by the static constructor and
		/// shared by every node.
		/// </summary>
		public static class Expressions
		{
			private static readonly PropertyInfo _stringLengthPropertyInfo;

			private static readonly MethodInfo _stringEqualsMethodInfo;

			private static readonly MethodInfo _objectEqualsMethodInfo;

			private static readonly MethodInfo _isEquivalentMethodInfo;

			static Expressions()
			{
				System.Linq.Expressions.Expression<System.Func<string, int>> lengthAccessor = value => value.Length;
				// Takes the Length property from a lambda body rather than by name, unwrapping any
				// conversion node around the member access.
				_stringLengthPropertyInfo = (PropertyInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(lengthAccessor.Body)).Member;
				_stringEqualsMethodInfo = new System.Func<string, string, System.StringComparison, bool>(string.Equals).Method;
				_objectEqualsMethodInfo = new System.Func<object, object, bool>(object.Equals).Method;
				_isEquivalentMethodInfo = new System.Func<object, object, bool>(EqualToExpression.IsObjectEqulivalent).Method;
			}

			/// <summary>
			/// Stores each operand in a local so it is evaluated once, then treats null and empty
			/// as equal. If lhs is null, the result is whether rhs is null or empty, and the same
			/// holds with the sides swapped. Only two non-null strings reach string.Equals with the
			/// given comparison. So null against "" yields true, while "" against "a" goes to
			/// string.Equals and yields false.
			/// </summary>
			public static System.Linq.Expressions.Expression StringsAreEquivalent(System.Linq.Expressions.Expression lhsValue, System.Linq.Expressions.Expression rhsValue, System.StringComparison comparison)
			{
				LabelTarget returnTarget = System.Linq.Expressions.Expression.Label(typeof(bool));
				ParameterExpression lhsVariable = System.Linq.Expressions.Expression.Variable(typeof(string));
				ParameterExpression rhsVariable = System.Linq.Expressions.Expression.Variable(typeof(string));
				ConstantExpression nullString = System.Linq.Expressions.Expression.Constant(null, typeof(string));
				System.Linq.Expressions.Expression zero = Int32Caster.Zero;
				return System.Linq.Expressions.Expression.Block(new ParameterExpression[2] { lhsVariable, rhsVariable }, new System.Linq.Expressions.Expression[6]
				{
				System.Linq.Expressions.Expression.Assign(lhsVariable, lhsValue),
				System.Linq.Expressions.Expression.Assign(rhsVariable, rhsValue),
				System.Linq.Expressions.Expression.IfThen(System.Linq.Expressions.Expression.Equal(lhsVariable, nullString), System.Linq.Expressions.Expression.Return(returnTarget, System.Linq.Expressions.Expression.OrElse(System.Linq.Expressions.Expression.Equal(rhsVariable, nullString), System.Linq.Expressions.Expression.Equal(ExpressionFactory.Property(rhsVariable, _stringLengthPropertyInfo), zero)))),
				System.Linq.Expressions.Expression.IfThen(System.Linq.Expressions.Expression.Equal(rhsVariable, nullString), System.Linq.Expressions.Expression.Return(returnTarget, System.Linq.Expressions.Expression.OrElse(System.Linq.Expressions.Expression.Equal(lhsVariable, nullString), System.Linq.Expressions.Expression.Equal(ExpressionFactory.Property(lhsVariable, _stringLengthPropertyInfo), zero)))),
				System.Linq.Expressions.Expression.Return(returnTarget, ExpressionFactory.Call(_stringEqualsMethodInfo, new System.Linq.Expressions.Expression[3] { lhsVariable, rhsVariable, System.Linq.Expressions.Expression.Constant(comparison) })),
				System.Linq.Expressions.Expression.Label(returnTarget, Function.FalseExpression)
				});
			}

			/// <summary>
			/// Both operands are made object-typed to fit object.Equals(object, object), which
			/// compares by reference first and then with the left value's Equals.
			/// </summary>
			public static System.Linq.Expressions.Expression ObjectEquals(System.Linq.Expressions.Expression lhs, System.Linq.Expressions.Expression rhs)
			{
				return ExpressionFactory.Call(_objectEqualsMethodInfo, new System.Linq.Expressions.Expression[2] { BindingUtils.EnsureObjectResult(lhs), BindingUtils.EnsureObjectResult(rhs) });
			}

			/// <summary>
			/// Defers the whole decision to IsObjectEqulivalent at run time.
			/// </summary>
			public static System.Linq.Expressions.Expression IsObjectEqualivant(System.Linq.Expressions.Expression lhs, System.Linq.Expressions.Expression rhs)
			{
				return ExpressionFactory.Call(_isEquivalentMethodInfo, new System.Linq.Expressions.Expression[2] { BindingUtils.EnsureObjectResult(lhs), BindingUtils.EnsureObjectResult(rhs) });
			}
		}
	}
}
