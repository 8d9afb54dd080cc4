/*
 * Base class for compiled script expressions. GetExpression builds the node's expression tree once
 * through the subclass's _GetExpression and caches it. When AssignSourceLocation is true, which is
 * the default, the tree is preceded by a store of the node's Span into the runtime script
 * information's SourceLocation. GetAssignmentExpression throws unless a subclass overrides it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Scripting.IntelliSense.Parser;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
  internal abstract class ExpressionNode : Node
  {
    private Expression _cachedExpression;

    protected ExpressionNode()
    {
    }

    public Expression GetExpression(ScriptCompiler compiler)
    {
      // The cache is filled on the first call, so the compiler passed then is the one used; later
      // calls ignore their argument.
      if (_cachedExpression == null)
      {
        if (AssignSourceLocation)
        {
          _cachedExpression = Expression.Block(
            Expression.Assign(
              ExpressionFactory.Property<RuntimeScriptInformation>(compiler.RuntimeScriptInfoExpr, rsi => rsi.SourceLocation),
              Expression.Constant(Span)
            ),
            this._GetExpression(compiler)
          );
        }
        else
        {
          _cachedExpression = this._GetExpression(compiler);
        }
      }

      return _cachedExpression;
    }

    protected abstract Expression _GetExpression(ScriptCompiler compiler);

    protected virtual bool AssignSourceLocation
    {
      get
      {
        return true;
      }
    }

    
    public virtual Expression GetAssignmentExpression(ScriptCompiler compiler, ExpressionNode rhs)
    {
      throw EngineExceptionFactory.ExpressionCannotAssignAValueToThisExpression();
    }
  }
}
