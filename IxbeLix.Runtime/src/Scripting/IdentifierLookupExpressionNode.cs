 /*
  * Reads a script variable by name and also serves as an assignment target; unlike
  * IdentifierDeclarationExpressionNode it resolves the name with GetVariable rather than
  * GetOrMakeVariable, and Validate rejects an empty name or a keyword.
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
	class IdentifierLookupExpressionNode : AssignableExpressionNode
	{
		private string _id;

		/// <summary>
		/// Constructor
		/// </summary>
		public IdentifierLookupExpressionNode( string identifier )
		{
			_id = identifier;
		}

		/// <summary>
		/// The raw identifier text.
		/// </summary>
		public string Id { get { return _id; } }

		public override void Validate( SourceSpan span )
		{
			base.Validate( span );

			if ( string.IsNullOrEmpty( _id ) )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionIdentifierSyntaxIsInvalid(), span );
			if ( Array.Exists( RSParser.Keywords, s => s == _id ) )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionCannotUseReservedKeywordAsIdentifier(_id), span );
		}

		protected override Expression _GetExpression( ScriptCompiler compiler )
		{
			return compiler.GetVariable( _id );
		}

		public override Expression _GetAssignmentExpression( ScriptCompiler compiler, ExpressionNode rhs )
		{
			// The target comes from the base class's GetAssignableExpression and is built before
			// the right-hand side is compiled.
			var lhs = GetAssignableExpression( compiler );
			var rhsExpression = rhs.GetExpression( compiler );

			return compiler.Assign( lhs, rhsExpression);
		}

		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			// Prints the bare name, with no parentheses in any context.
			buffer.Append( _id );
		}
	}
 }
