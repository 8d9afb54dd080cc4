/*
 * Compiles a parsed statement tree into a LambdaExpression over a globals dictionary and a
 * RuntimeScriptInformation parameter. While building, statement nodes call back into this
 * compiler, which keeps stacks of scopes, flow-control contexts, catch contexts and return labels
 * that they push and pop around nested constructs. Member access, indexing, invocation and
 * operators become object-typed dynamic expressions with binders from the binder set. Compile must
 * set up the script-info parameter and global scope before any of the other helpers are used. It
 * turns build failures into ScriptCompilerException and wraps run-time CLR failures that are not
 * already ScriptExceptions in ScriptRuntimeException.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Microsoft.Scripting;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Engine.Compiler;
using Expression = System.Linq.Expressions.Expression;
using ExpressionFactory = IxbeLix.Runtime.Engine.Compiler.ExpressionFactory;


namespace IxbeLix.Runtime.Scripting
{
	internal class ScriptCompiler
	{
		private readonly UdfBinderSet _binderSet;
		private ExpressionScope _scope;
		private Stack<FlowControlContext> _flowControlContexts;
		private readonly Stack<LabelTarget> _returnLabels;
		private Stack<object> _catchContext; 

		public ScriptCompiler(UdfBinderSet binderSet)
		{
			_binderSet = binderSet;
			_returnLabels = new Stack<LabelTarget>();
		}

		public Expression RuntimeScriptInfoExpr { get; private set; }

		public SourceSpan CurrentSpan { get; set; }

		public ExpressionScope PushNewScope()
		{
			// Each new scope links to the current one as its parent, and PopScope restores that
			// parent, so every push must be paired with a pop.
			_scope = new ExpressionScope(_scope);
			return _scope;
		}

		public ExpressionScope PushNewMethodScope()
		{
			_scope = new MethodScope(_scope);
			return _scope;
		}

		public void PopScope()
		{
			_scope = _scope.Parent;
		}

		public void PushFlowControlContext(FlowControlContext context)
		{
			if (_flowControlContexts == null) _flowControlContexts = new Stack<FlowControlContext>();
			// A context without a continue label (a switch) takes the enclosing loop's, so a
			// continue inside it goes to that loop; with none enclosing it, it keeps no label.
			if (context.ContinueLabel == null && _flowControlContexts.Count > 0)
				context = new FlowControlContext(context.BreakLabel, _flowControlContexts.Peek().ContinueLabel);
			_flowControlContexts.Push(context);
		}

		public FlowControlContext PopFlowControlContext()
		{
			return _flowControlContexts.Pop();
		}

		public FlowControlContext FlowControlContext
		{
			get
			{
				// A break or continue compiled with no enclosing loop or switch throws here, and
				// Compile wraps the error in a ScriptCompilerException at CurrentSpan.
				if (_flowControlContexts == null || _flowControlContexts.Count == 0)
					throw new NotSupportedException(RuntimeErrorMessageFactory.InvalidUseOfBreakContinueStatement().ErrorMessage);
				return _flowControlContexts.Peek();
			}
		}

		public void PushCatchContext()
		{
			if (_catchContext == null) _catchContext = new Stack<object>();
			// The pushed value is never read; only the stack depth counts, and InCatchContext is
			// true while at least one catch block is being compiled.
			_catchContext.Push(1);
		}

		public void PopCatchContext()
		{
			_catchContext.Pop();
		}

		public bool InCatchContext
		{
			get { return _catchContext != null && _catchContext.Count > 0; }
		}

		public void PushFunctionReturnLabel(LabelTarget label)
		{
			_returnLabels.Push(label);
		}

		public void PopFunctionReturnLabel()
		{
			_returnLabels.Pop();
		}

		public LabelTarget FunctionReturnLabel
		{
			// This is the innermost function's label. Compile pushes the top-level label before
			// compiling any node, so the stack is not empty while nodes compile.
			get { return _returnLabels.Peek(); }
		}

		public Expression GetVariable(string name)
		{
			// The two reserved names resolve before any scope lookup, so no script variable can
			// shadow them, and both read from the RuntimeScriptInformation parameter.
			switch (name)
			{
				case "__RootPrototype":
					return new RootPrototypeExpression(RuntimeScriptInfoExpr);
				case "Util":
					return ExpressionFactory.Property<RuntimeScriptInformation>(RuntimeScriptInfoExpr, rsi => rsi.Util);
			}

			return _scope.GetVariable(name);
		}

		public Expression GetOrMakeVariable(string name, Type t)
		{
			// Refusing these names matches GetVariable, which would never reach a variable
			// declared under either of them.
			if (name == "__RootPrototype")
				throw new InvalidOperationException(RuntimeErrorMessageFactory.RootPrototypeVariableNameReserved().ErrorMessage);
			if (name == "Util")
				throw new InvalidOperationException(RuntimeErrorMessageFactory.UtilVariableNameReserved().ErrorMessage);
			return _scope.GetOrMakeVariable(name, t);
		}

		public Expression DeclareTempVariable(Type t)
		{
			return _scope.DeclareTempVariable(t);
		}

		public LambdaExpression Compile(StatementNode statement, params Type[] passthruExceptionTypes)
		{
			try
			{
				var globalParam = Expression.Parameter(typeof(Dictionary<string, object>));
				var scriptInfoParam = Expression.Parameter(typeof(RuntimeScriptInformation));

				// This must be set before any node compiles, because GetVariable, Throw and
				// GetMainExpression all build on it.
				RuntimeScriptInfoExpr = scriptInfoParam;
				// For an unresolved name the scope receives an expression that, when executed,
				// throws a ScriptRuntimeException carrying the resolution message.
				_scope = new GlobalScope(globalParam, scriptInfoParam, name =>
				{
					var errMessage = RuntimeErrorMessageFactory.UdfCannotResolveName(name).ErrorMessage;
					return Throw(Expression.Constant(errMessage));
				});

				// A statement with a value compiles to a lambda returning object, and one without
				// compiles to void; the final label uses the same type.
				var returnType = statement.HasReturnValue ? typeof(object) : typeof(void);
						((GlobalScope)_scope).ReturnType = returnType;

				// Turn off scoping on a top-level BlockStatementNode
				if (statement is BlockStatementNode)
					((BlockStatementNode)statement).UseWrappingScope = false;

				// Now build expression starting from root statement
				var returnLabel = Expression.Label(returnType);
				// Return statements jump to this label. It is popped in the finally block, so a
				// failed compile leaves no label behind.
				PushFunctionReturnLabel(returnLabel);
				// The span is reset so that a failure before any node records a span reports no
				// location.
				CurrentSpan = SourceSpan.None;
				var statements = new List<Expression>();
				try
				{
					statements.Add(statement.GetExpression(this));
				}
				catch (Exception e)
				{
					throw new ScriptCompilerException(CurrentSpan, e);
				}
				finally
				{
					PopFunctionReturnLabel();

					// Make sure the tracks are cleared
					_flowControlContexts = null;
					// Clearing these lets the same compiler compile another script without stale
					// break, continue or catch state; _scope is replaced on the next Compile.
					_catchContext = null;
				}
				// Falling off the end yields the default of the return type (null for object).
				statements.Add(Expression.Label(returnLabel, new DefaultValueExpression(returnType)));

				var mainExpr = GetMainExpression(statements, passthruExceptionTypes);

				return (LambdaExpression)(object)_scope.FinishScope(mainExpr);
			}
			catch (ScriptCompilerException)
			{
				// Errors from node compilation already carry a span, so only other failures are
				// wrapped here, and those get no span.
				throw;
			}
			catch (Exception e)
			{
				throw new ScriptCompilerException(e);
			}
		}

		private Expression GetMainExpression(IEnumerable<Expression> statements, Type[] passthruExceptionTypes)
		{
			var ex = Expression.Variable(typeof(Exception));

			var ctor = typeof(ScriptRuntimeException).GetConstructor(new[]
			{
				typeof(Exception), typeof(RuntimeScriptInformation)
			});
			// This is the type of the final label, object or void. Every handler must produce that
			// type for TryCatch to accept it.
			var returnType = statements.Last().Type;
			// Handlers are tried in order, so script exceptions, including those raised through
			// Throw, propagate unchanged instead of being wrapped again.
			var catches = new List<CatchBlock>
			{
				Expression.Catch(typeof(ScriptException), Expression.Rethrow(returnType))
			};
			Array.ForEach(passthruExceptionTypes, type => catches.Add(Expression.Catch(type, Expression.Rethrow(returnType))));

			// Any other CLR exception is wrapped together with the runtime script information,
			// which supplies its location and call-stack copy.
			catches.Add(Expression.Catch(ex, Expression.Throw(Expression.New(ctor, ex, RuntimeScriptInfoExpr), returnType)));

			var tryExpr = Expression.TryCatch(Expression.Block(statements), catches.ToArray());

			return Expression.Block(new[] { ex }, tryExpr);
		}

		// Generates a CLR throw expression given a value type expression
		public Expression Throw(Expression valueExpr)
		{
			// This uses the (object, RuntimeScriptInformation) constructor, so the thrown script
			// value becomes ScriptRuntimeException.Value.
			var ctor = typeof(ScriptRuntimeException).GetConstructor(new[]
			{
				typeof(object), typeof(RuntimeScriptInformation)
			});
			return Expression.Throw(Expression.New(ctor, valueExpr, RuntimeScriptInfoExpr));
		}

		public Expression Assign(Expression lhs, Expression rhs)
		{
			if (lhs is RootPrototypeExpression)
				throw EngineExceptionFactory.CannotAssignGlobalScriptObjectPrototype();

			// The value is boxed to object so that value types match the object-typed stores and
			// dynamic setters.
			rhs = Expression.Convert(rhs, typeof(object));
			Expression varAssign;
			var dynamicLhs = lhs as DynamicExpression;

			if (lhs is GlobalVariableExpression)
				varAssign = ((GlobalVariableExpression)lhs).GetAssignmentExpression(rhs);
			// A member or index read (as in o.a++ or a[0]--) is written back through its setter,
			// with the read's own object and index (held once by EvaluateOnce).
			else if (dynamicLhs != null && dynamicLhs.Binder is GetMemberBinder)
				varAssign = SetMember(((GetMemberBinder)dynamicLhs.Binder).Name, dynamicLhs.Arguments[0], rhs);
			else if (dynamicLhs != null && dynamicLhs.Binder is GetIndexBinder)
				varAssign = SetIndex(dynamicLhs.Arguments[1], dynamicLhs.Arguments[0], rhs);
			else
				varAssign = Expression.Assign(lhs, rhs);

			// The block's value is lhs read again after the write, so x = 5 evaluates to the new
			// x; for a member or index target, that read is another dynamic get.
			return Expression.Block(varAssign, lhs);
		}

		// The object and index of a member or index read (the target of ++ or --) are evaluated once
		// into variables; update gets the read on those variables and builds the rest.
		public Expression EvaluateOnce(Expression target, Func<Expression, Expression> update)
		{
			var dynamicTarget = target as DynamicExpression;
			if (dynamicTarget == null)
				return update(target);
			// One variable is made per dynamic argument and assigned in order, and Update rebuilds
			// the same binder call over those variables. For a[f()]++, both a and f() are
			// evaluated once, and the read and the SetIndex in Assign share them.
			var args = dynamicTarget.Arguments.Select(arg => Expression.Variable(arg.Type)).ToArray();
			return Expression.Block(args, args.Select((arg, i) => (Expression)Expression.Assign(arg, dynamicTarget.Arguments[i]))
				.Concat(new[] { update(dynamicTarget.Update(args)) }));
		}

		public Expression InvokeMember(string method, Expression target, params Expression[] arguments)
		{
			var binder = _binderSet.GetInvokeMemberBinder(method, arguments.Length);
			// The target is placed ahead of the call arguments, and the binder is picked by method
			// name and argument count.
			var argExprs = new[] { target }.Concat(arguments);
			return Expression.Dynamic(binder, typeof(object), argExprs);
		}

		public Expression Invoke(Expression target, params Expression[] arguments)
		{
			var binder = _binderSet.GetInvokeBinder(arguments.Length);
			var argExprs = new[] { target }.Concat(arguments);
			return Expression.Dynamic(binder, typeof(object), argExprs);
		}

		public Expression GetMember(string member, Expression target)
		{
			var binder = _binderSet.GetGetMemberBinder(member);
			return Expression.Dynamic(binder, typeof(object), target);
		}

		public Expression SetMember(string member, Expression target, Expression value)
		{
			var binder = _binderSet.GetSetMemberBinder(member);
			return Expression.Dynamic(binder, typeof(object), target, value);
		}

		public Expression GetIndex(Expression index, Expression target)
		{
			// The parameters take the index before the target, but the dynamic call passes the
			// target first, matching how Assign reads Arguments[0] and Arguments[1].
			var binder = _binderSet.GetGetIndexBinder();
			return Expression.Dynamic(binder, typeof(object), target, index);
		}

		public Expression SetIndex(Expression index, Expression target, Expression value)
		{
			var binder = _binderSet.GetSetIndexBinder();
			return Expression.Dynamic(binder, typeof(object), target, index, value);
		}

		public Expression Operator(ExpressionType operation, Expression left, Expression right)
		{
			// A binder is fetched for each operation kind, and every dynamic operation here is
			// typed object.
			var binder = _binderSet.GetBinaryOperationBinder(operation);
			return Expression.Dynamic(binder, typeof(object), left, right);
		}

		public Expression Operator(ExpressionType operation, Expression operand)
		{
			var binder = _binderSet.GetUnaryOperationBinder(operation);
			return Expression.Dynamic(binder, typeof(object), operand);
		}
	}
}
