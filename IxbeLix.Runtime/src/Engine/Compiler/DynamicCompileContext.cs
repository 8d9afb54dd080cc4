using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Dependencies;

namespace IxbeLix.Runtime.Engine.Compiler
{
	/// <summary>
	/// Provides <see cref="FunctionCompileContext" /> services for function compilers that are dynamically bound to
	/// expressions created from script functions.
	/// </summary>
	internal class DynamicCompileContext : FunctionCompileContext
	{
		private DynamicBindingContext _bindingContext;

		/// <summary>
		/// The meta objects must be ParameterExpressions, otherwise the casts below throw. Their
		/// runtime Values are captured for the binding context.
		/// </summary>
		private static DynamicCompileContext Create(DynamicMetaObject contextMO, DynamicMetaObject scopeMO, DynamicMetaObject frameIdMO, DynamicMetaObject stackMO, IEnumerable<Tuple<string, DynamicMetaObject>> localMOs)
		{
			var scope = (DependencyScope)scopeMO.Value;
			var frameId = (long)frameIdMO.Value;
			var valueStack = (IValueStack)stackMO.Value;
			var ctx = new DynamicCompileContext(scope.Engine.Arguments);

			ctx._containerExpr = (ParameterExpression)contextMO.Expression;
			object contextValue = contextMO.Value;

			ctx._scopeExpr = (ParameterExpression)scopeMO.Expression;
			ctx._frameIdExpr = (ParameterExpression)frameIdMO.Expression;
			ctx._valueStackExpr = (ParameterExpression)stackMO.Expression;

			var localValues = new List<Tuple<string, object>>();

			foreach (var meta in localMOs)
			{
				// Local names must be unique, since a duplicate name fails when added to the
				// locals collection.
				ctx._locals.Add(meta.Item1, new StackValueExpression((ParameterExpression)meta.Item2.Expression));
				localValues.Add(Tuple.Create(meta.Item1, meta.Item2.Value));
			}

			ctx._bindingContext = new DynamicBindingContext(contextValue, scope, frameId, valueStack, localValues.ToArray());

			return ctx;
		}

		public override DynamicBindingContext DynamicArgumentValues => _bindingContext;

		public override IEnumerable<Expression> ToDynamicInvocationArgs()
		{
			var list = Enumerable.Empty<Expression>();

			// The outer context's arguments come first, so the invocation arguments run from the
			// outermost context to the innermost.
			if (_outer != null)
				list = _outer.ToDynamicInvocationArgs();

			return list.Concat(base.ToDynamicInvocationArgs());
		}

		/// <summary>
		/// Constructs a new instance of the <see cref="DynamicCompileContext"/> class when no
		/// outer context is available.
		/// </summary>
		protected DynamicCompileContext(RuleEngineArguments args)
			: base(args)
		{ }

		/// <summary>
		/// Constructs a new instance of the <see cref="DynamicCompileContext"/>
		/// that has an outer context from which state can be derived.
		/// </summary>
		protected DynamicCompileContext(FunctionCompileContext outer)
			: base(outer)
		{ }

		/// <summary>
		/// The layout is context, scope, frame id, value stack, local count, and then a name and
		/// value pair for each local. For example, 2 locals make 5 + 4 = 9 arguments.
		/// </summary>
		public static DynamicCompileContext MakeCompileContext(DynamicMetaObject[] args)
		{
			int offset = 0;

			var contextMO = args[offset++];
			var scopeMO = args[offset++];
			var frameIdMO = args[offset++];
			var stackMO = args[offset++];
			var localCount = (int)args[offset++].Value;
			var locals = new List<Tuple<string, DynamicMetaObject>>();

			for (int i = 0; i < localCount; i++)
				locals.Add(Tuple.Create((string)args[offset++].Value, args[offset++]));

			return Create(contextMO, scopeMO, frameIdMO, stackMO, locals);
		}
	}
}
