/*
 * Represents a braced sequence of statements. It compiles them into one expression block,
 * optionally inside a fresh variable scope, and writes them back as indented script text between
 * braces. GetExpression caches the compiled result in the inherited _cachedExpression and, unlike
 * the StatementNode version, adds no source-location assignment in front. Recover replaces null
 * entries in the list with empty blocks.
 */
namespace IxbeLix.Runtime.Scripting
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Linq.Expressions;

	using Microsoft.Scripting;

	using IxbeLix.Runtime.Engine.Compiler;
	using IxbeLix.Runtime.Scripting.IntelliSense.Parser;

	internal class BlockStatementNode : StatementNode
	{
		private List<StatementNode> _stmts;

		public BlockStatementNode(List<StatementNode> statements)
		{
			// Scoping is on by default. A caller that sets this to false gets the statements
			// compiled in whatever scope is current on the compiler.
			this.UseWrappingScope = true;
			_stmts = statements;
		}

		public bool UseWrappingScope
		{
			// The getter is private, so only this class reads the flag.
			private get;
			set;
		}

		public override bool HasReturnValue
		{
			// True if any statement reports a return value; an empty list gives false.
			get { return _stmts.Any(stmt => stmt.HasReturnValue); }
		}

		public override void Validate(SourceSpan span)
		{
			base.Validate(span);
			if (_stmts == null)
			{
				throw new ScriptParserException(RuntimeErrorMessageFactory.StatementBlockSyntaxIsInvalid(), span);
			}
		}

		public override Expression GetExpression(ScriptCompiler compiler)
		{
			// The block is built once, and later calls return the same Expression object.
			if (_cachedExpression == null)
			{
				_cachedExpression = this._GetExpression(compiler);
			}
			return _cachedExpression;
		}

		protected override Expression _GetExpression(ScriptCompiler compiler)
		{
			// This is deferred in a lambda so that, when scoped, the statements are compiled after
			// PushNewScope. An empty or null list gives Expression.Empty(), and null entries
			// compile to Empty() as well.
			Func<Expression> getExpression = () =>
			                                 _stmts == null || _stmts.Count == 0
			                                 	? Expression.Empty()
                                                 : Expression.Block(
			                                 		_stmts.Select(stmt =>
			                                 		              stmt == null
			                                 		              	? Expression.Empty()
                                                                       : stmt.GetExpression(compiler)
			                                 			));

		    if (this.UseWrappingScope)
		    {
		        ExpressionScope eps = compiler.PushNewScope();
		        // FinishScope receives the compiled block before PopScope, so the statements are
		        // compiled while the new scope is current.
		        Expression expr = eps.FinishScope(getExpression());
		        compiler.PopScope();
                return expr;
            }

		    return getExpression();
		}

		public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
		{
			buffer.AppendLine("{");
			buffer.Indent();
			this._stmts.ForEach(
				stmt => stmt.ToTScript(buffer, context));
			buffer.Outdent(); 
			buffer.AppendLine("}");
			// The closing brace is followed by an extra line break, which leaves a blank line
			// after the block.
			buffer.Append("\r\n");
		}

		internal List<StatementNode> Stmts
		{
			get { return _stmts; }
		}

		internal override Node Accept(AbstractSyntaxTreeVisitor visitor)
		{
			return visitor.VisitBlock(this);
		}

		[ExcludeFromCodeCoverage]
		internal override void Recover()
		{
			for (int i = 0; i < _stmts.Count; i++)
			{
				if (_stmts[i] == null) _stmts[i] = new BlockStatementNode(new List<StatementNode>());
			}
		}
	}
}
