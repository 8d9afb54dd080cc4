/*
 * Expression nodes that the script compiler reduces to plain LINQ expressions: one reads or writes
 * a named global in a string-to-object dictionary, the other reads the root prototype from runtime
 * information. Reads of a global fail through an expression supplied by the caller when the name
 * is absent.
 */
namespace IxbeLix.Runtime.Scripting
{
	using System;
	using System.Linq.Expressions;
	using IxbeLix.Runtime.Engine.Compiler;

	internal class GlobalVariableExpression : Expression
	{
		private readonly Expression _globalsExpr;
		private readonly string _name;
		/// <summary>
		/// Given the missing name, returns the expression that raises the unresolved-name error.
		/// </summary>
		private readonly Func<string, Expression> _getThrowCannotResolveNameExpr;

		public GlobalVariableExpression(string name, Expression globalsExpr, Func<string, Expression> getThrowCannotResolveNameExpr)
		{
			_name = name;
			_globalsExpr = globalsExpr;
			_getThrowCannotResolveNameExpr = getThrowCannotResolveNameExpr;
		}

		public Expression GetAssignmentExpression(Expression rhs)
		{
			// Writing goes through the dictionary setter, which adds the name or overwrites its
			// current value.
			return ExpressionFactory.Call(
				_globalsExpr, 
				typeof(System.Collections.Generic.Dictionary<string, object>).GetMethod(ReflectedNames.SetIndexer), 
				Expression.Constant(_name), 
				rhs);
		}

		public override ExpressionType NodeType => ExpressionType.Extension;

		public override Type Type => typeof(object);

		public override bool CanReduce => true;

		public override Expression Reduce()
		{
			var variable = Expression.Variable(typeof(object));

			// On a hit the looked-up value is the result; on a miss the supplied throw expression
			// runs, and the default object only gives the block its object type.
			var expression = Expression.Condition(
				UdfFunctionExpressions.DictionaryTryGetValue<string, object>(_globalsExpr, _name, variable), 
				variable,
				Expression.Block(_getThrowCannotResolveNameExpr.Invoke(_name), new DefaultValueExpression(typeof(object)))
			);
            
            // The temporary is declared in its own block so each reduced read has a separate out
            // variable.
            return Expression.Block(new[] { variable }, expression);
		}

	}

	internal class RootPrototypeExpression : Expression
	{
		private readonly Expression _runtimeInfoExpr;

		public RootPrototypeExpression(Expression runtimeInfoExpr)
		{
			_runtimeInfoExpr = runtimeInfoExpr;
		}

		public override bool CanReduce => true;

		public override ExpressionType NodeType => ExpressionType.Extension;

		public override Type Type => typeof(ScriptObject);

		public override Expression Reduce()
		{
			// Reduces to a read of RootPrototype on the runtime information expression given at
			// construction.
			return ExpressionFactory.Property<RuntimeScriptInformation>(this._runtimeInfoExpr, rsi => rsi.RootPrototype);
		}
	}
}
