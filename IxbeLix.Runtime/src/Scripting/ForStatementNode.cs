/*
 * Compiles a for statement from its header (_loop) and body into a LINQ expression loop inside a
 * new variable scope. It handles two header kinds: iteration over an IEnumerable source, and the
 * declaration; condition; suffix form. The declaration is compiled first in the new scope, then
 * the body with fresh break and continue labels, then the remaining header parts. Validate rejects
 * a missing header or body, and printing indents a body that is not a block.
 */
namespace IxbeLix.Runtime.Scripting
{
	using System.Collections;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Linq.Expressions;
    using Microsoft.Scripting;

    using IxbeLix.Runtime.Engine.Compiler;
	using IxbeLix.Runtime.Engine.Logic;
	using IxbeLix.Runtime.Scripting.IntelliSense.Parser;

	internal sealed class ForStatementNode : StatementNode
	{
		private readonly ForLoopNode _loop;
		private StatementNode _stmt;

		public ForLoopNode Loop
		{
			get { return _loop; }
		}

		public StatementNode Stmt
		{
			get { return _stmt; }
		}

		public ForStatementNode(ForLoopNode loop, StatementNode statement)
		{
			_loop = loop;
			_stmt = statement;
		}

		public override bool HasReturnValue
		{
			get { return _stmt.HasReturnValue; }
		}

		public override void Validate(SourceSpan span)
		{
			base.Validate(span);
			if (_loop == null)
			{
				throw new ScriptParserException(RuntimeErrorMessageFactory.StatementSyntaxErrorInForLoopPreamble(), span);
			}
			if (_stmt == null)
			{
				throw new ScriptParserException(RuntimeErrorMessageFactory.StatementBodyOfForLoopisInvalid(), span);
			}
		}

		protected override Expression _GetExpression(ScriptCompiler compiler)
		{
			ExpressionScope eps = compiler.PushNewScope();

		    // Iteration headers always compile their declaration as a
		    // VariableDeclarationStatementNode. Step headers allow no declaration (Empty), a
		    // declaration statement, or a plain expression.
		    Expression declExpr = _loop is ForIterationLoopNode 
				? ((_loop.Declaration as VariableDeclarationStatementNode).GetExpression(compiler))
				: _loop.Declaration == null
				  	? Expression.Empty()
				  	: (_loop.Declaration is VariableDeclarationStatementNode
				  	   	? (_loop.Declaration as VariableDeclarationStatementNode).GetExpression(compiler)
				  	   	: (_loop.Declaration as ExpressionNode).GetExpression(compiler));

			// The labels are pushed only while the body is compiled, so break and continue in it
			// target this loop.
			FlowControlContext fcc = new FlowControlContext(Expression.Label(), Expression.Label());
			compiler.PushFlowControlContext(fcc);
			Expression body = _stmt.GetExpression(compiler);
			compiler.PopFlowControlContext();

			Expression loop;
			if (_loop is ForIterationLoopNode)
			{
				// The loop variable is the first declared name, typed object, and each element is
				// assigned to it before the body runs.
				Expression varExpr = compiler.GetOrMakeVariable(((_loop.Declaration as VariableDeclarationStatementNode).DeclaredVariableNames.ElementAt(0)), typeof (object));
				Expression sourceExpr = Expression.Convert((_loop as ForIterationLoopNode).Source.GetExpression(compiler), typeof (IEnumerable));
				ParameterExpression enumerator = Expression.Variable(typeof (IEnumerator));
				// GetEnumerator is called once, after the declaration runs. MoveNext gates each
				// pass and jumps to BreakLabel when it returns false. Example: a two-element
				// source runs the body twice, and the third MoveNext ends the loop.
				Expression initEnumerator = Expression.Assign(enumerator, TypeUtils.Expressions.GetEnumerator(sourceExpr));
				Expression assign = compiler.Assign(varExpr, TypeUtils.Expressions.Current(enumerator));
				loop =
					Expression.Loop(
						Expression.IfThenElse(
							TypeUtils.Expressions.MoveNext(enumerator),
							Expression.Block(
								assign,
								body,
								Expression.Empty()),
							Expression.Goto(fcc.BreakLabel)),
						fcc.BreakLabel, fcc.ContinueLabel);
				// The enumerator is a variable of this block, while the loop variable comes from
				// the compiler's scope.
				loop = Expression.Block(new[] { enumerator }, new[] { declExpr, initEnumerator, loop });
			}
			else
			{
			    // Any header that is not an iteration header is treated as a ForStepLoopNode.
			    ForStepLoopNode forLoop = _loop as ForStepLoopNode;

				// A missing condition compiles to true, so the loop runs until something jumps out
				// of it.
				Expression condition = forLoop.Condition != null
					? Expression.Convert(forLoop.Condition.GetExpression(compiler), typeof (bool))
					: Function.TrueExpression;
				Expression suffix = forLoop.Suffix != null
					? forLoop.Suffix.GetExpression(compiler)
					: Expression.Empty();
				// continue jumps to just before the suffix, so the suffix still runs on a continue.
				loop =
					Expression.Loop(
						Expression.IfThenElse(
							condition,
							Expression.Block(
								body,
								Expression.Label(fcc.ContinueLabel),
								suffix,
								Expression.Empty()),
							Expression.Goto(fcc.BreakLabel)),
						fcc.BreakLabel);
				// The declaration runs once, before the loop starts.
				loop = Expression.Block(declExpr, loop);
			}

			// FinishScope runs before PopScope, so the variables declared in the header and body
			// belong to this scope.
			Expression result = eps.FinishScope(loop );
			compiler.PopScope();
			return result;
		}

		public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
		{
			_loop.ToTScript(buffer, context);
			// Block bodies print their own braces, and other bodies are indented one level under
			// the header.
			if (_stmt is BlockStatementNode)
			{
				_stmt.ToTScript(buffer, context);
			}
			else
			{
				buffer.Indent();
				_stmt.ToTScript(buffer, context);
				buffer.Outdent();
			}
		}

		internal override Node Accept(AbstractSyntaxTreeVisitor visitor)
		{
			return visitor.VisitFor(this);
		}

		[ExcludeFromCodeCoverage]
		internal override void Recover()
		{
			if (_stmt == null) _stmt = new BlockStatementNode(new System.Collections.Generic.List<StatementNode>());
		}
	}
}
