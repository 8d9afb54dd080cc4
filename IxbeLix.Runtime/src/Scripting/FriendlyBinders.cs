/*
 * Dynamic binders that script calls, indexed and member assignments and unary operators fall back
 * to when the target object cannot bind the operation itself. Each fallback first returns any
 * deferral from BindingUtils.DeferIfNecessary and turns a null target into a thrown
 * NullReferenceException. It then either builds a throwing expression for blocked or unsupported
 * cases or hands binding on to an interop meta-object. The restrictions attached to each result
 * decide when the call site may reuse that rule for later values. Results pass through
 * BindingUtils.EnsureObjectResult before they are returned.
 */
namespace IxbeLix.Runtime.Scripting
{
	using System;
	using System.Collections.Generic;
	using System.Dynamic;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Reflection;
	using IxbeLix.Runtime.Engine.Compiler;
	using IxbeLix.Runtime.Engine.ImplicitCasting;
	using IxbeLix.Shared;

	/// <summary>
	/// Binds direct invocation of a script value as a function, mapping the call arguments onto the
	/// delegate's declared parameters.
	/// </summary>
	internal class ScriptInvokeBinder : InvokeBinder
	{
		public ScriptInvokeBinder(int argumentCount) : base(new CallInfo(argumentCount)) { }

		public override DynamicMetaObject FallbackInvoke(DynamicMetaObject target, DynamicMetaObject[] args, DynamicMetaObject errorSuggestion)
		{
			// A non-null result here is returned unchanged and ends this binding attempt.
			var dmo = BindingUtils.DeferIfNecessary(Defer, target, args);
			if (dmo != null)
				return dmo;

			// The rule is guarded by every argument's restrictions plus the target's own and type
			// restrictions, so a cached rule only matches the same shapes.
			var restrictions = BindingRestrictions.Combine(args.ToList())
				.Merge(target.Restrictions)
				.Merge(BindingUtils.GetTypeRestriction(target));
            if (!(target.Value is Delegate))
            {
                return new DynamicMetaObject(
                    BindingUtils.EnsureObjectResult(Expression.Throw(Expression.Constant("Invocation target must be a delegate."))), restrictions);
            }

			if (TypeHelpers.IsNullValue(target))
			{
				return new DynamicMetaObject(
					BindingUtils.EnsureObjectResult(Expression.Throw(Expression.New(typeof(NullReferenceException)))), restrictions);
			}

			var @delegate = (Delegate)target.Value;

			// Example: a delegate with two parameters called with three arguments whose first is a
			// ScriptObject binds to the last two only.
			if (args.Length == @delegate.Method.GetParameters().Length + 1 && args[0].LimitType == typeof(ScriptObject))
			{
				// ignore the first parameter, which is an extra this
				args = args.Skip(1).ToArray();
			}

			var invokerExpressions = new List<Expression>();
			// Each argument expression is converted to the type of the parameter in the same
			// position, so argument i feeds parameter i.
			for(int i = 0; i < @delegate.Method.GetParameters().Length; i++)
			{
				var parameterInfo = @delegate.Method.GetParameters()[i];
				var bindingInput = args[i];
				invokerExpressions.Add(bindingInput.Expression.EnsureCastTo(parameterInfo.ParameterType));
			}

			return new DynamicMetaObject(
				BindingUtils.EnsureObjectResult(Expression.Invoke(BindingUtils.GetLimitExpression(target), invokerExpressions)), restrictions);
		}
	}

	/// <summary>
	/// Binds method calls on script values, holding a lazily created invoke binder that
	/// GetInvokeBinder exposes.
	/// </summary>
	internal class ScriptInvokeMemberBinder : InvokeMemberBinder
	{
		/// <summary>
		/// Built on the first GetInvokeBinder call; later calls return the same instance.
		/// </summary>
		private readonly Lazy<ScriptInvokeBinder> _invokeBinder;

		public ScriptInvokeMemberBinder(string methodName, int argumentCount, Lazy<ScriptInvokeBinder> invokeBinder) : base(methodName, false, new CallInfo(argumentCount))
		{
			_invokeBinder = invokeBinder;
		}

		public ScriptInvokeBinder GetInvokeBinder()
		{
			return _invokeBinder.Value;
		}

		public override DynamicMetaObject FallbackInvokeMember(DynamicMetaObject target, DynamicMetaObject[] args, DynamicMetaObject errorSuggestion)
		{
			var dmo = BindingUtils.DeferIfNecessary(Defer, target, args);
			if (dmo != null)
				return dmo;

			var restrictions = BindingRestrictions.Combine(args.ToList())
				.Merge(target.Restrictions)
				.Merge(BindingUtils.GetTypeRestriction(target));

			if (TypeHelpers.IsNullValue(target))
			{
				return new DynamicMetaObject(
					BindingUtils.EnsureObjectResult(Expression.Throw(Expression.New(typeof(NullReferenceException)))), restrictions);
			}

			// Protect IxbeLix runtime types from UDFs
			if (target.LimitType.Namespace?.StartsWith("IxbeLix") == true)
			{
				// Only methods on the allow list are allowed
				var allowedMembersForUdfs = IxbeLix.Shared.TypeUtils.GetAllowedMembersForUdfs(target.LimitType);

				// Only a member with the bound name and member type Method passes; a property or
				// field of that name on the allow list still leads to the throw below.
				if (!allowedMembersForUdfs.Where(mi => mi.Name == Name && mi.MemberType == MemberTypes.Method).Any())
				{
					return new DynamicMetaObject(BindingUtils.EnsureObjectResult(
						Expression.Throw(Expression.Constant(EngineExceptionFactory.MemberIsNotAcallableMethod(Name)))), restrictions);
				}
			}

			// Type values are wrapped by StaticInteropHelper so the call binds against that type's
			// static members; any other value goes through InteropMetaObject.
			DynamicMetaObject Convert(DynamicMetaObject dmo)
			{
				if (typeof(Type).IsAssignableFrom(dmo.LimitType))
				{
					return new StaticInteropHelper(dmo.Value as Type).GetMetaObject(dmo.Expression);
				}

				return new InteropMetaObject(dmo.Expression, dmo.Value);
			}

			return BindingUtils.EnsureObjectResult(TypeHelpers.CreateMetaObject(target, Convert).BindInvokeMember(this, args));
		}
		/// <summary>
		/// Invocation after a member lookup is not supported here: the rule always throws
		/// InvalidOperationException with the message for this method name.
		/// </summary>
		public override DynamicMetaObject FallbackInvoke(DynamicMetaObject target, DynamicMetaObject[] args, DynamicMetaObject errorSuggestion)
		{
			var errorMessage = RuntimeErrorMessageFactory.UnableToInvokeMethod(Name).ErrorMessage;

			var restrictions = BindingRestrictions.Combine(args.ToList())
				.Merge(target.Restrictions)
				.Merge(BindingUtils.GetTypeRestriction(target));

			return new DynamicMetaObject(
				BindingUtils.EnsureObjectResult(Expression.Throw(Expression
					.New(typeof(InvalidOperationException).GetConstructor(new Type[] { typeof(string) }), Expression.Constant(errorMessage)))), restrictions);
		}
	}

	/// <summary>
	/// Binds indexed assignment, target[index] = value, using only the first index.
	/// </summary>
	internal class ScriptSetIndexBinder : SetIndexBinder
	{
		public ScriptSetIndexBinder() : base(new CallInfo(0)) { }

		public override DynamicMetaObject FallbackSetIndex(DynamicMetaObject target, DynamicMetaObject[] indexes, DynamicMetaObject value, DynamicMetaObject errorSuggestion)
		{
			var dmo = BindingUtils.DeferIfNecessary(Defer, target, indexes.Concat(new[] { value }).ToArray());
			if (dmo != null)
				return dmo;

			// Only the target and the first index are tested for null; the value may be null.
			if (TypeHelpers.IsNullValue(target) || TypeHelpers.IsNullValue(indexes[0]))
			{
				return new DynamicMetaObject(
					BindingUtils.EnsureObjectResult(Expression.Throw(
						Expression.New(typeof(NullReferenceException)))), 
					target.Restrictions.Merge(BindingUtils.GetTypeRestriction(target))
						.Merge(indexes[0].Restrictions).Merge(BindingUtils.GetTypeRestriction(indexes[0])));
			}


			// Ordinal comparison keeps the namespace check independent of the current culture.
			var restrictions = BindingRestrictions.Combine(indexes.ToList()).Merge(target.Restrictions).Merge(BindingUtils.GetTypeRestriction(target));

			if (target.LimitType.Namespace?.StartsWith(ReflectedNames.IxbeLixRepository, StringComparison.Ordinal) == true)
			{
				return new DynamicMetaObject(
					BindingUtils.EnsureObjectResult(
						Expression.Throw(Expression.Constant(EngineExceptionFactory.SetIndexersAreNotSupportedForIxbeLixRepository()))),
					restrictions);
			}

			// First choice is a public set indexer whose parameters fit the index's and value's
			// runtime types.
			if (target.LimitType.HasSetIndexer(indexes[0].LimitType, value.LimitType))
			{
				var mi = IxbeLix.Runtime.TypeUtils.SelectBestMethodMatch(new[] { indexes[0].LimitType, value.LimitType }, target.LimitType.GetMethods().Where(m => m.IsPublic && m.Name == ReflectedNames.SetIndexer).ToArray());
				var setIndexerExpression = ExpressionFactory.Call(BindingUtils.GetLimitExpression(target), mi,
					indexes[0].Expression.EnsureCastTo(mi.GetParameters()[0].ParameterType),
					value.Expression.EnsureCastTo(mi.GetParameters()[1].ParameterType));

				// Restrictions are replaced with type checks on target, index and value, since the
				// chosen overload and casts depend on all three types.
				restrictions = BindingUtils.GetTypeRestriction(target).Merge(BindingUtils.GetTypeRestriction(indexes[0])).Merge(BindingUtils.GetTypeRestriction(value));
				return BindingUtils.EnsureObjectResult(new DynamicMetaObject(setIndexerExpression, restrictions));
			}

			// Second choice is a set indexer taking the value as object; the value expression is
			// boxed to object instead of cast.
			if (target.LimitType.HasSetIndexer(indexes[0].LimitType, typeof(object)))
			{
				var method = IxbeLix.Runtime.TypeUtils.SelectBestMethodMatch(new[] { indexes[0].LimitType, typeof(object) },
					target.LimitType.GetMethods().Where(m => m.IsPublic && m.Name == ReflectedNames.SetIndexer).ToArray());
				var setIndexerExpression = ExpressionFactory.Call(
					BindingUtils.GetLimitExpression(target),
					method,
					indexes[0].Expression.EnsureCastTo(method.GetParameters()[0].ParameterType),
					BindingUtils.EnsureObjectResult(value.Expression));

				// The value's type is left out here because an object parameter accepts any value.
				restrictions = BindingUtils.GetTypeRestriction(target)
					.Merge(BindingUtils.GetTypeRestriction(indexes[0]));

				return BindingUtils.EnsureObjectResult(new DynamicMetaObject(setIndexerExpression, restrictions));
			}

			// Neither indexer shape matched, so the rule throws the engine exception for a missing
			// set indexer.
			return new DynamicMetaObject(BindingUtils.EnsureObjectResult(Expression.Throw(Expression.Constant(EngineExceptionFactory.CannotFindSetIndexerForReferencedObject()))), target.Restrictions.Merge(indexes[0].Restrictions));
		}
	}

	/// <summary>
	/// Binds member assignment, target.Name = value, blocking writes into repository types.
	/// </summary>
	internal class ScriptSetMemberBinder : SetMemberBinder
	{
		public ScriptSetMemberBinder(string memberName) : base(memberName, false) { }

		public override DynamicMetaObject FallbackSetMember(DynamicMetaObject target, DynamicMetaObject value, DynamicMetaObject errorSuggestion)
		{
			var valueArray = new[] { value };

			var deferment = BindingUtils.DeferIfNecessary(Defer, target, valueArray);
			if (deferment != null)
				return deferment;

			if (TypeHelpers.IsNullValue(target))
			{
				return new DynamicMetaObject(
					BindingUtils.EnsureObjectResult(Expression.Throw(Expression.New(typeof(NullReferenceException)))), 
					target.Restrictions.Merge(value.Restrictions));
			}

			// The trailing dot limits the check to child namespaces of IxbeLix.Repository, not that
			// namespace itself.
			if (target.LimitType.Namespace?.StartsWith("IxbeLix.Repository.") == true)
			{
				// This throwing rule is guarded only by the target's type, so it applies to every
				// later value assigned to that type.
				return new DynamicMetaObject(
					BindingUtils.EnsureObjectResult(Expression.Throw(Expression.Constant(EngineExceptionFactory.PropertySettersAreNotSupportedFoIxbeLixRepository()))), 
					BindingUtils.GetTypeRestriction(target));
			}

			// Any target, a Type included, is wrapped the same way; there is no static-member path
			// as in the invoke-member binder.
			DynamicMetaObject Convert(DynamicMetaObject dmo)
			{
				return new InteropMetaObject(dmo.Expression, dmo.Value);
			}

			return BindingUtils.EnsureObjectResult(TypeHelpers.CreateMetaObject(target, Convert).BindSetMember(this, value));
		}
	}

	/// <summary>
	/// Binds unary operators such as negation or not on script values by delegating to the interop
	/// meta-object.
	/// </summary>
	internal class ScriptUnaryOperationBinder : UnaryOperationBinder
	{
		public ScriptUnaryOperationBinder(ExpressionType operation) : base(operation) { }

		public override DynamicMetaObject FallbackUnaryOperation(DynamicMetaObject target, DynamicMetaObject errorSuggestion)
		{
			var dmo = BindingUtils.DeferIfNecessary(Defer, target, Array.Empty<DynamicMetaObject>());
			if (dmo != null)
				return dmo;

			if (TypeHelpers.IsNullValue(target))
			{
				return new DynamicMetaObject(BindingUtils.EnsureObjectResult(Expression.Throw(Expression.New(typeof(NullReferenceException)))), target.Restrictions);
			}

			DynamicMetaObject Convert(DynamicMetaObject dmo)
			{
				return new InteropMetaObject(dmo.Expression, dmo.Value);
			}

			return BindingUtils.EnsureObjectResult(TypeHelpers.CreateMetaObject(target, Convert).BindUnaryOperation(this));
		}
	}
}
