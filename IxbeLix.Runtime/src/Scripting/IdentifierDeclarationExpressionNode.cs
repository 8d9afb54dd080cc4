 /*
  * Declares a script variable: compiled alone it creates or reuses the variable and assigns it a
  * default object value, and as an assignment target it assigns the compiled right-hand side
  * instead.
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
	class IdentifierDeclarationExpressionNode : AssignableExpressionNode
	{
		private string _id;

		/// <summary>
		/// Constructor
		/// </summary>
		public IdentifierDeclarationExpressionNode( string identifier )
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
			var variable = compiler.GetOrMakeVariable( _id, typeof( object ));
			
			// Declaring without a value resets an existing variable of the same name to the
			// default, not only a new one.
			return compiler.Assign( variable, new DefaultValueExpression( typeof(object) ) );
		}

		public override Expression _GetAssignmentExpression( ScriptCompiler compiler, ExpressionNode rhs )
		{
			// The variable is resolved before the right-hand side is compiled, so an initializer
			// naming the same identifier finds it already created.
			var variable = compiler.GetOrMakeVariable( _id, typeof( object ) );
			var rhsExpression = rhs.GetExpression( compiler );

			return compiler.Assign( variable, rhsExpression );
		}

		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			buffer.Append( _id );
		}
	}
 }
