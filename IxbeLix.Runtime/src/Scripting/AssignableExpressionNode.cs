/*
 * Base for nodes that can be the target of an assignment. GetAssignmentExpression builds a block
 * that first stores this node's Span in the runtime script information's SourceLocation and then
 * runs the subclass's _GetAssignmentExpression. Unlike ExpressionNode.GetExpression, it adds that
 * store whatever AssignSourceLocation returns.
 */
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Scripting
{
  internal abstract class AssignableExpressionNode : ExpressionNode
  {
    private Expression _cachedExpression;
    private Expression _cachedAssignableExpression;
    
    protected AssignableExpressionNode()
    {
    }

    /// <summary>
    /// Caches the plain _GetExpression result, without the source-location block that GetExpression
    /// may add.
    /// </summary>
    public Expression GetAssignableExpression(ScriptCompiler compiler)
    {
      if (_cachedAssignableExpression == null)
        _cachedAssignableExpression = _GetExpression(compiler);

      return _cachedAssignableExpression;
    }

    public override Expression GetAssignmentExpression(ScriptCompiler compiler, ExpressionNode rhs)
    {
      // The block is cached on the first call, and later calls return it unchanged whatever rhs
      // they pass.
      if (_cachedExpression == null)
      {
        _cachedExpression = Expression.Block(
          Expression.Assign(
            ExpressionFactory.Property<RuntimeScriptInformation>(compiler.RuntimeScriptInfoExpr, rsi => rsi.SourceLocation),
            Expression.Constant(Span)
          ),
          this._GetAssignmentExpression(compiler, rhs)
        );
      }

      return _cachedExpression;
    }

    public abstract Expression _GetAssignmentExpression(ScriptCompiler compiler, ExpressionNode rhs);
  }
}
