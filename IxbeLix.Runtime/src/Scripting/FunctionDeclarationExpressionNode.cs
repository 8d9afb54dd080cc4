 /*
  * Compiles a named or anonymous script function into a ScriptFunction value assigned to a
  * variable, and prints it as a header plus body. _GetExpression opens a method scope holding
  * "this" and the arguments, compiles the body in a try/finally against a return label, closes the
  * scope, and wraps the method with the name and runtime script information. IsNil and Recover
  * handle a missing body, and Accept hands the node to an IntelliSense visitor.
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
 using IxbeLix.Runtime.Scripting.IntelliSense.Parser;

namespace IxbeLix.Runtime.Scripting
{
	class FunctionDeclarationExpressionNode : ExpressionNode
	{
		private readonly string _name;
		private readonly List<string> _args;
		private BlockStatementNode _body;

		/// <summary>
		/// Exposes the function's name, arguments and body.
		/// </summary>
		public string Name { get { return _name; } }
		public List<string> Args { get { return _args; } }
		public BlockStatementNode Body { get { return _body; } }

		/// <summary>
		/// Constructor to create a declaration
		/// </summary>
		public FunctionDeclarationExpressionNode( string functionName, List<string> arguments, BlockStatementNode body )
		{
			_name = functionName;
			_args = arguments;
			_body = body;
		}

		public override void Validate( SourceSpan span )
		{
			base.Validate( span );

			if ( _args == null )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionFunctionArgumentSyntaxIsInvalid(), span );
			if ( _body == null )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionFunctionBodySyntaxIsInvalid(), span );
			// Only a non-empty name is checked against RSParser.Keywords; an anonymous function
			// skips the check.
			if ( !string.IsNullOrEmpty( _name ) && Array.Exists( RSParser.Keywords, s => s == _name ) )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionCannotUseReservedKeywordAsFunctionName(_name), span );
		}

		public override bool IsNil
		{
			get { return _body == null; }
		}

		protected override Expression _GetExpression( ScriptCompiler compiler )
		{
			Expression decl;
			bool unnamed = string.IsNullOrEmpty( _name );

			// The variable is resolved before the method scope is pushed, so a named function
			// lands in the enclosing scope; an anonymous one gets a temporary.
			if ( unnamed )
				decl = compiler.DeclareTempVariable( typeof( object ) );
			else
				decl = compiler.GetOrMakeVariable( _name, typeof( object ) );

			MethodScope scope = (MethodScope) compiler.PushNewMethodScope();
			// "this" is created before the declared arguments, matching the extra leading value
			// FunctionCallExpressionNode passes to non-member calls.
			scope.CreateParameter( "this", typeof( object ) );
			_args.ForEach( arg =>
			               	{
			               		scope.CreateParameter( arg, typeof( object ) );
			               	} );

			_body.UseWrappingScope = false;

			// Placed in the finally, so each argument's final value goes to
			// SetInputArgumentFinalValue however the body exits; with no arguments an empty
			// expression is used.
			Expression inArgFinalize = Expression.Empty();
			if (_args.Any())
				inArgFinalize = Expression.Block(
					_args.Select(arg => ScriptFunction.Expressions.SetInputArgumentFinalValue(decl, arg, compiler.GetVariable(arg)))
				);

			Type returnType = _body.HasReturnValue ? typeof( object ) : typeof( void );

			// The label sits on the compiler's stack only while the body compiles, so nodes inside
			// the body see this function's label.
			LabelTarget labelTarget = Expression.Label( returnType );
			compiler.PushFunctionReturnLabel( labelTarget );

			// Falling off the end yields a default object when the body has a return value, and
			// nothing otherwise.
			LabelExpression returnLabel = Expression.Label( labelTarget, _body.HasReturnValue ? new DefaultValueExpression(typeof(object)) : Expression.Empty() );

			Expression body = Expression.TryFinally(
				Expression.Block( _body.GetExpression( compiler ), returnLabel ),
				inArgFinalize );
			compiler.PopFunctionReturnLabel();

			scope.ReturnType = returnType;
			Expression methodScope = scope.FinishScope( body );

			// Popped only after FinishScope has built the method from this scope.
			compiler.PopScope();

			return compiler.Assign( decl,
				ScriptFunction.Expressions.New( unnamed ? new DefaultValueExpression(typeof(string)) : Expression.Constant( _name ), compiler.RuntimeScriptInfoExpr,
				methodScope ) );
		}

		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			// Example: add with arguments a and b prints "function add( a, b )"; an anonymous one
			// prints "function ( a, b )".
			buffer.AppendLine( string.Format( "function {0}( {1} )",
				string.IsNullOrEmpty( _name ) ? string.Empty : _name,
				string.Join( ", ", _args.ToArray() ) ) );

			_body.ToTScript( buffer, context );
		}

		[ ExcludeFromCodeCoverage ]
		internal override void Recover()
		{
			// Giving a nil function an empty body makes IsNil false afterwards.
			if ( IsNil )
				_body = new BlockStatementNode( new List<StatementNode>() );
		}

		internal override Node Accept( IntelliSense.Parser.AbstractSyntaxTreeVisitor visitor )
		{
			return visitor.VisitFunctionDeclaration( this );
		}
	}
 }
