/*
 * Exposes the public fields and properties of a wrapped object, by position or by name, through
 * the dynamic language runtime. Each indexer call goes through a static call site that invokes a
 * pseudo-method such as "GetByName" on this accessor. Because the accessor provides its own
 * meta-object, the binder asks _MetaObject to bind the call, and _MetaObject compiles a direct
 * member read or assignment on the wrapped object's runtime type. Each bound rule is guarded by
 * that type and by the exact index or name, so later calls with the same type and key reuse the
 * cached rule.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Dynamic;
using System.Runtime.CompilerServices;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using Microsoft.CSharp.RuntimeBinder;
using IxbeLix.Runtime.Engine.Logic;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;

namespace IxbeLix.Runtime.Engine.Data
{
	internal sealed class ObjectValueAccessor : ValueAccessor, IDynamicMetaObjectProvider
	{
		#region MethodBinders

		/// <summary>
		/// Each holder keeps one call site, created on first use and shared by every accessor
		/// instance; the rules cached in it are told apart only by their restrictions.
		/// </summary>
		private static class _GetByNameBinder
		{
			public static CallSite<Func<CallSite, object, string, object>> _Accessor;
		}

		private static class _SetByNameBinder
		{
			public static CallSite<Action<CallSite, object, string, object>> _Accessor;
		}

		private static class _GetByIndexBinder
		{
			public static CallSite<Func<CallSite, object, int, object>> _Accessor;
		}

		private static class _SetByIndexBinder
		{
			public static CallSite<Action<CallSite, object, int, object>> _Accessor;
		}

		#endregion

		#region Class _MetaObject

		private class _MetaObject : DynamicMetaObject
		{
			#region Constructors

			public _MetaObject(ObjectValueAccessor accessor, Expression expr)
				: base(expr, BindingUtils.GetTypeRestriction(expr, typeof(ObjectValueAccessor), accessor), accessor)
			{
			}

			#endregion

			#region DynamicMetaObject Members

			/// <summary>
			/// Only the four pseudo-method names are bound here; any other name goes to the base
			/// implementation, which hands it back to the binder's fallback.
			/// </summary>
			public override DynamicMetaObject BindInvokeMember(InvokeMemberBinder binder, DynamicMetaObject[] args)
			{
				switch (binder.Name)
				{
					case "GetByIndex":
						return BindGetByIndex(args);

					case "GetByName":
						return BindGetByName(args);

					case "SetByIndex":
						return BindSetByIndex(args);

					case "SetByName":
						return BindSetByName(args);

					default:
						return base.BindInvokeMember(binder, args);
				}
			}

			#region Private Helpers

			private DynamicMetaObject BindGetByIndex(DynamicMetaObject[] args)
			{
				// The index is read from the argument's value at bind time and fixed into the rule
				// by the restriction below, so a later call with another index does not match and
				// binds again.
				var index = (int)args[0].Value;

				var target = ((ObjectValueAccessor)Value).Value;
				var member = TypeUtils.GetMember(target.GetType(), index);

				// Builds an expression that reads the accessor's public Value property from the
				// bound receiver; the lookup by the literal name "Value" ties this code to that
				// property.
				var parameter = ExpressionFactory.Property(BindingUtils.GetLimitExpression(this), LimitType.GetProperty("Value", BindingFlags.Public | BindingFlags.Instance));
				// The wrapped object is cast to its runtime type so the field or property is
				// accessed directly, with no reflection when the rule runs.
				var memberAccess = Expression.MakeMemberAccess(parameter.EnsureCastTo(target.GetType()), member);

				var objRestrictions = BindingUtils.GetTypeRestriction(parameter, target.GetType(), target);
				// Example: binding this[2] on a wrapped object of type T gives a rule valid only
				// while Value is a T and the index argument equals 2; a call with index 3 misses
				// and binds again.
				var ruleRestrictions = BindingRestrictions.GetExpressionRestriction(new EqualToExpression(BindingUtils.GetLimitExpression(args[0]), Expression.Constant(index)));
				var restrictions = objRestrictions.Merge(ruleRestrictions);
				
				// The member value is converted to object to match the call site's return type,
				// and the accessor's own type restriction is merged in.
				return new DynamicMetaObject(BindingUtils.EnsureObjectResult(memberAccess), Restrictions.Merge(restrictions));
			}

			private DynamicMetaObject BindSetByIndex(DynamicMetaObject[] args)
			{
				var index = (int)args[0].Value;

				var arg2 = BindingUtils.GetLimitExpression(args[1]);
                
				var target = ((ObjectValueAccessor)Value).Value;
				var member = TypeUtils.GetMember(target.GetType(), index);
				// Any member that is not a PropertyInfo is cast to FieldInfo; the member type is
				// needed so the incoming value can be converted to it before assignment.
				var memberType = member is PropertyInfo ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType;

				var parameter = ExpressionFactory.Property(BindingUtils.GetLimitExpression(this), LimitType.GetProperty("Value", BindingFlags.Public | BindingFlags.Instance));
                
				var assign = Expression.Assign(Expression.MakeMemberAccess(parameter.EnsureCastTo(target.GetType()), member), arg2.EnsureCastTo(memberType));

				var objRestrictions = BindingUtils.GetTypeRestriction(parameter, target.GetType(), target);
				var ruleRestrictions = BindingRestrictions.GetExpressionRestriction(new EqualToExpression(BindingUtils.GetLimitExpression(args[0]), Expression.Constant(index)));
				// The value argument's type is also part of the guard, because the conversion
				// compiled above holds only for that type; a value of another type causes a new
				// bind.
				var valueRestrictions = BindingUtils.GetTypeRestriction(args[1]);
				var restrictions = objRestrictions.Merge(ruleRestrictions).Merge(valueRestrictions);

				return new DynamicMetaObject(BindingUtils.EnsureObjectResult(assign), Restrictions.Merge(restrictions));
			}

			private DynamicMetaObject BindGetByName(DynamicMetaObject[] args)
			{
				// This follows the index scheme but is keyed on the exact name string, so each
				// distinct spelling of a name gets its own cached rule.
				var name = (string)args[0].Value;
				
				var target = ((ObjectValueAccessor)Value).Value;
				var member = TypeUtils.GetMember(target.GetType(), name);

				var parameter = ExpressionFactory.Property(BindingUtils.GetLimitExpression(this), LimitType.GetProperty("Value", BindingFlags.Public | BindingFlags.Instance));
				var memberAccess = Expression.MakeMemberAccess(parameter.EnsureCastTo(target.GetType()), member);

				var objRestrictions = BindingUtils.GetTypeRestriction(parameter, target.GetType(), target);
				var ruleRestrictions = BindingRestrictions.GetExpressionRestriction(new EqualToExpression(BindingUtils.GetLimitExpression(args[0]), Expression.Constant(name)));
				var restrictions = objRestrictions.Merge(ruleRestrictions);
				
				return new DynamicMetaObject(BindingUtils.EnsureObjectResult(memberAccess), Restrictions.Merge(restrictions));
			}

			private DynamicMetaObject BindSetByName(DynamicMetaObject[] args)
			{
				var name = (string)args[0].Value;
				
				var limit2 = BindingUtils.GetLimitExpression(args[1]);

				var target = ((ObjectValueAccessor)Value).Value;
				var member = TypeUtils.GetMember(target.GetType(), name);
				var memberType = member is PropertyInfo ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType;

				var parameter = ExpressionFactory.Property(BindingUtils.GetLimitExpression(this), LimitType.GetProperty("Value", BindingFlags.Public | BindingFlags.Instance));

				var assign = Expression.Assign(Expression.MakeMemberAccess(parameter.EnsureCastTo(target.GetType()), member), limit2.EnsureCastTo(memberType));

				var objRestrictions = BindingUtils.GetTypeRestriction(parameter, target.GetType(), target);
				var ruleRestrictions = BindingRestrictions.GetExpressionRestriction(new EqualToExpression(BindingUtils.GetLimitExpression(args[0]), Expression.Constant(name)));
				var valueRestrictions = BindingUtils.GetTypeRestriction(args[1]);
				var restrictions = objRestrictions.Merge(ruleRestrictions).Merge(valueRestrictions);

				return new DynamicMetaObject(BindingUtils.EnsureObjectResult(assign), Restrictions.Merge(restrictions));
			}
            #endregion

			#endregion
		}

		#endregion

		#region Fields

		/// <summary>
		/// This object is fixed at construction, and every member lookup uses its runtime type.
		/// </summary>
		private readonly object _obj;

		#endregion

		#region Constructors

		public ObjectValueAccessor(object obj)
		{
			_obj = obj;
		}

		#endregion

		#region ValueAccessor Members

		public override int Count
		{
			// Counts the public members that GetMembers() returns for the wrapped object's runtime
			// type, keeping only fields and properties; a null wrapped object throws here.
			get { return Value.GetType().GetMembers().Count(m => m is PropertyInfo || m is FieldInfo); }
		}

		public override object this[int index]
		{
            get
            {
                // The receiver argument is dynamic while the index keeps its compile-time int
                // type, so the binder sees a typed argument whose value the restriction then
                // captures.
                if (_GetByIndexBinder._Accessor == null)
                {
                    _GetByIndexBinder._Accessor = CallSite<Func<CallSite, object, int, object>>.Create(
                        Binder.InvokeMember(CSharpBinderFlags.None, "GetByIndex",
                                            null, typeof(ObjectValueAccessor),
                                            new[]
                                                {CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null),
                                                    CSharpArgumentInfo.Create(
                                                        CSharpArgumentInfoFlags.UseCompileTimeType, null)}));
                }
                // Invoking Target runs the cached rule for this accessor or, on a miss, asks
                // GetMetaObject for a new binding.
                return _GetByIndexBinder._Accessor.Target(_GetByIndexBinder._Accessor, this, index);
            }
			set
			{
                // ResultDiscarded marks the invocation as a statement, which matches the Action
                // delegate that returns nothing.
                if (_SetByIndexBinder._Accessor == null)
                {
                    _SetByIndexBinder._Accessor = CallSite<Action<CallSite, object, int, object>>.Create(
                        Binder.InvokeMember(CSharpBinderFlags.ResultDiscarded, "SetByIndex",
                                            null, typeof(ObjectValueAccessor),
                                            new[]
                                                {CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null),
                                                    CSharpArgumentInfo.Create(
                                                        CSharpArgumentInfoFlags.UseCompileTimeType, null),
                                                    CSharpArgumentInfo.Create(
                                                        CSharpArgumentInfoFlags.UseCompileTimeType, null)}));
                }
                _SetByIndexBinder._Accessor.Target(_SetByIndexBinder._Accessor, this, index, value);
            }
		}

		public override object this[string name]
		{
			get
			{
                if (_GetByNameBinder._Accessor == null)
                {
                    _GetByNameBinder._Accessor = CallSite<Func<CallSite, object, string, object>>.Create(
                        Binder.InvokeMember(CSharpBinderFlags.None, "GetByName",
                                            null, typeof(ObjectValueAccessor),
                                            new[]
                                                {CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null),
                                                    CSharpArgumentInfo.Create(
                                                        CSharpArgumentInfoFlags.UseCompileTimeType, null)}));
                }
                return _GetByNameBinder._Accessor.Target(_GetByNameBinder._Accessor, this, name);
			}
			set
			{
                if (_SetByNameBinder._Accessor == null)
                {
                    _SetByNameBinder._Accessor = CallSite<Action<CallSite, object, string, object>>.Create(
                        Binder.InvokeMember(CSharpBinderFlags.ResultDiscarded, "SetByName",
                                            null, typeof(ObjectValueAccessor),
                                            new[]
                                                {CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null),
                                                    CSharpArgumentInfo.Create(
                                                        CSharpArgumentInfoFlags.UseCompileTimeType, null),
                                                    CSharpArgumentInfo.Create(
                                                        CSharpArgumentInfoFlags.UseCompileTimeType, null)}));
                }
                _SetByNameBinder._Accessor.Target(_SetByNameBinder._Accessor, this, name, value);
			}
		}

		#endregion

		#region IDynamicMetaObjectProvider Members

        /// <summary>
        /// The runtime passes the expression for the receiver, and returning _MetaObject is what
        /// routes the pseudo-method calls to the binding code above.
        /// </summary>
        public DynamicMetaObject GetMetaObject(Expression parameter)
		{
			return new _MetaObject(this, parameter);
		}

		#endregion

		/// <summary>
		/// The binders look up this property by its literal name "Value", so it must stay public,
		/// instance-level and keep that name.
		/// </summary>
		[Obfuscation(Exclude=true)]
		public object Value
		{
			get { return _obj; }
		}
	}
}
