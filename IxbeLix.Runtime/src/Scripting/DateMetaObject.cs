using System;
using System.Dynamic;
using System.Linq.Expressions;

using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Scripting
{
	#region class DateMetaObject
	/// <summary>
	/// Encapsulates the <see cref="System.DateTime"/> as an 
	/// implementation of the <see cref="System.Dynamic.DynamicMetaObject"/> :
	/// <see href="http://msdn.microsoft.com/en-us/library/system.dynamic.dynamicmetaobject.aspx">DynamicMetaObject</see>.
	/// The DynamicMetaObject represents the meaning of a dynamic operation, without ever representing an actual object 
	/// or its specific value.  
	/// </summary>
	internal class DateMetaObject : InteropMetaObject
	{
		#region ctor
		/// <summary>
		/// Constructs an instance of the DateMetaObject class.
		/// </summary>
		public DateMetaObject(Expression expr, DateTime value)
			: base(expr, value)
		{
		}
		#endregion

		#region BindGetMember
		/// <summary>
		/// Handles 'Class' getter member binding
		/// </summary>
		/// <param name="binder">binding context</param>
		public override DynamicMetaObject BindGetMember(GetMemberBinder binder)
		{
			// Only "Class" is answered here. Every other member read is bound by the base class.
			Expression bodyExpression = null;
			if (binder.Name == "Class")
			{
				bodyExpression = Expression.Constant("Date");
			}
			else
			{
				return base.BindGetMember(binder);
			}
			return new DynamicMetaObject(bodyExpression, this.Restrictions);
		}
		#endregion

		#region BindSetMember
		/// <summary>
		/// Handles <see cref="DateTime"/> object member set binding.
		/// </summary>
		/// <param name="binder">binding context</param>
		/// <param name="value">value to be set</param>
		public override DynamicMetaObject BindSetMember(SetMemberBinder binder, DynamicMetaObject value)
		{
			// Every member assignment on a date binds to a throw. EnsureObjectResult gives the
			// expression an object type so that it can serve as the call site result.
			return new DynamicMetaObject(Expression.Throw(
				Expression.Constant(EngineExceptionFactory.ValueMemberIsNotACallablePropertyOnDateObjects(binder.Name))).EnsureObjectResult(), 
				Restrictions);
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
			// The rule must be rebound whenever either operand's own restrictions fail.
			var restrictions = Restrictions.Merge(arg.Restrictions);
			// If the actual object is not null, we need to merge type restrictions
			if (TypeHelpers.IsNullValue(arg) == false)
			{
				// A null argument has no runtime type to test, so a type restriction is added only
				// for non-null values.
				restrictions = restrictions.Merge(BindingUtils.GetTypeRestriction(arg));
			}
			Expression bodyExpression = null;
			switch (binder.Operation)
			{
				// We support the following operations for date objects with other core objects.
				case ExpressionType.GreaterThan:
					// Both sides of every ordering comparison are converted to decimal, so a date
					// can be compared with a numeric value as well as with another date.
					bodyExpression = Expression.GreaterThan(CastImplicitlyToNumeric(Expression), CastImplicitlyToNumeric(arg.Expression));
					break;
				case ExpressionType.GreaterThanOrEqual:
					bodyExpression = Expression.GreaterThanOrEqual(CastImplicitlyToNumeric(Expression), CastImplicitlyToNumeric(arg.Expression));
					break;
				case ExpressionType.LessThan:
					bodyExpression = Expression.LessThan(CastImplicitlyToNumeric(Expression), CastImplicitlyToNumeric(arg.Expression));
					break;
				case ExpressionType.LessThanOrEqual:
					bodyExpression = Expression.LessThanOrEqual(CastImplicitlyToNumeric(Expression), CastImplicitlyToNumeric(arg.Expression));
					break;
				case ExpressionType.Equal:
					// Equality goes to the shared binder and does not convert the operands to
					// numbers.
					return MetaObjectBase.BindBinary(binder, this, arg);
				default:
					// Arithmetic and all other operators fall back to the base binding.
					return base.BindBinaryOperation(binder, arg);
			}
			return new DynamicMetaObject(bodyExpression, restrictions);
		}
		#endregion

		#region CastImplicitlyToNumeric
		/// <summary>
		/// Converts <see cref="DateTime"/> to <see cref="decimal"/>.
		/// </summary>
		/// <param name="operand">operand</param>
		protected override Expression CastImplicitlyToNumeric(Expression operand)
		{
			// Dates take part in comparisons only after this conversion to decimal.
			return operand.EnsureCastToDecimal();
		}
		#endregion
	}
	#endregion
}
