/*
 * Binds dynamic script operations on numeric values. Reading "Class" yields "Decimal" only when
 * the runtime type is decimal. Any member assignment binds to an expression that throws.
 * Arithmetic and ordering operators go through MakeBinary, which picks which operand to convert
 * from the pair of TypeCodes and merges the two operands' restrictions into the rule. Equality is
 * handed to MetaObjectBase.BindBinary. Any exception raised while building a rule sends binding
 * back to the base class.
 */
using System;
using System.Dynamic;
using System.Linq.Expressions;
using System.Reflection;

using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Scripting {
	#region class DecimalMetaObject
	/// <summary>
	/// Encapsulates a interop numeric object as an 
	/// implementation of the <see cref="System.Dynamic.DynamicMetaObject"/> :
	/// <see href="http://msdn.microsoft.com/en-us/library/system.dynamic.dynamicmetaobject.aspx">DynamicMetaObject</see>.
	/// The DynamicMetaObject represents the meaning of a dynamic operation, without ever representing an actual object 
	/// or its specific value.  
	/// </summary>
	[Obfuscation]
	internal class DecimalMetaObject : InteropMetaObject {
		/// <summary>
		/// Constructs an instance of the DecimalMetaObject class.
		/// </summary>
		/// <param name="expr">expression</param>
		/// <param name="value">value</param>
		public DecimalMetaObject(Expression expr, Object value)
			: base(expr, value) {
		}
		#region BindGetMember
		/// <summary>
		/// Handles 'Class' getter member binding
		/// </summary>
		/// <param name="binder">binding context</param>
		public override DynamicMetaObject BindGetMember(GetMemberBinder binder) {
			Expression bodyExpression = null;
			if (binder.Name == "Class") {
				// Other numeric runtime types, such as int or double, fall through to the base
				// class for "Class" rather than reporting "Decimal".
				if (LimitType == typeof(decimal)) {
					bodyExpression = Expression.Constant("Decimal");
				}
				else {
					return base.BindGetMember(binder);
				}
			}
			else {
				return base.BindGetMember(binder);
			}
			return new DynamicMetaObject(bodyExpression, this.Restrictions);
		}
		#endregion
		#region BindSetMember

		/// <summary>
		/// Handles <see cref="Decimal"/> object member set binding.
		/// </summary>
		/// <param name="binder">binding context</param>
		/// <param name="value">object instance for assign members.</param>
		public override DynamicMetaObject BindSetMember(SetMemberBinder binder, DynamicMetaObject value) {
			// The exception object is built once, at bind time, as a constant. Every run of the
			// cached rule throws that same instance. EnsureObjectResult lets the throw stand where
			// an object-typed result is expected.
			return new DynamicMetaObject(Expression.Throw(
				Expression.Constant(EngineExceptionFactory.ValuesMemberIsNotASettablePropertyonDecimalObjects(binder.Name))).EnsureObjectResult(), Restrictions);
		}
		#endregion

		#region BindBinaryOperation

		/// <summary>
		/// Gets all operations that you can perform with this object
		/// </summary>
		/// <param name="binder">binding context</param>
		/// <param name="arg">actual object dynamic metadata</param>
		public override DynamicMetaObject BindBinaryOperation(BinaryOperationBinder binder, DynamicMetaObject arg)
		{
			// Any exception from the Make helpers, including the bare Exception that MakeBinary
			// throws for an unsupported type pair, is caught below, and binding falls back to the
			// base class.
			try
			{
				switch (binder.Operation)
				{
					// We support follow operation for numeric objects with other core objects.
					case ExpressionType.Add:
						return MakeAdd(arg);
					case ExpressionType.Subtract:
						return MakeSubtract(arg);
					case ExpressionType.Multiply:
						return MakeMultiply(arg);
					case ExpressionType.Divide:
						return MakeDivide(arg);
					case ExpressionType.Modulo:
						return MakeMod(arg);
					case ExpressionType.GreaterThan:
						return MakeGreater(arg);
					case ExpressionType.GreaterThanOrEqual:
						return MakeGreaterOrEqual(arg);
					case ExpressionType.LessThan:
						return MakeLess(arg);
					case ExpressionType.LessThanOrEqual:
						return MakeLessOrEqual(arg);
					// Equality skips MakeBinary, so mixed numeric types are not converted here.
					case ExpressionType.Equal:
						return MetaObjectBase.BindBinary(binder, this, arg);
					default:
						return base.BindBinaryOperation(binder, arg);
				}
			}
			catch (Exception) {
				return base.BindBinaryOperation(binder, arg);
			}
		}

		#endregion

		#region math operation

		#region add

		/// <summary>
		/// Adding a string on the right turns the operation into concatenation instead of
		/// arithmetic.
		/// </summary>
		private DynamicMetaObject MakeAdd(DynamicMetaObject rhs)
		{
			// String concatenation support for case Decimal added with a string value, e.g. x + "_";
			if (rhs.LimitType == typeof(string))
			{
				// The left value's ToString() is concatenated with the string, so 5 + "_" yields
				// "5_".
				var concatAst = ExpressionFactory.Call(
					typeof(string).GetMethod("Concat", new[] { typeof(string), typeof(string) }),
					ExpressionFactory.Call(BindingUtils.GetLimitExpression(this), typeof(object).GetMethod("ToString")),
					rhs.Expression);
				// The type restriction on the right operand means the rule is reused only while
				// that operand is again a string.
				var restrs = this.Restrictions.Merge(BindingUtils.GetTypeRestriction(rhs));
				return new DynamicMetaObject(concatAst, restrs);
			}

			// Every non-string right operand, including null, goes through the shared numeric
			// path.
			return MakeBinary(this, rhs, (l, r) => Expression.Add(l, r));
		}

		#endregion add

		#region subtract

		private DynamicMetaObject MakeSubtract(DynamicMetaObject rhs) {
			return MakeBinary(this, rhs, (l, r) => Expression.Subtract(l, r));
		}

		#endregion subtract

		#region multiply

		private DynamicMetaObject MakeMultiply(DynamicMetaObject rhs) {
			return MakeBinary(this, rhs, (l, r) => Expression.Multiply(l, r));
		}

		#endregion multiply

		#region divide

		private DynamicMetaObject MakeDivide(DynamicMetaObject rhs) {
			return MakeBinary(this, rhs, (l, r) => Expression.Divide(l, r));
		}

		#endregion divide

		#region mod

		private DynamicMetaObject MakeMod(DynamicMetaObject rhs) {
			return MakeBinary(this, rhs, (l, r) => Expression.Modulo(l, r));
		}

		#endregion mod

		#region less equal

		private DynamicMetaObject MakeLessOrEqual(DynamicMetaObject rhs) {
			return MakeBinary(this, rhs, (l, r) => Expression.LessThanOrEqual(l, r));
		}

		#endregion less equal

		#region less

		private DynamicMetaObject MakeLess(DynamicMetaObject rhs) {
			return MakeBinary(this, rhs, (l, r) => Expression.LessThan(l, r));
		}

		#endregion less

		#region greater equal

		private DynamicMetaObject MakeGreaterOrEqual(DynamicMetaObject rhs) {
			return MakeBinary(this, rhs, (l, r) => Expression.GreaterThanOrEqual(l, r));
		}

		#endregion greater equal

		#region greater

		private DynamicMetaObject MakeGreater(DynamicMetaObject rhs) {
			return MakeBinary(this, rhs, (l, r) => Expression.GreaterThan(l, r));
		}
		#endregion

		#region MakeBinary
		/// <summary>
		/// Takes the operator as a delegate, so one set of type rules serves all nine arithmetic
		/// and comparison operators. Comparisons yield bool; arithmetic yields the type both
		/// operands were brought to.
		/// </summary>
		DynamicMetaObject MakeBinary(DynamicMetaObject lhs, DynamicMetaObject rhs, Func<Expression, Expression, Expression> exprMaker) {
			Expression bodyExpression = null;

			var l = Type.GetTypeCode(lhs.LimitType);
			var r = Type.GetTypeCode(rhs.LimitType);
			// Same TypeCode on both sides, such as two Int32 values, means no conversion is
			// needed, and the operator is applied to the two limit expressions directly.
			if (l == r) {
				bodyExpression = exprMaker(BindingUtils.GetLimitExpression(lhs), BindingUtils.GetLimitExpression(rhs));
			}
			else {
				// A null right operand of a different type yields a default object value instead
				// of an exception.
				if (rhs.IsNullValue()) {
					bodyExpression = new DefaultValueExpression(typeof(object));
				}
				else {
					switch (l) {
						// A decimal on the left pulls the right operand to decimal: decimal 2.5 +
						// int 3 casts 3 to decimal and adds two decimals.
						case TypeCode.Decimal:
							switch (r) {					
								case TypeCode.Int16:
								case TypeCode.UInt16:
								case TypeCode.Int32:
								case TypeCode.UInt32:
								case TypeCode.Int64:
								case TypeCode.UInt64:
									bodyExpression = exprMaker(BindingUtils.GetLimitExpression(lhs), rhs.Expression.EnsureCastTo(lhs.LimitType));
									break;
								case TypeCode.Single:
								case TypeCode.Double:
									bodyExpression = exprMaker(BindingUtils.GetLimitExpression(lhs), rhs.Expression.EnsureCastTo(lhs.LimitType));
									break;
								// TypeCode.Empty is what GetTypeCode returns for a null type. It
								// gets the same default object result as a null operand.
								case TypeCode.Empty: {
										bodyExpression = new DefaultValueExpression(typeof(object));
										break;
									}
								// Any other right type is rejected here. The catch in
								// BindBinaryOperation then hands the operation to the base class.
								default: {
										throw (new Exception());
									}
							}
							break;
						// A double on the left converts integer and single right operands to
						// double. A decimal on the right instead converts the left side to
						// decimal, so double 1.5 > decimal 2 compares as decimals.
						case TypeCode.Double:
							switch (r) {
								case TypeCode.Int16:
								case TypeCode.UInt16:
								case TypeCode.Int32:
								case TypeCode.UInt32:
								case TypeCode.Int64:
								case TypeCode.UInt64:
									bodyExpression = exprMaker(BindingUtils.GetLimitExpression(lhs), rhs.Expression.EnsureCastTo(lhs.LimitType));
									break;
								case TypeCode.Single:
									bodyExpression = exprMaker(BindingUtils.GetLimitExpression(lhs), rhs.Expression.EnsureCastTo(lhs.LimitType));
									break;
								case TypeCode.Decimal:
									bodyExpression = exprMaker(lhs.Expression.EnsureCastTo(rhs.LimitType), BindingUtils.GetLimitExpression(rhs));
									break;
								case TypeCode.Empty: {
										bodyExpression = new DefaultValueExpression(typeof(object));
										break;
									}
								default: {
										throw (new Exception());
									}
							}
							break;
						// A single on the left is widened to double or decimal when the right side
						// is one of those; integers on the right are cast to single.
						case TypeCode.Single:
							switch (r) {
								case TypeCode.Int16:
								case TypeCode.UInt16:
								case TypeCode.Int32:
								case TypeCode.UInt32:
								case TypeCode.Int64:
								case TypeCode.UInt64:
									bodyExpression = exprMaker(BindingUtils.GetLimitExpression(lhs), rhs.Expression.EnsureCastTo(lhs.LimitType));
									break;
								case TypeCode.Double:
								case TypeCode.Decimal:
									bodyExpression = exprMaker(lhs.Expression.EnsureCastTo(rhs.LimitType), BindingUtils.GetLimitExpression(rhs));
									break;
								case TypeCode.Empty: {
										bodyExpression = new DefaultValueExpression(typeof(object));
										break;
									}
								default: {
										throw (new Exception());
									}
							}
							break;
						default:
							break;

					}
				}
			}

			// The rule's test merges this object's restrictions with those of the right operand.
			var mergedRestrictions = this.Restrictions.Merge(rhs.Restrictions);
			// If the actual object is not null, we need to merge type restrictions
			if (rhs.IsNullValue() == false)
			{
				// A null right operand has no runtime type to test, so only non-null operands add
				// a type restriction. This keeps, for example, an int rule from being reused for a
				// double.
				mergedRestrictions = mergedRestrictions.Merge(BindingUtils.GetTypeRestriction(rhs));
			}

			return new DynamicMetaObject(bodyExpression, mergedRestrictions);
		}
		#endregion

		#endregion math operation
	} 
		#endregion
}
