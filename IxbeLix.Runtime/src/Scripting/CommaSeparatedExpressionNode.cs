 /*
  * Holds a list of expressions written with commas between them; it compiles them into one block
  * whose value is the last expression's, and prints them joined by ", " with no surrounding
  * parentheses.
  */
 using System;
 using System.Collections.Generic;
 using System.Linq;
 using Microsoft.Scripting;
 using System.Linq.Expressions;
 using System.Diagnostics.CodeAnalysis;
 using System.Reflection;
 using BindingFlags = System.Reflection.BindingFlags;
 using LabelTarget = System.Linq.Expressions.LabelTarget;

namespace IxbeLix.Runtime.Scripting
{
	class CommaSeparatedExpressionNode : ExpressionNode
	{
		private List<ExpressionNode> _exprs;

		public CommaSeparatedExpressionNode( List<ExpressionNode> exprs )
		{
			_exprs = exprs;
		}

		public override void Validate( SourceSpan span )
		{
			base.Validate( span );

			if ( _exprs == null )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionComplexSyntaxIsInvalid(), span );
		}

		protected override Expression _GetExpression( ScriptCompiler compiler )
		{
			// The expressions run in list order; Expression.Block throws ArgumentException when
			// the list is empty.
			return Expression.Block( _exprs.Select( node => node.GetExpression( compiler ) ) );
		}

		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			var argsBuffer = new Buffer();

			// Each item is followed by ", " and the final separator is trimmed afterwards, so
			// items a and b print as a, b.
			foreach ( var arg in _exprs )
			{
				arg.ToTScript( argsBuffer, context );
				argsBuffer.Append(", ");
			}
			// Remove a trailing comma on the last argument (only if there was at least one passed in)
			if ( _exprs.Count > 0 )
				argsBuffer.RemoveTrailingComma();

			// Write everything to our resultant Buffer object
			buffer.Append( argsBuffer.ToString() );
		}
	}
 }
