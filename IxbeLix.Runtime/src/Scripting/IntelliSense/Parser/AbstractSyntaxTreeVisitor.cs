/*
 * Provides a base visitor for the IntelliSense syntax tree that rebuilds nodes only where
 * something changed. Each public Visit overload hands the visitor to the node's Accept, which
 * routes to one of the Visit* handlers below. Most handlers visit a node's children and return the
 * original node when every child comes back as the same reference; otherwise they build a new node
 * of the same kind from the visited children. The list helpers copy a list only on its first
 * changed element. Unchanged lists therefore keep their identity, so parents can compare them by
 * reference. Subclasses override individual handlers to replace or inspect nodes.
 */
using System;
using System.Collections.Generic;

namespace IxbeLix.Runtime.Scripting.IntelliSense.Parser
{
	internal abstract class AbstractSyntaxTreeVisitor
	{
		/// <summary>
		/// A null node yields null without dispatch; otherwise the result is whatever the node's
		/// Accept returns for this visitor.
		/// </summary>
		public Node Visit(Node node)
		{
			return node?.Accept(this);
		}

		public Node Visit(StatementNode node)
		{
			return node?.Accept(this);
		}

		/// <summary>
		/// Copy-on-write scan. While each visited element is the same reference as the original,
		/// nothing is allocated. At the first change, for example index 2 of 5, it allocates an
		/// array of 5, copies elements 0 and 1 from the original, stores the new value at 2, and
		/// then stores every later result. An unchanged or empty list comes back as the same list
		/// instance. Elements must be non-null, and Accept must return a StatementNode or the cast
		/// throws.
		/// </summary>
		protected List<StatementNode> Visit(List<StatementNode> nodes)
		{
			StatementNode[] retVals = null;
			for (int idx = 0, count = nodes.Count; idx < count; ++idx)
			{
				var val = (StatementNode)nodes[idx].Accept(this);
				if (retVals != null)
				{
					retVals[idx] = val;
				}
				else if (val != nodes[idx])
				{
					retVals = new StatementNode[count];
					for (int retValIndex = 0; retValIndex < idx; ++retValIndex)
						retVals[retValIndex] = nodes[retValIndex];
					retVals[idx] = val;
				}
			}

			return retVals != null
						? new List<StatementNode>(retVals)
						: nodes;
		}

		/// <summary>
		/// Same copy-on-first-change scan as the statement overload, with results cast to
		/// ExpressionNode.
		/// </summary>
		protected List<ExpressionNode> Visit(List<ExpressionNode> nodes)
		{
			ExpressionNode[] retVals = null;
			for (int idx = 0, count = nodes.Count; idx < count; ++idx)
			{
				var val = (ExpressionNode)nodes[idx].Accept(this);
				if (retVals != null)
				{
					retVals[idx] = val;
				}
				else if (val != nodes[idx])
				{
					retVals = new ExpressionNode[count];
					for (int retValIndex = 0; retValIndex < idx; ++retValIndex)
						retVals[retValIndex] = nodes[retValIndex];
					retVals[idx] = val;
				}
			}

			return retVals != null
						? new List<ExpressionNode>(retVals)
						: nodes;
		}

		/// <summary>
		/// Generic form of the same scan for element types without Accept, such as case clauses,
		/// using the supplied per-element visitor. The change test is by reference only.
		/// </summary>
		protected static List<T> Visit<T>(List<T> nodes, Func<T, T> elementVisitor)
		{
			T[] retVals = null;
			for (int idx = 0, count = nodes.Count; idx < count; ++idx)
			{
				var val = elementVisitor.Invoke(nodes[idx]);
				if (retVals != null)
				{
					retVals[idx] = val;
				}
				else if (!ReferenceEquals(val, nodes[idx]))
				{
					retVals = new T[count];
					for (int retValIndex = 0; retValIndex < idx; ++retValIndex)
						retVals[retValIndex] = nodes[retValIndex];
					retVals[idx] = val;
				}
			}
			return retVals != null
						? new List<T>(retVals)
						: nodes;
		}

		protected internal virtual Node Visit(ExpressionNode node)
		{
			return node?.Accept(this);
		}

		/// <summary>
		/// Unlike Visit, this does not tolerate null; child traversal is left to the node's
		/// VisitChildren.
		/// </summary>
		protected internal virtual Node VisitNode(Node node)
		{
			return node.VisitChildren(this);
		}

		protected internal virtual Node VisitBlock(BlockStatementNode node)
		{
			Visit(node.Stmts);
			return node;
		}

		protected internal virtual Node VisitStatement(StatementNode node)
		{
			return node;
		}

		protected internal virtual Node VisitAssignment(AssignmentExpressionNode node)
		{
			// The results go through "as", so a handler that returns a non-expression yields null
			// here and counts as a change on the next line.
			var lhs = Visit(node.Lhs) as ExpressionNode;
			var rhs = Visit(node.Rhs) as ExpressionNode;
			if (lhs == node.Lhs && rhs == node.Rhs)
				return node;

			return new AssignmentExpressionNode(lhs, rhs);
		}

		protected internal virtual Node VisitVariableDeclaration(VariableDeclarationStatementNode node)
		{
			Visit(node.Decls);
			return node;
		}

		protected internal virtual Node VisitExpression(ExpressionStatementNode node)
		{
			Visit(node.Expr);
			return node;
		}

		protected internal virtual Node VisitFunctionDeclaration(FunctionDeclarationExpressionNode node)
		{
			// The body goes straight to VisitBlock rather than through Accept. Name and arguments
			// are carried over without being visited.
			var body = VisitBlock(node.Body) as BlockStatementNode;
			if (body == node.Body)
				return node;

			return new FunctionDeclarationExpressionNode(node.Name, node.Args, body);
		}

		protected internal virtual Node VisitMember(PropertyMemberExpressionNode node)
		{
			var lhs = Visit(node.Lhs) as ExpressionNode;
			if (lhs == node.Lhs)
				return node;
			return new PropertyMemberExpressionNode(lhs, node.Property);
		}

		protected internal virtual Node VisitTry(TryStatementNode node)
		{
			var stmts = Visit(node.Stmt) as BlockStatementNode;
			var catchClause = Visit(node.CatchClause) as CatchClauseNode;
			var finallyClause = Visit(node.FinallyClause) as FinallyClauseNode;

			if (stmts == node.Stmt &&
				catchClause == node.CatchClause &&
				finallyClause == node.FinallyClause)
				return node;

			return new TryStatementNode(stmts, catchClause, finallyClause);
		}

		protected internal virtual Node VisitFor(ForStatementNode node)
		{
			var forLoop = Visit(node.Loop) as ForLoopNode;
			var stmt = Visit(node.Stmt) as StatementNode;
			if (forLoop == node.Loop && stmt == node.Stmt)
				return node;

			return new ForStatementNode(forLoop, stmt);
		}

		protected internal virtual Node VisitForLoop(ForStepLoopNode node)
		{
			var decl = node.Declaration;
			// The declaration slot holds either an expression or a statement, so it is routed to
			// the matching Visit overload. Any other kind is kept as is.
			if (node.Declaration is ExpressionNode)
			{
				decl = Visit(node.Declaration as ExpressionNode) as ExpressionNode;
			}
			else if (node.Declaration is StatementNode)
			{
				decl = Visit(node.Declaration as StatementNode) as StatementNode;
			}
			var cond = Visit(node.Condition) as ExpressionNode;
			var suffixExpr = Visit(node.Suffix) as ExpressionNode;
			if (decl == node.Declaration && cond == node.Condition && suffixExpr == node.Suffix)
				return node;

			return new ForStepLoopNode(decl, cond, suffixExpr);
		}

		protected internal virtual Node VisitForIterationLoop(ForIterationLoopNode node)
		{
			var source = Visit(node.Source) as ExpressionNode;
			if (source == node.Source)
				return node;

			return new ForIterationLoopNode(source);
		}

		protected internal virtual Node VisitDo(DoStatementNode node)
		{
			var cond = Visit(node.Condition) as ExpressionNode;
			var stmt = Visit(node.Stmt) as StatementNode;
			if (cond == node.Condition && stmt == node.Stmt)
				return node;

			return new DoStatementNode(cond, stmt);
		}

		protected internal virtual Node VisitWhile(WhileStatementNode node)
		{
			var cond = Visit(node.Condition) as ExpressionNode;
			var stmt = Visit(node.Stmt) as StatementNode;
			if (cond == node.Condition && stmt == node.Stmt)
				return node;

			return new WhileStatementNode(cond, stmt);
		}

		protected internal virtual Node VisitSwitch(SwitchStatementNode node)
		{
			var target = Visit(node.Target) as ExpressionNode;
			// Cases go through the generic list helper with VisitSwitchCase, so the list keeps its
			// identity when no clause changes and the reference comparison below holds.
			var cases = Visit(node.CaseClauses, VisitSwitchCase);
			var defaultClause = Visit(node.DefaultClause) as DefaultClauseNode;

			if (target == node.Target && cases == node.CaseClauses && defaultClause == node.DefaultClause)
				return node;

			return new SwitchStatementNode(target, cases, defaultClause);
		}

		protected internal virtual CaseClauseNode VisitSwitchCase(CaseClauseNode node)
		{
			var matchValue = Visit(node.MatchValue) as ExpressionNode;
			var lst = Visit(node.Statements);

			// ReferenceEquals is enough because the list overload of Visit returns the same
			// instance when no statement changed.
			if (matchValue == node.MatchValue && ReferenceEquals(lst, node.Statements))
				return node;

			return new CaseClauseNode(matchValue, lst);
		}

		protected internal virtual Node VisitSwitchDefault(DefaultClauseNode node)
		{
			var lst = Visit(node.Statements);
			if (ReferenceEquals(lst, node.Statements))
				return node;

			return new DefaultClauseNode(lst);
		}

		protected internal virtual Node VisitCatch(CatchClauseNode node)
		{
			var stmt = Visit(node.Statement) as BlockStatementNode;
			if (stmt == node.Statement)
				return node;

			return new CatchClauseNode(stmt);
		}

		protected internal virtual Node VisitFinally(FinallyClauseNode node)
		{
			var stmt = Visit(node.Statement) as BlockStatementNode;
			if (stmt == node.Statement)
				return node;

			return new FinallyClauseNode(stmt);
		}

		protected AbstractSyntaxTreeVisitor()
		{
		}
	}
}
