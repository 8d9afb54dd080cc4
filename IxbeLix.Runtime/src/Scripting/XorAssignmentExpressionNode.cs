 /*
  * Compiles a ^= b by reusing the xor node and the left side's assignment logic, and prints it
  * back with the ^= operator.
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
	class XorAssignmentExpressionNode : ExpressionNode
	{
		private readonly ExpressionNode _lhs;
		private readonly ExpressionNode _rhs;

		public XorAssignmentExpressionNode( ExpressionNode lhs, ExpressionNode rhs )
		{
			_lhs = lhs;
			_rhs = rhs;
		}

		[ ExcludeFromCodeCoverage ]
		public override void Validate( SourceSpan span )
		{
			base.Validate( span );

			// These checks report the assignment error messages, not the expression ones the plain
			// xor node uses.
			if ( _lhs == null )
				throw new ScriptParserException( RuntimeErrorMessageFactory.AssignmentLeftHandSideIsInvalid(), span );
			if ( _rhs == null )
				throw new ScriptParserException( RuntimeErrorMessageFactory.AssignmentRightHandSideIsInvalid(), span );
		}

		protected override Expression _GetExpression( ScriptCompiler compiler )
		{
			// The new BitwiseXorExpressionNode takes the same _lhs and _rhs, so _lhs serves both
			// as the assignment target and as the xor's left operand: a ^= b compiles like a = a ^
			// b.
			var node = new BitwiseXorExpressionNode( _lhs, _rhs );
			return _lhs.GetAssignmentExpression( compiler, node );
		}

		[ ExcludeFromCodeCoverage ]
		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			if ( context.ParentIsExpression )
				buffer.Append( "( " );

			_lhs.ToTScript( buffer, context );
			buffer.Append( " ^= " );
			_rhs.ToTScript( buffer, context );

			if ( context.ParentIsExpression )
				buffer.Append( " )" );
		}
	}
 }
