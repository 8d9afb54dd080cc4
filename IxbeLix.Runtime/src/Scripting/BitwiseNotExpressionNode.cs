 /*
  * Models the unary ~ operator: Validate requires an operand, _GetExpression passes the compiled
  * operand to the compiler's Operator as OnesComplement, and _ToTScript prints it back with
  * optional parentheses.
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
	class BitwiseNotExpressionNode : ExpressionNode
	{
		private readonly ExpressionNode _operand;

		public BitwiseNotExpressionNode( ExpressionNode operand )
		{
			_operand = operand;
		}

		[ ExcludeFromCodeCoverage ]
		public override void Validate( SourceSpan span )
		{
			base.Validate( span );

			// Without this check a null operand would only fail later, in _GetExpression or
			// _ToTScript, and not as a ScriptParserException tied to the span.
			if ( _operand == null )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionOperandIsInvalid(), span );
		}

		protected override Expression _GetExpression( ScriptCompiler compiler )
		{
			// ExpressionType.OnesComplement is bitwise for integers and logical for booleans; the
			// compiler's Operator receives the operand as it is.
			return compiler.Operator( ExpressionType.OnesComplement, _operand.GetExpression( compiler ) );
		}

		[ ExcludeFromCodeCoverage ]
		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			if ( context.ParentIsExpression )
				buffer.Append( "( " );

			// The operator is written with a space on each side and before the operand, so operand
			// x under a parent expression prints as "(  ~ x )".
			buffer.Append( " ~ " );
			_operand.ToTScript( buffer, context );

			if ( context.ParentIsExpression )
				buffer.Append( " )" );
		}
	}
 }
