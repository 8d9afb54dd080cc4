using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine
{
	/// <summary>
	/// An IValueStack is an slimly-defined interface intended to facilitate the storing and retrieving of intermediate, named values.
	/// These values are typed as objects, so any casting to or from the object-representation should be done manually by the caller, if necessary.
	/// IValueStacks are intended to be stacked by scope.  As such, there is an 'Enter' method that returns a new IValueStack that has the
	/// current IValueStack instance as its 'outer' stack.  A call to 'SetValue' and 'GetValue' on the 'inner' stack will only set values on
	/// the new, inner stack--the values are not propagated to the 'outer' stack.
	/// Never-the-less, because the 'outer' stacks are retained, a 'GetValue()' call on the 'inner' stack will yield a value set to the 'outer' stack--
	/// if a looked-up value is not found within the current stack, it tries to find it in the 'outer' stack.
	/// </summary>
	internal sealed class ValueStack : IValueStack
	{
		#region Nested types

		/// <summary>
		/// Certain operations, such as Function function-bodies and calcfield dependent action-sets, need to create expression trees that involve creating new child value stacks.  
		/// While the methods on IValueStack are fairly straightightforward, they do require first-class functions, so that the caller may pass the expression-tree-resident-function to be executed
		/// within the context of the child value stack instance.  Since we're after the lowest-performance-impact we can achieve, we pre-cache the MethodInfos and references these
		/// values to produce (throw-away-lass) MethodCallExpressions, which prevents us needing to make any method calls whatsoever into IValueStack methods.
		/// </summary>
		public static class Expressions
		{
			/// <summary>
			/// Interface MethodInfos resolved once, so built trees call through IValueStack with no
			/// reflection at run time.
			/// </summary>
			static readonly MethodInfo _getGetValueMethodInfo;
			static readonly MethodInfo _getSetValueMethodInfo;
			static readonly MethodInfo _getOuterMethodInfo;
			static readonly MethodInfo _getIndentMethodInfo;

			static Expressions()
			{
				// Used only to bind method groups; its values are never read.
				ValueStack dummy = new ValueStack();
				var iValueStackType = typeof(IValueStack);

				// Maps the ValueStack method to its IValueStack declaration, so calls dispatch on
				// any implementation.
				_getGetValueMethodInfo = new Func<string, object>(dummy.GetValue).Method.GetInterfaceDefinition(iValueStackType);
				_getSetValueMethodInfo = new Action<string, object>(dummy.SetValue).Method.GetInterfaceDefinition(iValueStackType);
				_getOuterMethodInfo = new Func<IValueStack>(dummy.Outer).Method.GetInterfaceDefinition(iValueStackType);
				_getIndentMethodInfo = new Func<IValueStack>(dummy.Indent).Method.GetInterfaceDefinition(iValueStackType);
			}

			public static Expression GetValue(Expression valueStack, String name)
			{
				return ExpressionFactory.Call(valueStack, _getGetValueMethodInfo, Expression.Constant(name));
			}

			public static Expression SetValue(Expression valueStack, string name, Expression value)
			{
				// Boxes the value to object to match the SetValue signature; value types would
				// fail the call otherwise.
				return ExpressionFactory.Call(valueStack, _getSetValueMethodInfo, Expression.Constant(name), Expression.Convert(value, typeof(Object)));
			}

			public static Expression Outer(Expression valueStack)
			{
				return ExpressionFactory.Call(valueStack, _getOuterMethodInfo);
			}

			public static Expression Indent(Expression valueStack)
			{
				return ExpressionFactory.Call(valueStack, _getIndentMethodInfo);
			}
		}
		#endregion

		private readonly object _lock;
		private readonly IValueStack _outer;
		/// <summary>
		/// Created lazily on the first SetValue, so scopes that only read never allocate a
		/// dictionary.
		/// </summary>
		private Dictionary<string, object> _values;

		private ValueStack(IValueStack outer)
		{
			_lock = new object();
			_outer = outer;
		}

		public ValueStack() : this(null) { }

		public IValueStack Outer()
		{
			return _outer;
		}

		public IValueStack Indent()
		{
			// The new scope reads through to this one, but its writes stay local.
			return new ValueStack(this);
		}

		public object GetValue(String name)
		{
			object result;
			
			// An inner name shadows the same name in outer scopes.
			if(_values != null 
			&& _values.TryGetValue(name, out result))
			{
				return result;
			}
			if(_outer != null)
			{
				return _outer.GetValue(name);
			}
			// Reaching the outermost scope without a match is an error; there is no default value.
			throw new InvalidOperationException("Stack value '" + name + "' is not defined.");
		}

		public void SetValue(string name, object value)
		{
			if(_values == null)
			{
				_values = new Dictionary<string, object>();
			}

			// Overwrites an existing name in this scope only; outer scopes are never modified.
			_values[name] = value;
		}
	}
}
