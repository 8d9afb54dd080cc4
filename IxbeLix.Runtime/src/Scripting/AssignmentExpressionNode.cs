/*
 * Represents plain `lhs = rhs`: compiling passes the right operand unchanged to the left operand's
 * GetAssignmentExpression, which builds the store. Validate rejects missing operands, while
 * Recover fills them with NullExpressionNode instances instead. Lhs and Rhs expose the operands,
 * and Accept routes the node to a visitor's VisitAssignment.
 */
using System.Linq.Expressions;
using System.Diagnostics.CodeAnalysis;
using IxbeLix.Runtime.Scripting.IntelliSense.Parser;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
  internal class AssignmentExpressionNode : ExpressionNode
  {
    private ExpressionNode _lhs;
    private ExpressionNode _rhs;

    public AssignmentExpressionNode(ExpressionNode lhs, ExpressionNode rhs)
    {
      this._lhs = lhs;
      this._rhs = rhs;
    }

    [ExcludeFromCodeCoverage]
    public override void Validate(SourceSpan span)
    {
      base.Validate(span);

      // Left is checked before right, so when both are missing the left-hand message is thrown.
      if (this._lhs == null)
        throw new ScriptParserException(RuntimeErrorMessageFactory.AssignmentLeftHandSideIsInvalid(), span);

      if (this._rhs == null)
        throw new ScriptParserException(RuntimeErrorMessageFactory.AssignmentRightHandSideIsInvalid(), span);
    }

    protected override Expression _GetExpression(ScriptCompiler compiler)
    {
      // No operator node is built here, unlike the compound forms; a left operand that does not
      // override GetAssignmentExpression throws.
      return this._lhs.GetAssignmentExpression(compiler, this._rhs);
    }

    [ExcludeFromCodeCoverage]
    public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
    {
      if (context.ParentIsExpression)
        buffer.Append("( ");

      this._lhs.ToTScript(buffer, context);
      buffer.Append(" = ");
      this._rhs.ToTScript(buffer, context);

      if (context.ParentIsExpression)
        buffer.Append(" )");
    }

    [ExcludeFromCodeCoverage]
    internal override void Recover()
    {
      // After this runs, neither Lhs nor Rhs returns null.
      if (_lhs == null)
        this._lhs = new NullExpressionNode();

      if (_rhs == null)
        this._rhs = new NullExpressionNode();
    }

    internal ExpressionNode Lhs
    {
      get { return this._lhs; }
    }

    internal ExpressionNode Rhs
    {
      get { return this._rhs; }
    }

    internal override Node Accept(AbstractSyntaxTreeVisitor visitor)
    {
      return visitor.VisitAssignment(this);
    }
  }
}
