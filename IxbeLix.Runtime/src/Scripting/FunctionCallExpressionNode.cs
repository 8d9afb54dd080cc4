 /*
  * Compiles a call and prints it back as script text. _GetExpression compiles the arguments,
  * builds the call one of two ways depending on whether the target is a property member, and wraps
  * it in a block that pushes a call-stack entry, stores the result, pops the entry and yields the
  * result.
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
	class FunctionCallExpressionNode : ExpressionNode
	{
		private ExpressionNode _target;
		private List<ExpressionNode> _args;

		public FunctionCallExpressionNode( ExpressionNode target, List<ExpressionNode> arguments )
		{
			_target = target;
			_args = arguments;
		}

		public override void Validate( SourceSpan span )
		{
			base.Validate( span );

			if ( _target == null )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionTargetSpecifierSyntaxIsInvalid(), span );
			if ( _args == null )
				throw new ScriptParserException( RuntimeErrorMessageFactory.ExpressionArgumentSyntaxIsInvalid(), span );
		}

		private string FormatForCallStack()
		{
			Buffer callBuffer = new Buffer();
			TScriptWriterContext context = new TScriptWriterContext();

			ToTScript( callBuffer, context );

			return string.Format( "[{0},{1}] function: {2}",
				Span.Start.Line,
				Span.Start.Column,
				callBuffer
			);
		}

		protected override Expression _GetExpression( ScriptCompiler compiler )
		{
			// Arguments are compiled once, in order, before the target, and shared by both
			// branches.
			var argsExpr = _args.Select( arg => arg.GetExpression( compiler ) ).ToList();

			Expression invokeExpr = null;

			// For a member target the name and its receiver go to InvokeMember separately; any
			// other target is compiled to a value and invoked with a default ScriptObject ahead of
			// the arguments, filling the leading "this" parameter
			// FunctionDeclarationExpressionNode declares.
			if ( _target is PropertyMemberExpressionNode )
			{
				PropertyMemberExpressionNode prop = _target as PropertyMemberExpressionNode;

				invokeExpr = compiler.InvokeMember(
					prop.Property,
					prop.GetTarget( compiler ),
					argsExpr.ToArray()
					);
			}
			else
			{
				invokeExpr = compiler.Invoke( _target.GetExpression( compiler ), new Expression[]
							{
								new DefaultValueExpression( typeof( ScriptObject ) )
							}
						.Concat( argsExpr ).ToArray() );
			}

			var returnValue = Expression.Variable( typeof( object ) );

			Expression assignReturnValue = Expression.Assign(
				returnValue,
				invokeExpr
				);

			Expression callFrame = RuntimeScriptInformation.Expressions.Push(compiler.RuntimeScriptInfoExpr, FormatForCallStack() );
			Expression callFramePop = RuntimeScriptInformation.Expressions.Pop(compiler.RuntimeScriptInfoExpr);

			// Block order: push frame, call, pop frame, then returnValue as the block's
			// object-typed result.
			return Expression.Block( new[]
			{
				returnValue,
			},
			callFrame,
               assignReturnValue,
               callFramePop,
               returnValue
            );
		}

		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			// Write target first
			_target.ToTScript( buffer, context );

			// Open args list
			buffer.Append( "( " );

			// Make a temporary Buffer so we can reuse logic to join all the args and remove the trailing comma
			var argsBuffer = new Buffer();

			// Example: foo with arguments a and b prints as foo( a, b ), and with none as foo(  ).
			foreach ( var arg in _args )
			{
				arg.ToTScript( argsBuffer, context );
				argsBuffer.Append( ", " );
			}
			// Remove a trailing comma on the last argument (only if there was at least one passed in)
			if ( _args.Count > 0 )
				argsBuffer.RemoveTrailingComma();

			// Write everything to our resultant Buffer object
			buffer.Append( string.Format( "{0} )", argsBuffer.ToString() ) );
		}
	}
 }
