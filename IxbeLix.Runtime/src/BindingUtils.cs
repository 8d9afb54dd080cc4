/*
 * Builds expression trees and binding restrictions for the runtime's dynamic binders. Restriction
 * helpers guard a rule either by the runtime type of a value or, for nulls, by a null test on its
 * expression. The two C# runtime binder helpers wrap a dynamic InvokeMember call so its result is
 * converted to object and any failure is rethrown as an engine exception. Where a method has
 * overloads, they first box primitive arguments into PrimitiveValue temporaries.
 * MakeForEachExpression uses the reflection members cached by Expressions<T> to emit a while loop
 * over an IEnumerable<T>.
 */
namespace IxbeLix.Runtime
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Dynamic;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using Microsoft.CSharp.RuntimeBinder;
    using Engine;
    using Engine.Compiler;
    using Engine.Logic;
    using Engine.Logic.SyntaxFunctions.Comparison;
    using Repository.Infos;
	using Scripting;

    [Obfuscation]
	internal static class BindingUtils
	{
		#region types

		/// <summary>
		/// Caches, once per element type T, the reflection members used to build enumeration
		/// expressions, so loop expressions don't repeat reflection lookups.
		/// </summary>
		private static class Expressions<T>
		{
			#region fields

			private static readonly MethodInfo _enumeratorMoveNextMethodInfo;
			private static readonly MethodInfo _enumerableGetEnumeratorMethodInfo;
			private static readonly PropertyInfo _enumeratorCurrentPropertyInfo;

			#endregion

			#region construction

			/// <summary>
			/// Reads the members out of lambda bodies rather than looking them up by name,
			/// unwrapping any conversion node around the call or member access so the casts to
			/// MethodCallExpression and MemberExpression hold.
			/// </summary>
			static Expressions()
			{
				Expression<Func<IEnumerator<T>, bool>> moveNextExpr = enumerator => enumerator.MoveNext();
				Expression<Func<IEnumerable<T>, IEnumerator<T>>> getEnumeratorExpr = enumerable => enumerable.GetEnumerator();
				Expression<Func<IEnumerator<T>, T>> currentExpr = enumerator => enumerator.Current;

				_enumeratorMoveNextMethodInfo = ((MethodCallExpression)TypeUtils.UnwrapConversionExpression(moveNextExpr.Body)).Method;
				_enumerableGetEnumeratorMethodInfo = ((MethodCallExpression)TypeUtils.UnwrapConversionExpression(getEnumeratorExpr.Body)).Method;
				_enumeratorCurrentPropertyInfo = (PropertyInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(currentExpr.Body)).Member;
			}

			#endregion

			#region expression builders

			public static Expression MoveNext(Expression enumerator)
			{
				return ExpressionFactory.Call(enumerator, _enumeratorMoveNextMethodInfo);
			}

			/// <summary>
			/// The collection is converted to IEnumerable&lt;T&gt; first because the cached method
			/// belongs to that interface, so the call builds whatever static type the collection
			/// expression has.
			/// </summary>
			public static Expression GetEnumerator(Expression enumerable)
			{
				return ExpressionFactory.Call(Expression.Convert(enumerable, typeof(IEnumerable<T>)), _enumerableGetEnumeratorMethodInfo);
			}

			public static Expression Current(Expression enumerator)
			{
				return ExpressionFactory.Property(enumerator, _enumeratorCurrentPropertyInfo);
			}

			#endregion
		}

		#endregion

		#region methods

		/// <summary>
		/// A non-null value restricts the rule to expressions of limitType; a null value carries no
		/// type, so the rule is instead restricted to the expression being null.
		/// </summary>
		public static BindingRestrictions GetTypeRestriction(Expression expr, Type limitType, object value)
		{
			return value != null
				       ? BindingRestrictions.GetTypeRestriction(expr, limitType)
				       : BindingRestrictions.GetExpressionRestriction(ExpressionFactory.IsNull(expr));
		}

		public static BindingRestrictions GetTypeRestriction(DynamicMetaObject dmo)
		{
			// A NullMetaObject gets the null test whatever its value.
			return dmo is NullMetaObject 
				? BindingRestrictions.GetExpressionRestriction(ExpressionFactory.IsNull(dmo.Expression))
				: GetTypeRestriction(dmo.Expression, dmo.LimitType, dmo.Value);
		}

		public static BindingRestrictions GetNullableExpressionRestriction(Expression expr)
		{
			return BindingRestrictions.GetExpressionRestriction(ExpressionFactory.IsNull(expr));
		}

		/// <summary>
		/// Marks the compile state as containing dynamic expressions when a context is given; with
		/// a null context the dynamic node is built without that mark.
		/// </summary>
		public static Expression MakeDynamicExpression(FunctionCompileContext compileContext, CallSiteBinder binder, Type returnType, params Expression[] args)
		{
			if (compileContext != null)
			{
				compileContext.State.ContainsDynamicExpressions = true;
			}
			return Expression.Dynamic(binder, returnType, args);
		}

		public static Expression ToInfoIdExpression(this IInfo info)
		{
			return Expression.Constant(info.InfoId);
		}

		/// <summary>
		/// Casts the expression to its limit type so downstream binders see the runtime type found
		/// during binding rather than the static type.
		/// </summary>
		public static Expression GetLimitExpression(this DynamicMetaObject dmo)
		{
			return Expression.Convert(dmo.Expression, dmo.LimitType);
		}

		/// <summary>
		/// Returns a deferral when the target or any argument has no value yet, passing deferFunc
		/// the target at index 0 followed by the arguments in order; for two arguments the array
		/// has three entries. Null means every value is known and the caller should bind now.
		/// </summary>
		public static DynamicMetaObject DeferIfNecessary(Func<DynamicMetaObject[], DynamicMetaObject> deferFunc, DynamicMetaObject target, params DynamicMetaObject[] args)
		{
			if (target.HasValue == false || args.Any(a => a.HasValue == false))
			{
				DynamicMetaObject[] combinedArgs = new DynamicMetaObject[args.Length + 1];
				for (int i = 0; i < args.Length; ++i)
				{
					combinedArgs[i + 1] = args[i];
				}
				combinedArgs[0] = target;

				return deferFunc(combinedArgs);
			}
			return null;
		}

		public static DynamicMetaObject EnsureObjectResult(this DynamicMetaObject dmo)
		{
			return new DynamicMetaObject(dmo.Expression.EnsureObjectResult(), dmo.Restrictions);
		}

		/// <summary>
		/// A void expression has no value to convert, so it runs in a block that then yields
		/// default(object), which is null; any other expression is boxed or cast to object.
		/// </summary>
		public static Expression EnsureObjectResult(this Expression expr)
		{
			return expr.Type == typeof(void)
				       ? Expression.Block(expr, new DefaultValueExpression(typeof(object)))
				       : Expression.Convert(expr, typeof(object));
		}

		/// <summary>
		/// Emits enumerator = collection.GetEnumerator(), then a loop that, on each MoveNext equal
		/// to true, stores Current in the item variable and runs the expression makeItemAction
		/// built from that variable, breaking when MoveNext is false. An empty collection breaks on
		/// the first test.
		/// </summary>
		public static BlockExpression MakeForEachExpression<T>(Expression collection, Func<ParameterExpression, Expression> makeItemAction)
		{
			var curItemVar = Expression.Variable(typeof(T), "item");
			var enumeratorVar = Expression.Variable(typeof(IEnumerator<T>), "enumerator");
			var moveNextExpr = Expressions<T>.MoveNext(enumeratorVar);
			var getEnumeratorExpr = Expression.Assign(enumeratorVar, Expressions<T>.GetEnumerator(collection) /* collection.GetEnumerator() */);
			var curItemExpr = Expression.Assign(curItemVar, Expressions<T>.Current(enumeratorVar) /* enumerator.Current */);

			LabelTarget breakLabel = Expression.Label();

			var innerConditional = Expression.IfThenElse(new EqualToExpression(moveNextExpr, Function.TrueExpression)
				, Expression.Block(curItemExpr, makeItemAction(curItemVar))
				, Expression.Break(breakLabel)
				/* while (enumerator.MoveNext()) */
				);

			return Expression.Block(new[] { curItemVar, enumeratorVar }
				, getEnumeratorExpr /* IEnumerator<T> enumerator = collection.GetEnumerator() */
				, Expression.Loop(innerConditional, breakLabel)
				);
		}

		/// <summary>
		/// Binds target.methodName(args) through the C# runtime binder, with the receiver as
		/// argument zero cast to its limit type.
		/// </summary>
		public static DynamicMetaObject InvokeInstanceMethodWithCSharpBinder(DynamicMetaObject target, string methodName, params DynamicMetaObject[] args)
		{
			// synthesize dynamic invocation
			var argumentInfo = new CSharpArgumentInfo[args.Length + 1];
			var argExprs = new Expression[args.Length + 1];

			argumentInfo[0] = CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null);
			argExprs[0] = target.GetLimitExpression();

			// With fewer than two public instance methods of that name, arguments pass as they
			// are; otherwise primitive-like arguments are wrapped below.
			bool singleMethodOverload = TypeUtils.GetPublicInstanceMethods(target.LimitType, methodName).Count() < 2;

			var toCleanup = new List<ParameterExpression>();
			var cleanup = new List<Expression>();

			for (int i = 0; i < args.Length; ++i)
			{
				var arg = args[i];
				var argInfoFlags = CSharpArgumentInfoFlags.None;
				var argExpr = arg.GetLimitExpression();

				if (TypeUtils.IsPrimitiveConvertibleType(argExpr.Type) ||
					TypeUtils.IsNullablePrimitiveConvertibleType(argExpr.Type))
				{
					if (singleMethodOverload == false)
					{
						// Each wrapped argument gets its own PrimitiveValue temporary, built from
						// the value as IConvertible, and the call reads that temporary instead of
						// the raw value.
						var var = Expression.Variable(typeof(PrimitiveValue));
						toCleanup.Add(var);
						cleanup.Add(Expression.Assign(var /* desiredPrimitiveArg */,
							Expression.New(typeof(PrimitiveValue).GetConstructor(new[] { typeof(IConvertible) }),
								Expression.Convert(argExpr, typeof(IConvertible)))));
						argExpr = var;
					}
				}

				argumentInfo[i + 1] = CSharpArgumentInfo.Create(argInfoFlags, null);
				argExprs[i + 1] = argExpr;
			}

			// ResultDiscarded and typeof(BindingUtils) set the binder's call flags and
			// accessibility context; the call site's result type is object.
			Expression invokeMember = Expression.Dynamic(
				Microsoft.CSharp.RuntimeBinder.Binder.InvokeMember(CSharpBinderFlags.ResultDiscarded, methodName, null, typeof(BindingUtils), argumentInfo),
				typeof(object),
				argExprs);

			// needed for production code so that non invokable cases (i.e. unsupported function names for datetime) are handled to return the object for fallback logic to be applied
			invokeMember = PrimitiveValue.Expressions.EnsureCastFromExpression(invokeMember.EnsureObjectResult());		//The GetType() method in the business rules trigger a specific shunt of allowing .NET toString() to be ran against the types.. Because, this is wrapped with the EnsureCast... we convert to a string and then re-hydrate a new PrimitiveValue from the string.. This resets the semantic value properly. Not ideal but works.

			// wrap in exception handler as a workaround to the compiler's lack of resolution for argument types
			invokeMember = Expression.TryCatch(
					invokeMember,
					Expression.Catch(typeof(Exception),
						Expression.Throw(Expression.Constant(EngineExceptionFactory.NoInstanceMethodMatchForConfiguredArgumentTypes(methodName)))
					.EnsureObjectResult()));
			// The temporaries are declared on this block and their assignments run before the
			// call, since argExprs refer to them.
			invokeMember = Expression.Block(toCleanup, cleanup.Concat(new Expression[] { invokeMember }));

			// The rule holds only for the same target type and, per argument, the same runtime
			// type, or a null value for null arguments.
			var restrictions = GetTypeRestriction(target);

			foreach(var arg in args)
			{
				var currRestrictions = arg.IsNullValue()
					? BindingRestrictions.GetExpressionRestriction(ExpressionFactory.IsNull(arg.Expression))
					: GetTypeRestriction(arg);
				restrictions = restrictions.Merge(currRestrictions);
			}
			return new DynamicMetaObject(invokeMember, restrictions);
		}

		public static DynamicMetaObject InvokeStaticMethodWithCSharpBinder(Type targetType, string methodName, params DynamicMetaObject[] args)
		{
			var argumentInfo = new CSharpArgumentInfo[args.Length + 1];
			var argExprs = new Expression[args.Length + 1];

			// The first argument is the type itself, flagged IsStaticType, so the binder resolves
			// a static call on targetType.
			argumentInfo[0] = CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.IsStaticType, null);
			argExprs[0] = Expression.Constant(targetType);

			// Convert methods whose names start with To count as single-overload, so their
			// arguments are not wrapped.
			bool singleMethodOverload =
				((targetType == typeof(Convert)) && methodName.StartsWith("To")) ||
				(TypeUtils.GetPublicStaticMethods(targetType, methodName).Count() < 2);
			// Math.Cos, matched case-insensitively, is forced into the wrapping path even when the
			// overload count alone would skip it.
			singleMethodOverload &= (targetType != typeof(Math)) || (methodName.ToLowerInvariant() != "cos");

			var toCleanup = new List<ParameterExpression>();
			var cleanup = new List<Expression>();

			for (int i = 0; i < args.Length; ++i)
			{
				var arg = args[i];

				var argInfoFlags = CSharpArgumentInfoFlags.None;
				var argExpr = arg.GetLimitExpression();

				if (TypeUtils.IsPrimitiveConvertibleType(argExpr.Type) ||
					TypeUtils.IsNullablePrimitiveConvertibleType(argExpr.Type))
				{
					if (singleMethodOverload == false)
					{
						var var = Expression.Variable(typeof(PrimitiveValue));
						toCleanup.Add(var);
						cleanup.Add(Expression.Assign(var /* desiredPrimitiveArg */, Expression.New(typeof(PrimitiveValue).GetConstructor(new[] { typeof(IConvertible) }), Expression.Convert(argExpr, typeof(IConvertible)))));
						argExpr = var;
					}
				}

				argumentInfo[i + 1] = CSharpArgumentInfo.Create(argInfoFlags, null);
				argExprs[i + 1] = argExpr;
			}

			Expression invokeMember = Expression.Dynamic(
				Microsoft.CSharp.RuntimeBinder.Binder.InvokeMember(CSharpBinderFlags.ResultDiscarded, methodName, null, typeof(BindingUtils), argumentInfo),
				typeof(object),
				argExprs);

			// wrap in exception handler as a workaround to the compiler's lack of resolution for argument types
			invokeMember = PrimitiveValue.Expressions.EnsureCastFromExpression(invokeMember.EnsureObjectResult());		//The GetType() method in the business rules trigger a specific shunt of allowing .NET toString() to be ran against the types.. Because, this is wrapped with the EnsureCast... we convert to a string and then re-hydrate a new PrimitiveValue from the string.. This resets the semantic value properly. Not ideal but works.
			// Any exception from binding or the call is replaced by an engine exception naming the
			// method; that exception object is created once here and embedded as a constant.
			invokeMember = Expression.TryCatch(invokeMember, Expression.Catch(typeof(Exception), Expression.Throw(Expression.Constant(EngineExceptionFactory.NoStaticMethodMatchForConfiguredArgumentTypes(methodName))).EnsureObjectResult()));
			invokeMember = Expression.Block(toCleanup, cleanup.Concat(new Expression[] { invokeMember }));

			// Starts from the arguments' own restrictions and adds a runtime-type restriction for
			// each argument.
			var restrictions = BindingRestrictions.Combine(args);
			Array.ForEach(args, arg => restrictions = restrictions.Merge(GetTypeRestriction(arg)));
			return new DynamicMetaObject(invokeMember, restrictions);
		}

		#endregion
	}
}
