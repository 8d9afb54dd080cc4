/*
 * Per-run script state that compiled expression trees reach through a RuntimeScriptInformation
 * parameter: the root prototype, the Util object built from the element context by Interop.Make,
 * the current source location and two stacks. Expressions.Push and Expressions.Pop embed calls
 * that keep the call-stack strings, which ScriptRuntimeException copies for its trace. The
 * script-function stack limits how deeply one function may nest in itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using Microsoft.Scripting;


namespace IxbeLix.Runtime.Scripting
{
	internal class RuntimeScriptInformation
	{
		private readonly IElementContext _context;

		private readonly Stack<string> _callStack = new Stack<string>();
		private readonly Stack<ScriptFunction> _scriptStack = new Stack<ScriptFunction>();

		private RuntimeScriptInformation()
		{
		}

		public RuntimeScriptInformation(IElementContext context)
		{
			_context = context;
			RootPrototype = new ScriptObject { Class = "__RootPrototype" };
			Util = Interop.Make(context);
		}

		public void PushScriptFunctionInvocation(ScriptFunction func)
		{
			// Only entries equal to func are counted, so the limit applies to each function
			// separately. Once that many invocations of the function are on the stack, the next
			// push throws instead of pushing.
			if (_scriptStack.Count(f => f == func) == Constants.LogicalThreadStackDepthLimit)
				throw new NotSupportedException(RuntimeErrorMessageFactory.MaxScriptFunctionRecursionExceeded().ErrorMessage);
			_scriptStack.Push(func);
		}

		public void PopScriptFunctionInvocation()
		{
			_scriptStack.Pop();
		}

		[Obfuscation]
		public void PushFunctionCall(string callStackInfo)
		{
			_callStack.Push(callStackInfo);
		}

		[Obfuscation]
		public void PopFunctionCall()
		{
			_callStack.Pop();
		}

		public static class Expressions
		{
			private static readonly MethodInfo PushMethodInfo;
			private static readonly MethodInfo PopMethodInfo;

			static Expressions()
			{
				// This instance is thrown away; it exists only to take the MethodInfo of the two
				// instance methods. The generated calls run them on whatever instance the
				// runtimeScriptInfo expression yields.
				var rsi = new RuntimeScriptInformation();
				PushMethodInfo = ((Action<string>)rsi.PushFunctionCall).Method;
				PopMethodInfo = ((Action)rsi.PopFunctionCall).Method;
			}

			public static System.Linq.Expressions.Expression Push(System.Linq.Expressions.Expression runtimeScriptInfo, string callStackInfo)
			{
				return System.Linq.Expressions.Expression.Call(runtimeScriptInfo, PushMethodInfo, System.Linq.Expressions.Expression.Constant(callStackInfo));
			}

			public static System.Linq.Expressions.Expression Pop(System.Linq.Expressions.Expression runtimeScriptInfo)
			{
				return System.Linq.Expressions.Expression.Call(runtimeScriptInfo, PopMethodInfo);
			}
		}

		public IEnumerable<string> CallStack
		{
			get { return _callStack; }
		}

		public ScriptObject RootPrototype { get; set; }
		public SourceSpan SourceLocation { get; set; }
		public ScriptObject Util { get; private set; }
	}
}
