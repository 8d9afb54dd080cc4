 /*
  * Models the binary & operator in the script syntax tree: Validate rejects a missing operand,
  * _GetExpression lowers both operands through the compiler's Operator with ExpressionType.And,
  * and _ToTScript prints the node back as script text.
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
	class BitwiseAndExpressionNode : ExpressionNode
	{
		private readonly ExpressionNode _lhs;
		private readonly ExpressionNode _rhs;

		public BitwiseAndExpressionNode( ExpressionNode lhs, ExpressionNode rhs )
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
			// Arguments evaluate left to right, so the left operand is compiled before the right.
			return compiler.Operator( ExpressionType.And,
				_lhs.GetExpression( compiler ),
				_rhs.GetExpression( compiler ) );
		}

		[ ExcludeFromCodeCoverage ]
		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			// Parentheses appear only under a parent expression, so a & b nested in another
			// operator prints as ( a & b ); both operands get the same context.
			if ( context.ParentIsExpression )
				buffer.Append( "( " );

			_lhs.ToTScript( buffer, context );
			buffer.Append( " & " );
			_rhs.ToTScript( buffer, context );

			if ( context.ParentIsExpression )
				buffer.Append( " )" );
		}
	}
 }
