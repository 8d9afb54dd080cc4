 /*
  * Models the binary | operator: Validate rejects a null side, _GetExpression combines the two
  * compiled sides through the compiler's Operator with ExpressionType.Or, and _ToTScript writes
  * the expression as script text.
  */
 using System;
 using System.Linq;
 using Microsoft.Scripting;
 using System.Linq.Expressions;
 using System.Diagnostics.CodeAnalysis;
 using System.Reflection;
 using BindingFlags = System.Reflection.BindingFlags;
 using LabelTarget = System.Linq.Expressions.LabelTarget;

namespace IxbeLix.Runtime.Scripting
{
	class BitwiseOrExpressionNode : ExpressionNode
	{
		private readonly ExpressionNode _lhs;
		private readonly ExpressionNode _rhs;

		public BitwiseOrExpressionNode( ExpressionNode lhs, ExpressionNode rhs )
		{
			_lhs = lhs;
			_rhs = rhs;
		}

		[ ExcludeFromCodeCoverage ]
		public override void Validate( SourceSpan span )
		{
			base.Validate( span );

			if ( _lhs == null )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionLeftHandSideIsInvalid(), span );
			if ( _rhs == null )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionRightHandSideIsInvalid(), span );
		}

		protected override Expression _GetExpression( ScriptCompiler compiler )
		{
			// The left side's GetExpression runs first because C# evaluates arguments in order.
			return compiler.Operator( ExpressionType.Or,
				_lhs.GetExpression( compiler ),
				_rhs.GetExpression( compiler ) );
		}

		[ ExcludeFromCodeCoverage ]
		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			// Only a parent expression triggers the parentheses: a | b nested in another operator
			// prints as ( a | b ), and at top level as a | b.
			if ( context.ParentIsExpression )
				buffer.Append( "( " );

			_lhs.ToTScript( buffer, context );
			buffer.Append( " | " );
			_rhs.ToTScript( buffer, context );

			if ( context.ParentIsExpression )
				buffer.Append( " )" );
		}
	}
 }
