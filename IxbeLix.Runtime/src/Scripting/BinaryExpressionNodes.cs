/*
 * Defines syntax-tree nodes for the script language's operators and member access. Each node
 * rejects missing operands in Validate with a ScriptParserException carrying the source span. Its
 * _GetExpression builds a System.Linq.Expressions tree, and its _ToTScript writes the node back
 * out as script text into a Buffer. Arithmetic and comparison nodes compile both operands, left
 * before right, and let ScriptCompiler.Operator decide the runtime behaviour; logical AND and OR
 * wrap that call in a short-circuit block. Index, property and decrement nodes use the assignable
 * form of their target so a value can be written back through the compiler's SetIndex, SetMember
 * or Assign.
 */
using System;
using System.Reflection;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Scripting.IntelliSense.Parser;
using Microsoft.Scripting;
using System.Diagnostics.CodeAnalysis;

namespace IxbeLix.Runtime.Scripting
{
    /// <summary>
    /// Logical AND. It compiles through the compiler's Operator with ExpressionType.And; a left side
    /// of false is the result without evaluating the right side.
    /// </summary>
    internal class LogicalAndExpressionNode : ExpressionNode
    {
        /// <summary>
        /// Operand nodes as passed to the constructor; neither is checked until Validate runs.
        /// </summary>
        private ExpressionNode _lhs;
        private ExpressionNode _rhs;

        public LogicalAndExpressionNode(ExpressionNode lhs, ExpressionNode rhs)
            : base()
        {
            _lhs = lhs;
            _rhs = rhs;
        }

        /// <summary>
        /// Base checks run first, then the left side is tested before the right, so a node missing
        /// both operands reports only the left one; every two-operand node here follows the same
        /// order.
        /// </summary>
        public override void Validate(SourceSpan span)
        {
            base.Validate(span);

            if (_lhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionLeftHandSideIsInvalid(), span);
            }

            if (_rhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionRightHandSideIsInvalid(), span);
            }
        }

        /// <summary>
        /// Builds a block with one object-typed local. The left value is stored there once, then a
        /// Condition either returns it or calls compiler.Operator with the stored value and the
        /// right side. Both branches are built here, but only the chosen one runs.
        /// </summary>
        protected override Expression _GetExpression(ScriptCompiler compiler)
        {
            var lhs = Expression.Variable(typeof(object));
            // The static object.Equals matches only a boxed false. A left value of false yields
            // that false itself, while 0, null or true all take the Operator branch together with
            // the right side.
            return Expression.Block(new[] { lhs }, Expression.Assign(lhs, BindingUtils.EnsureObjectResult(_lhs.GetExpression(compiler))),
                Expression.Condition(Expression.Call(typeof(object).GetMethod("Equals", new[] { typeof(object), typeof(object) }), lhs, Expression.Constant(false, typeof(object))),
                    lhs, compiler.Operator(ExpressionType.And, lhs, _rhs.GetExpression(compiler))));
        }

        /// <summary>
        /// Writes infix text, adding '( ' and ' )' only when context.ParentIsExpression is set,
        /// e.g. a &amp;&amp; b becomes ( a &amp;&amp; b ); the children receive the same context
        /// object.
        /// </summary>
        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            if (context.ParentIsExpression)
                buffer.Append("( ");
            _lhs.ToTScript(buffer, context);
            buffer.Append(" && ");
            _rhs.ToTScript(buffer, context);
            if (context.ParentIsExpression)
                buffer.Append(" )");
        }
    }

    /// <summary>
    /// Logical negation of one operand, with no short-circuit block: the operand is compiled and
    /// passed straight to compiler.Operator with ExpressionType.Not.
    /// </summary>
    internal class LogicalNotExpressionNode : ExpressionNode
    {
        private readonly ExpressionNode _operand;

        public LogicalNotExpressionNode(ExpressionNode operand)
            : base()
        {
            _operand = operand;

        }

        [ExcludeFromCodeCoverage]
        public override void Validate(SourceSpan span)
        {
            base.Validate(span);

            if (_operand == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionOperandIsInvalid(), span);
            }
        }
        protected override Expression _GetExpression(ScriptCompiler compiler)
        {
            // The operand's value reaches Operator as is, so how a non-boolean value is negated is
            // decided there.
            return compiler.Operator(ExpressionType.Not, _operand.GetExpression(compiler));
        }

        /// <summary>
        /// The operator text ' ! ' carries its own spaces, so inside an expression !x prints as '(
        /// ! x )' with two spaces after the parenthesis.
        /// </summary>
        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            if (context.ParentIsExpression) 
                buffer.Append("( ");
            buffer.Append(" ! ");
            _operand.ToTScript(buffer, context);
            if (context.ParentIsExpression)
                buffer.Append(" )");
        }
    }

    /// <summary>
    /// Logical OR, built like the AND node but short-circuiting on a boxed true and combining
    /// through ExpressionType.Or.
    /// </summary>
    internal class LogicalOrExpressionNode : ExpressionNode
    {
        private ExpressionNode _lhs;
        private ExpressionNode _rhs;

        public LogicalOrExpressionNode(ExpressionNode lhs, ExpressionNode rhs)
            : base()
        {
            _lhs = lhs;
            _rhs = rhs;

        }

        public override void Validate(SourceSpan span)
        {
            base.Validate(span);

            if (_lhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionLeftHandSideIsInvalid(), span);
            }

            if (_rhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionRightHandSideIsInvalid(), span);
            }
        }

        protected override Expression _GetExpression(ScriptCompiler compiler)
        {
            // The left operand is compiled before the right one. Any compile-time side effects
            // follow that order. A left side of true is the result without evaluating the right side.
            var lhs = Expression.Variable(typeof(object));
            // Only a boxed true matches object.Equals; a left value of 1 or of any string goes to
            // compiler.Operator together with the right side.
            return Expression.Block(new[] { lhs }, Expression.Assign(lhs, BindingUtils.EnsureObjectResult(_lhs.GetExpression(compiler))),
                Expression.Condition(Expression.Call(typeof(object).GetMethod("Equals", new[] { typeof(object), typeof(object) }), lhs, Expression.Constant(true, typeof(object))),
                    lhs, compiler.Operator(ExpressionType.Or, lhs, _rhs.GetExpression(compiler))));
        }

        /// <summary>
        /// Prints a || b, parenthesised only when ParentIsExpression is set.
        /// </summary>
        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            if (context.ParentIsExpression)
                buffer.Append("( ");
            _lhs.ToTScript(buffer, context);
            buffer.Append(" || ");
            _rhs.ToTScript(buffer, context);
            if (context.ParentIsExpression)
                buffer.Append(" )");
        }
    }

    /// <summary>
    /// Addition; the arithmetic and comparison nodes below share this shape, and only the
    /// ExpressionType and the printed operator change.
    /// </summary>
    internal class AddExpressionNode : ExpressionNode
    {
        private readonly ExpressionNode _lhs;
        private readonly ExpressionNode _rhs;

        public AddExpressionNode(ExpressionNode lhs, ExpressionNode rhs)
            : base()
        {
            _lhs = lhs;
            _rhs = rhs;
        }

        [ExcludeFromCodeCoverage]
        public override void Validate(SourceSpan span)
        {
            base.Validate(span);

            if (_lhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionLeftHandSideIsInvalid(), span);
            }

            if (_rhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionRightHandSideIsInvalid(), span);
            }
        }

        protected override Expression _GetExpression(ScriptCompiler compiler)
        {
            // The left expression is built first because C# evaluates arguments left to right;
            // what Add does for strings, numbers or mixed types is left to compiler.Operator.
            return compiler.Operator(ExpressionType.Add, _lhs.GetExpression(compiler), _rhs.GetExpression(compiler));
        }

        /// <summary>
        /// Prints lhs + rhs, wrapped in parentheses only when ParentIsExpression is set.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            if (context.ParentIsExpression)
                buffer.Append("( ");
            _lhs.ToTScript(buffer, context);
            buffer.Append(" + ");
            _rhs.ToTScript(buffer, context);
            if (context.ParentIsExpression)
                buffer.Append(" )");
        }
    }

    /// <summary>
    /// Division; results for integer operands, mixed types and a zero divisor all come from
    /// compiler.Operator with ExpressionType.Divide.
    /// </summary>
    internal class DivideExpressionNode : ExpressionNode
    {
        private ExpressionNode _lhs;
        private ExpressionNode _rhs;

        public DivideExpressionNode(ExpressionNode lhs, ExpressionNode rhs)
            : base()
        {
            _lhs = lhs;
            _rhs = rhs;

        }

        public override void Validate(SourceSpan span)
        {
            base.Validate(span);

            if (_lhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionLeftHandSideIsInvalid(), span);
            }

            if (_rhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionRightHandSideIsInvalid(), span);
            }
        }

        protected override Expression _GetExpression(ScriptCompiler compiler)
        {
            return compiler.Operator(ExpressionType.Divide, _lhs.GetExpression(compiler), _rhs.GetExpression(compiler));
        }

        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            if (context.ParentIsExpression)
                buffer.Append("( ");
            _lhs.ToTScript(buffer, context);
            buffer.Append(" / ");
            _rhs.ToTScript(buffer, context);
            if (context.ParentIsExpression)
                buffer.Append(" )");
        }
    }

    /// <summary>
    /// Remainder through ExpressionType.Modulo, printed with %.
    /// </summary>
    internal class ModuloExpressionNode : ExpressionNode
    {
        private ExpressionNode _lhs;
        private ExpressionNode _rhs;

        public ModuloExpressionNode(ExpressionNode lhs, ExpressionNode rhs)
            : base()
        {
            _lhs = lhs;
            _rhs = rhs;

        }

        public override void Validate(SourceSpan span)
        {
            base.Validate(span);

            if (_lhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionLeftHandSideIsInvalid(), span);
            }

            if (_rhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionRightHandSideIsInvalid(), span);
            }
        }

        protected override Expression _GetExpression(ScriptCompiler compiler)
        {
            // The sign of a remainder with negative operands and the handling of a zero divisor
            // are decided by compiler.Operator.
            return compiler.Operator(ExpressionType.Modulo, _lhs.GetExpression(compiler), _rhs.GetExpression(compiler));
        }

        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            if (context.ParentIsExpression)
                buffer.Append("( ");
            _lhs.ToTScript(buffer, context);
            buffer.Append(" % ");
            _rhs.ToTScript(buffer, context);
            if (context.ParentIsExpression)
                buffer.Append(" )");
        }
    }

    /// <summary>
    /// Multiplication through ExpressionType.Multiply, printed with *.
    /// </summary>
    internal class MultiplyExpressionNode : ExpressionNode
    {
        private ExpressionNode _lhs;
        private ExpressionNode _rhs;

        /// <summary>
        /// This constructor has no explicit : base() call; C# then runs the parameterless base
        /// constructor, just as the sibling constructors do.
        /// </summary>
        public MultiplyExpressionNode(ExpressionNode lhs, ExpressionNode rhs)
        {
            _lhs = lhs;
            _rhs = rhs;
        }

        public override void Validate(SourceSpan span)
        {
            base.Validate(span);

            if (_lhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionLeftHandSideIsInvalid(), span);
            }

            if (_rhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionRightHandSideIsInvalid(), span);
            }
        }

        protected override Expression _GetExpression(ScriptCompiler compiler)
        {
            return compiler.Operator(ExpressionType.Multiply, _lhs.GetExpression(compiler), _rhs.GetExpression(compiler));
        }

        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            if (context.ParentIsExpression)
                buffer.Append("( ");
            _lhs.ToTScript(buffer, context);
            buffer.Append(" * ");
            _rhs.ToTScript(buffer, context);
            if (context.ParentIsExpression)
                buffer.Append(" )");
        }
    }

    /// <summary>
    /// Subtraction; DecrementExpressionNode reuses the same ExpressionType.Subtract through
    /// compiler.Operator.
    /// </summary>
    internal class SubtractExpressionNode : ExpressionNode
    {
        private ExpressionNode _lhs;
        private ExpressionNode _rhs;

        public SubtractExpressionNode(ExpressionNode lhs, ExpressionNode rhs)
            : base()
        {
            _lhs = lhs;
            _rhs = rhs;
        }

        public override void Validate(SourceSpan span)
        {
            base.Validate(span);

            if (_lhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionLeftHandSideIsInvalid(), span);
            }

            if (_rhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionRightHandSideIsInvalid(), span);
            }
        }

        protected override Expression _GetExpression(ScriptCompiler compiler)
        {
            return compiler.Operator(ExpressionType.Subtract, _lhs.GetExpression(compiler), _rhs.GetExpression(compiler));
        }

        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            if (context.ParentIsExpression)
                buffer.Append("( ");
            _lhs.ToTScript(buffer, context);
            buffer.Append(" - ");
            _rhs.ToTScript(buffer, context);
            if (context.ParentIsExpression)
                buffer.Append(" )");
        }
    }

    /// <summary>
    /// Indexer access written target[ index ]; it reads through compiler.GetIndex and, when
    /// assigned, writes through compiler.SetIndex.
    /// </summary>
    internal class IndexMemberExpressionNode : MemberExpressionNode
    {
        private ExpressionNode _index;

        /// <summary>
        /// The target is kept in MemberExpressionNode's _lhs; only the index is stored here.
        /// </summary>
        public IndexMemberExpressionNode(ExpressionNode lhs, ExpressionNode index)
            : base(lhs)
        {
            _index = index;
        }

        /// <summary>
        /// Base checks run first, then a null index is rejected with its own message.
        /// </summary>
        public override void Validate(SourceSpan span)
        {
            base.Validate(span);

            if (_index == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionSpecifiedIndexIsInvalid(), span);
            }
        }

        protected override Expression _GetExpression(ScriptCompiler compiler)
        {
            // GetIndex takes the index before the target, so the index expression is built first.
            return compiler.GetIndex(_index.GetExpression(compiler), _lhs.GetExpression(compiler));
        }

        /// <summary>
        /// Writes need an assignable target: for a[i] = v, the node a must be an
        /// AssignableExpressionNode, or the error is thrown before any part is compiled.
        /// </summary>
        public override Expression _GetAssignmentExpression(ScriptCompiler compiler, ExpressionNode rhs)
        {
            if (!(_lhs is AssignableExpressionNode))
            {
                throw EngineExceptionFactory.ExpressionCannotAssignAValueToThisExpression();
            }

            // The target's assignable form is used rather than its value, and the parts are built
            // in index, target, value order.
            return compiler.SetIndex(_index.GetExpression(compiler), (_lhs as AssignableExpressionNode).GetAssignableExpression(compiler), rhs.GetExpression(compiler));
        }

        /// <summary>
        /// No outer parentheses are added even when ParentIsExpression is set; the index is printed
        /// as a postfix on its target.
        /// </summary>
        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            _lhs.ToTScript(buffer, context);
            buffer.Append("[ ");
            _index.ToTScript(buffer, context);
            buffer.Append(" ]");
        }
    }


    /// <summary>
    /// Named member access target.name; it reads through compiler.GetMember, writes through
    /// compiler.SetMember, and visitors reach it through VisitMember.
    /// </summary>
    internal class PropertyMemberExpressionNode : MemberExpressionNode
    {
        private string _property;
        public PropertyMemberExpressionNode(ExpressionNode lhs, string property)
            : base(lhs)
        {
            _property = property;
        }

        /// <summary>
        /// Compiles only the target object, without the member lookup, so a caller can use the
        /// object apart from the property read.
        /// </summary>
        public Expression GetTarget(ScriptCompiler compiler)
        {
            return _lhs.GetExpression(compiler);
        }

        public string Property
        {
            get
            {
                return _property;
            }
        }

        /// <summary>
        /// Exposes the target node inside the assembly; the field itself is protected in the base
        /// class.
        /// </summary>
        internal ExpressionNode Lhs
        {
            get { return _lhs; }
        }

        /// <summary>
        /// After the base checks, a null or empty property name is rejected.
        /// </summary>
        public override void Validate(SourceSpan span)
        {
            base.Validate(span);

            if (string.IsNullOrEmpty(_property))
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionPropertyNameSyntaxIsInvalid(), span);
            }
        }

        protected override Expression _GetExpression(ScriptCompiler compiler)
        {
            return compiler.GetMember(_property, _lhs.GetExpression(compiler));
        }

        /// <summary>
        /// For obj.x = 1, obj must be assignable. Its assignable form is built first, then the
        /// value, and SetMember combines them with the name.
        /// </summary>
        public override Expression _GetAssignmentExpression(ScriptCompiler compiler, ExpressionNode rhs)
        {
            if (!(_lhs is AssignableExpressionNode))
            {
                throw EngineExceptionFactory.ExpressionCannotAssignAValueToThisExpression();
            }

            Expression target = (_lhs as AssignableExpressionNode).GetAssignableExpression(compiler);
            Expression value = rhs.GetExpression(compiler);
            
            return compiler.SetMember(_property, target, value);
        }

        /// <summary>
        /// Prints target.name with no spaces or parentheses; the name is written exactly as stored.
        /// </summary>
        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            _lhs.ToTScript(buffer, context);
            buffer.Append(string.Format(".{0}", _property));
        }

        /// <summary>
        /// Double dispatch: the visitor's VisitMember receives this node and may return a
        /// replacement, which is passed back to the caller.
        /// </summary>
        internal override Node Accept(AbstractSyntaxTreeVisitor visitor)
        {
            return visitor.VisitMember(this);
        }
    }

    /// <summary>
    /// Shared base of the index and property nodes; deriving from AssignableExpressionNode lets
    /// both stand on the left of an assignment.
    /// </summary>
    internal abstract class MemberExpressionNode : AssignableExpressionNode
    {
        /// <summary>
        /// Node of the object being accessed, protected so both derived classes can read it
        /// directly.
        /// </summary>
        protected ExpressionNode _lhs;
        protected MemberExpressionNode(ExpressionNode lhs)
            : base()
        {
            _lhs = lhs;
        }
    }

    /// <summary>
    /// Greater-than comparison; the result is whatever compiler.Operator returns for
    /// ExpressionType.GreaterThan.
    /// </summary>
    internal class GreaterThanExpressionNode : ExpressionNode
    {
        private ExpressionNode _lhs;
        private ExpressionNode _rhs;

        public GreaterThanExpressionNode(ExpressionNode lhs, ExpressionNode rhs)
            : base()
        {
            _lhs = lhs;
            _rhs = rhs;
        }

        public override void Validate(SourceSpan span)
        {
            base.Validate(span);

            if (_lhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionLeftHandSideIsInvalid(), span);
            }

            if (_rhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionRightHandSideIsInvalid(), span);
            }
        }

        protected override Expression _GetExpression(ScriptCompiler compiler)
        {
            return compiler.Operator(ExpressionType.GreaterThan, _lhs.GetExpression(compiler), _rhs.GetExpression(compiler));
        }

        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            if (context.ParentIsExpression)
                buffer.Append("( ");
            _lhs.ToTScript(buffer, context);
            buffer.Append(" > ");
            _rhs.ToTScript(buffer, context);
            if (context.ParentIsExpression)
                buffer.Append(" )");
        }
    }

    /// <summary>
    /// Greater-than-or-equal comparison, printed with &gt;=.
    /// </summary>
    internal class GreaterThanOrEqualExpressionNode : ExpressionNode
    {
        private ExpressionNode _lhs;
        private ExpressionNode _rhs;

        public GreaterThanOrEqualExpressionNode(ExpressionNode lhs, ExpressionNode rhs)
            : base()
        {
            _lhs = lhs;
            _rhs = rhs;

        }

        public override void Validate(SourceSpan span)
        {
            base.Validate(span);

            if (_lhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionLeftHandSideIsInvalid(), span);
            }

            if (_rhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionRightHandSideIsInvalid(), span);
            }
        }

        protected override Expression _GetExpression(ScriptCompiler compiler)
        {
            return compiler.Operator(ExpressionType.GreaterThanOrEqual, _lhs.GetExpression(compiler), _rhs.GetExpression(compiler));
        }

        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            if (context.ParentIsExpression)
                buffer.Append("( ");
            _lhs.ToTScript(buffer, context);
            buffer.Append(" >= ");
            _rhs.ToTScript(buffer, context);
            if (context.ParentIsExpression)
                buffer.Append(" )");
        }
    }

    /// <summary>
    /// The instanceof operator, printed as lhs instanceof rhs.
    /// </summary>
    internal class InstanceOfExpressionNode : ExpressionNode
    {
        private ExpressionNode _lhs;
        private ExpressionNode _rhs;

        public InstanceOfExpressionNode(ExpressionNode lhs, ExpressionNode rhs)
            : base()
        {
            _lhs = lhs;
            _rhs = rhs;
        }

        public override void Validate(SourceSpan span)
        {
            base.Validate(span);

            if (_lhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionLeftHandSideIsInvalid(), span);
            }

            if (_rhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionRightHandSideIsInvalid(), span);
            }
        }

        /// <summary>
        /// Compiles to an equality test, through compiler.Operator with ExpressionType.Equal,
        /// between the left value's runtime Type and the right value. The Type comes from
        /// object.GetType on the object-typed left result. No assignability check is made, so the
        /// answer rests on how Equal compares that Type with the right-hand value.
        /// </summary>
        protected override Expression _GetExpression(ScriptCompiler compiler)
        {
            return compiler.Operator(ExpressionType.Equal, Expression.Call(BindingUtils.EnsureObjectResult(_lhs.GetExpression(compiler)), typeof(object).GetMethod("GetType")), _rhs.GetExpression(compiler));
        }

        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            if (context.ParentIsExpression)
                buffer.Append("( ");
            _lhs.ToTScript(buffer, context);
            buffer.Append(" instanceof ");
            _rhs.ToTScript(buffer, context);
            if (context.ParentIsExpression)
                buffer.Append(" )");
        }
    }

    /// <summary>
    /// Less-than comparison through ExpressionType.LessThan, printed with &lt;.
    /// </summary>
    internal class LessThanExpressionNode : ExpressionNode
    {
        private ExpressionNode _lhs;
        private ExpressionNode _rhs;

        public LessThanExpressionNode(ExpressionNode lhs, ExpressionNode rhs)
            : base()
        {
            _lhs = lhs;
            _rhs = rhs;

        }

        public override void Validate(SourceSpan span)
        {
            base.Validate(span);

            if (_lhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionLeftHandSideIsInvalid(), span);
            }

            if (_rhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionRightHandSideIsInvalid(), span);
            }
        }

        protected override Expression _GetExpression(ScriptCompiler compiler)
        {
            return compiler.Operator(ExpressionType.LessThan, _lhs.GetExpression(compiler), _rhs.GetExpression(compiler));
        }

        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            if (context.ParentIsExpression)
                buffer.Append("( ");
            _lhs.ToTScript(buffer, context);
            buffer.Append(" < ");
            _rhs.ToTScript(buffer, context);
            if (context.ParentIsExpression)
                buffer.Append(" )");
        }
    }

    /// <summary>
    /// Less-than-or-equal comparison through ExpressionType.LessThanOrEqual, printed with &lt;=.
    /// </summary>
    internal class LessThanOrEqualExpressionNode : ExpressionNode
    {
        private ExpressionNode _lhs;
        private ExpressionNode _rhs;

        public LessThanOrEqualExpressionNode(ExpressionNode lhs, ExpressionNode rhs)
            : base()
        {
            _lhs = lhs;
            _rhs = rhs;

        }

        public override void Validate(SourceSpan span)
        {
            base.Validate(span);

            if (_lhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionLeftHandSideIsInvalid(), span);
            }

            if (_rhs == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionRightHandSideIsInvalid(), span);
            }
        }

        protected override Expression _GetExpression(ScriptCompiler compiler)
        {
            return compiler.Operator(ExpressionType.LessThanOrEqual, _lhs.GetExpression(compiler), _rhs.GetExpression(compiler));
        }

        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            if (context.ParentIsExpression)
                buffer.Append("( ");
            _lhs.ToTScript(buffer, context);
            buffer.Append(" <= ");
            _rhs.ToTScript(buffer, context);
            if (context.ParentIsExpression)
                buffer.Append(" )");
        }
    }

    /// <summary>
    /// Prefix decrement --x: it subtracts one, writes the result back through compiler.Assign and
    /// yields the written value.
    /// </summary>
    internal class DecrementExpressionNode : ExpressionNode
    {
        private ExpressionNode _operand;
        public ExpressionNode Operand { get { return _operand; } }
        public DecrementExpressionNode(ExpressionNode operand)
            : base()
        {
            _operand = operand;

        }

        public override void Validate(SourceSpan span)
        {
            base.Validate(span);

            if (_operand == null)
            {
                throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionOperandIsInvalid(), span);
            }
        }

        protected override Expression _GetExpression(ScriptCompiler compiler)
        {
            Expression operand = null;
            // An assignable operand supplies its assignable form so the new value can be stored
            // back; any other operand passes its plain value expression on to Assign.
            if (_operand is AssignableExpressionNode)
            {
                operand = (_operand as AssignableExpressionNode).GetAssignableExpression(compiler);
            }
            else
            {
                operand = _operand.GetExpression(compiler);
            }
            // The operand is reduced by a constant one through the compiler's Operator, so the
            // result type follows the operand's runtime type. The assignment yields the operand read
            // back, so for x = 5 the expression returns 4 and x holds 4; its object and index are
            // evaluated once.
            return compiler.EvaluateOnce(operand, once => compiler.Assign(once, compiler.Operator(ExpressionType.Subtract, once, Int32Caster.One)));
        }

        public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
        {
            if (context.ParentIsExpression)
                buffer.Append("( ");
            // '--' is written directly before the operand with no space, e.g. --x, or ( --x )
            // inside an expression.
            buffer.Append("--");
            _operand.ToTScript(buffer, context);
            if (context.ParentIsExpression)
                buffer.Append(" )");
        }
    }
}
