using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace IxbeLix.Runtime.Scripting
{
	/// <summary>
	/// A function declared in script: the compiled method scope and the run it belongs to. Its
	/// first parameter is always "this", so ArgumentCount is one more than the declared
	/// arguments.
	/// </summary>
	internal class ScriptFunction : IScriptFunction, IDynamicMetaObjectProvider
	{
		private readonly Delegate _function;
		private readonly RuntimeScriptInformation _scriptInfo;
		/// <summary>
		/// Each call for the same argument name overwrites the last value. Nothing here clears it,
		/// so values from earlier calls remain.
		/// </summary>
		private readonly Dictionary<string, object> _postExecutionArgumentValues = new Dictionary<string, object>();

		public ScriptFunction(string name, RuntimeScriptInformation scriptInfo, Delegate function)
		{
			Name = name;
			_scriptInfo = scriptInfo;
			_function = function;
			// Counted from the delegate's Invoke signature, so "this" is included. Two declared
			// arguments give 3.
			ArgumentCount = function.GetType().GetMethod("Invoke").GetParameters().Length;
		}

		/// <summary>
		/// Null for an anonymous function.
		/// </summary>
		public string Name { get; private set; }

		public int ArgumentCount { get; private set; }

		public IDictionary<string, object> PostExecutionArgumentValues
		{
			get { return _postExecutionArgumentValues; }
		}

		public void SetInputArgumentFinalValue(string argumentName, object value)
		{
			_postExecutionArgumentValues[argumentName] = value;
		}

		/// <summary>
		/// Calls the function; args[0] is "this". Missing arguments are passed as null and surplus
		/// ones are dropped.
		/// </summary>
		public object Invoke(params object[] args)
		{
			// With ArgumentCount 3, five args keep the first three, and one arg leaves two nulls.
			var callArgs = new object[ArgumentCount];
			Array.Copy(args, callArgs, Math.Min(args.Length, ArgumentCount));

			// The pop is in finally, so the invocation stack stays balanced when the function
			// throws.
			if (_scriptInfo != null)
				_scriptInfo.PushScriptFunctionInvocation(this);
			try
			{
				return _function.DynamicInvoke(callArgs);
			}
			catch (TargetInvocationException e)
			{
				// This rethrows the script's own exception with its stack trace rather than the
				// reflection wrapper. Throw always throws, and the next line only satisfies flow
				// analysis.
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			finally
			{
				if (_scriptInfo != null)
					_scriptInfo.PopScriptFunctionInvocation();
			}
		}

		public override string ToString()
		{
			return string.Format("function {0}", Name);
		}

		public DynamicMetaObject GetMetaObject(Expression parameter)
		{
			return new ScriptFunctionMetaObject(this, parameter);
		}

		[Obfuscation]
		private class ScriptFunctionMetaObject : MetaObjectBase
		{
			public ScriptFunctionMetaObject(ScriptFunction function, Expression expr)
				: base(expr, BindingUtils.GetTypeRestriction(expr, typeof(ScriptFunction), function), function)
			{
			}

			public override DynamicMetaObject BindInvoke(InvokeBinder binder, DynamicMetaObject[] args)
			{
				// The leading argument is the "this" the call site passes.
				return new DynamicMetaObject(
					Expressions.Invoke(Expression, Expression.NewArrayInit(typeof(object), args.Select(arg => Expression.Convert(arg.Expression, typeof(object))))),
					Restrictions);
			}

			public override DynamicMetaObject BindGetMember(GetMemberBinder binder)
			{
				switch (binder.Name)
				{
					case "Name":
						// Only Name and Class are answered here. Class is always the constant
						// "Function", and other members go to the base binder.
						return new DynamicMetaObject(Expression.Property(Expression.Convert(Expression, typeof(ScriptFunction)), "Name"), Restrictions);
					case "Class":
						return new DynamicMetaObject(Expression.Constant("Function", typeof(object)), Restrictions);
				}
				return base.BindGetMember(binder);
			}
		}

		public static class Expressions
		{
			/// <summary>
			/// The reflection lookups run once per type load and are reused by every generated
			/// expression.
			/// </summary>
			private static readonly ConstructorInfo _ctor = typeof(ScriptFunction).GetConstructor(new[] { typeof(string), typeof(RuntimeScriptInformation), typeof(Delegate) });
			private static readonly MethodInfo _invoke = typeof(ScriptFunction).GetMethod("Invoke");
			private static readonly MethodInfo _setInputArgumentFinalValue = typeof(ScriptFunction).GetMethod("SetInputArgumentFinalValue");

			public static Expression New(Expression name, Expression runtimeScriptInfo, Expression function)
			{
				return Expression.New(_ctor, name, runtimeScriptInfo, function);
			}

			public static Expression Invoke(Expression function, Expression args)
			{
				return Expression.Call(Expression.Convert(function, typeof(ScriptFunction)), _invoke, args);
			}

			public static Expression SetInputArgumentFinalValue(Expression function, string argumentName, Expression value)
			{
				// The argument name is baked in as a constant. The value is converted to object to
				// match the parameter type.
				return Expression.Call(Expression.Convert(function, typeof(ScriptFunction)), _setInputArgumentFinalValue, Expression.Constant(argumentName), Expression.Convert(value, typeof(object)));
			}
		}
	}
}
