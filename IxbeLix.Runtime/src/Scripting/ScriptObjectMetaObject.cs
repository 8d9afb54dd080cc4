/*
 * Turns dynamic operations on a ScriptObject into expression trees for the dynamic language
 * runtime. Member reads and writes go through the object's Get and Set methods, except for a few
 * names that read properties directly or bind to a throwing rule. Indexing accepts exactly one
 * string key and uses the same Get and Set path. A method call wraps a nested dynamic invoke in a
 * lambda and runs it through the static InvokeMember, which tries an op_MissingMethod member when
 * MissingMemberException is raised. Operators map to ScriptObject methods named op_Add, op_Not and
 * so on, and every rule reuses the restriction built in the constructor.
 */
using System;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison;

namespace IxbeLix.Runtime.Scripting
{
    /// <summary>
    /// Support for dynamic access and invocation on <see cref="ScriptObject"/> members.
    /// </summary>
    [Obfuscation]
    internal class ScriptObjectMetaObject : MetaObjectBase
    {
        /// <summary>
        /// The restriction from BindingUtils.GetTypeRestriction is passed to the base constructor
        /// and comes back as Restrictions, which every bind method below merges into or returns.
        /// </summary>
        public ScriptObjectMetaObject(ScriptObject obj, Expression self) : base(self, BindingUtils.GetTypeRestriction(self, typeof(ScriptObject), obj), obj) {}
        public override DynamicMetaObject BindGetMember(GetMemberBinder binder)
        {
            // limit is the receiver as an expression on which ScriptObject properties such as
            // Class are read with PropertyOrField.
            var limit = BindingUtils.GetLimitExpression(this);
            var restrictions = BindingRestrictions.Empty;
            Expression result = null;
            switch(binder.Name)
            {
                case "Prototype":
                    // For Prototype the rule also compares the object's Class with the Class
                    // captured at bind time. An object whose Class differs fails that test and
                    // causes a new bind instead of reusing this rule.
                    restrictions = BindingRestrictions.GetExpressionRestriction(
                        new EqualToExpression(limit.PropertyOrField("Class"),
                                              Expression.Constant((Value as ScriptObject).Class)));
                    result = limit.PropertyOrField(binder.Name);
                    break;
                case "Members":
                case "Methods":
                case "Properties":
                    result = limit.PropertyOrField(binder.Name);
                    break;
                case "Class":
                    result = limit.PropertyOrField("Class");
                    break;
                default:
                    // Any other name is read through Get with the name as a constant. For example,
                    // obj.foo becomes a call to Get("foo").
                    result = GetMember(Expression.Constant(binder.Name));
                    break;
            }

            // Merging keeps the object's own restriction on every rule and adds the Class check
            // only in the Prototype case.
            return new DynamicMetaObject(result, Restrictions.Merge(restrictions));
        }
        public override DynamicMetaObject BindGetIndex(GetIndexBinder binder, DynamicMetaObject[] args)
        {
            // The indexer takes exactly one key. Any other count binds to a rule that throws the
            // engine's indexer error when it runs.
            if (args.Count() != 1)
                return new DynamicMetaObject(BindingUtils.EnsureObjectResult(Expression.Throw(Expression.Constant(EngineExceptionFactory.ValuesScriptObjectIndexerRequiresASingleStringParameter()))), Restrictions);
            // A non-string key also throws, but the key's restrictions are merged so that a later
            // string key fails this rule and is bound again instead of reaching the throwing rule.
            if (args[0].LimitType != typeof(string))
                return new DynamicMetaObject(BindingUtils.EnsureObjectResult(Expression.Throw(Expression.Constant(EngineExceptionFactory.ValuesScriptObjectIndexerRequiresASingleStringParameter()))), Restrictions.Merge(GetKeyRestrictions(args[0])));
            // The key is read at run time rather than captured, so a single rule serves both
            // obj["a"] and obj["b"].
            return new DynamicMetaObject(GetMember(BindingUtils.GetLimitExpression(args[0])), Restrictions.Merge(GetKeyRestrictions(args[0])));
        }
        public override DynamicMetaObject BindSetMember(SetMemberBinder binder, DynamicMetaObject value)
        {
            switch(binder.Name)
            {
                // Class and Prototype are read-only through dynamic access. Setting either one
                // binds a rule that throws, while any other name is written through Set.
                case "Class":
                    return new DynamicMetaObject(BindingUtils.EnsureObjectResult(Expression.Throw(Expression.Constant(EngineExceptionFactory.ValuesCannotSetClassProperty()))), Restrictions);
                case "Prototype":
                    return new DynamicMetaObject(BindingUtils.EnsureObjectResult(Expression.Throw(Expression.Constant(EngineExceptionFactory.ValuesCannotSetPrototypeProperty()))), Restrictions);
                default:
                    return new DynamicMetaObject(SetMember(Expression.Constant(binder.Name), value.Expression), Restrictions);
            }
        }
        public override DynamicMetaObject BindSetIndex(SetIndexBinder binder, DynamicMetaObject[] args, DynamicMetaObject value)
        {
            if (args.Count() != 1)
                return new DynamicMetaObject(BindingUtils.EnsureObjectResult(Expression.Throw(Expression.Constant(EngineExceptionFactory.ValuesScriptObjectIndexerRequiresASingleStringParameter()))), Restrictions);
            if (args[0].LimitType != typeof(string))
                return new DynamicMetaObject(BindingUtils.EnsureObjectResult(Expression.Throw(Expression.Constant(EngineExceptionFactory.ValuesScriptObjectIndexerRequiresASingleStringParameter()))), Restrictions.Merge(GetKeyRestrictions(args[0])));
            return new DynamicMetaObject(SetMember(BindingUtils.GetLimitExpression(args[0]), value.Expression), Restrictions.Merge(GetKeyRestrictions(args[0])));
        }
        /// <summary>
        /// A null key has no runtime type to test, so it is restricted by instance equality with
        /// null. Any other key is restricted to its limit type; for example, "x" yields a type
        /// restriction on string.
        /// </summary>
        private static BindingRestrictions GetKeyRestrictions(DynamicMetaObject key)
        {
            if (key.HasValue && key.Value == null)
                return key.Restrictions.Merge(BindingRestrictions.GetInstanceRestriction(key.Expression, null));
            return key.Restrictions.Merge(BindingRestrictions.GetTypeRestriction(key.Expression, key.LimitType));
        }
        private Expression GetMember(Expression memberNameExpr)
        {
            // Get is looked up on LimitType, the runtime type of the bound object. The call is
            // wrapped with EnsureObjectResult, as the other results built in this class are.
            return BindingUtils.EnsureObjectResult(
                BindingUtils.GetLimitExpression(this)
                  .Call(LimitType.GetMethod("Get"), memberNameExpr));
        }
        private Expression SetMember(Expression memberNameExpr, Expression value)
        {
            return BindingUtils.EnsureObjectResult(
                BindingUtils.GetLimitExpression(this)
                  .Call(LimitType.GetMethod("Set"), memberNameExpr, value));
        }

        public override DynamicMetaObject BindDeleteMember(DeleteMemberBinder binder)
        {
            return new DynamicMetaObject(
                BindingUtils.GetLimitExpression(this).Call(typeof (ScriptObject).GetMethod("RemoveMember"),
                                                           Expression.Constant(binder.Name))
                , Restrictions);
        }

        public override DynamicMetaObject BindInvokeMember(InvokeMemberBinder binder, DynamicMetaObject[] args)
        {
            Expression limit = BindingUtils.GetLimitExpression(this);
            Expression result;

            switch (binder.Name)
            {
                // HasMember, RemoveMember and Copy call ScriptObject's own methods directly, with
                // each argument taken at its limit type. A script member with one of these names
                // is therefore not reached through a call.
                case "HasMember":
                case "RemoveMember":
                case "Copy":
                    result = BindingUtils.EnsureObjectResult(limit.Call(typeof (ScriptObject).GetMethod(binder.Name),
                                        args.Select(arg => BindingUtils.GetLimitExpression(arg)).ToArray()));
                    break;
                default:
                    // The member value is read by name, then invoked through a nested dynamic site
                    // created from the binder's invoke binder. That site receives the member
                    // value, the receiver as object and the arguments as object, so obj.f(1, 2)
                    // invokes Get("f") with obj, 1 and 2.
                    var getMember = ScriptObject.Expressions.Get(limit, binder.Name);
                    var invokeArgs = args.Select(arg => Expression.Convert(arg.Expression, typeof(object)));
                    var dynInvoke = Expression.Dynamic(((ScriptInvokeMemberBinder)binder).GetInvokeBinder(), typeof(object), new [] { getMember, Expression.Convert(Expression, typeof(object)) }.Concat(invokeArgs));
                    // The nested call is wrapped in a parameterless lambda so that InvokeMember
                    // can run it inside its try block. The same arguments are also passed as an
                    // object array for the op_MissingMethod fallback.
                    result = Expressions.DynamicInvokeMember(BindingUtils.GetLimitExpression(this),
                        binder.Name,
                        Expression.Lambda(dynInvoke),
                        Expression.NewArrayInit(typeof(object), invokeArgs));
                    break;
            }

            // Only the object's restrictions apply here, because the argument types are handled by
            // the nested dynamic site when it runs.
            return new DynamicMetaObject(result, Restrictions);
        }
        /// <summary>
        /// The delegate assignment fixes the MethodInfo of the public static InvokeMember. Its
        /// Func&lt;object&gt; parameter selects that overload and not the private instance
        /// InvokeMember that takes DynamicMetaObject arguments.
        /// </summary>
        private static class Expressions
        {
            private static readonly MethodInfo _invokeMemberMethodInfo;

            static Expressions()
            {
                Func<ScriptObject, string, Func<object>, object[], object> op = ScriptObjectMetaObject.InvokeMember;
                _invokeMemberMethodInfo = op.Method;
            }
            public static Expression DynamicInvokeMember(Expression scriptObject, string methodName, Expression invoker, Expression  args)
            {
                return ExpressionFactory.Call(_invokeMemberMethodInfo, scriptObject, Expression.Constant(methodName), invoker, args);
            }
        }
        /// <summary>
        /// Any MissingMemberException raised while invoker runs is caught, including one thrown
        /// from inside the called member, and other exceptions propagate unchanged. If the object
        /// has an op_MissingMethod member, its result is returned. Otherwise a new
        /// MissingMemberException with the engine's message is thrown.
        /// </summary>
        public static object InvokeMember(ScriptObject so, string method, Func<object> invoker, params object[] arguments)
        {
            try
            {
                return invoker();
            }
            catch (System.MissingMemberException)
            {
                var opMissingMethod = "op_MissingMethod";
                if (so.HasMember(opMissingMethod))
                {
                    var opMissing = so.Get(opMissingMethod);
                    dynamic y = opMissing;
                    // The op_MissingMethod member receives the object, the requested method name
                    // and the original arguments as a single array, not spread out.
                    return y(so, method, arguments);
                }
                else
                {
                    throw new MissingMemberException(RuntimeErrorMessageFactory.ValuesMemberMethodNotFoundOnScriptObject(method).ErrorMessage);
                }
            }
        }
        /// <summary>
        /// Each supported operator maps to one ScriptObject method. Any operator not listed, such
        /// as NotEqual or Power, binds to a rule that throws an error naming the operation.
        /// </summary>
        public override DynamicMetaObject BindBinaryOperation(BinaryOperationBinder binder, DynamicMetaObject arg)
        {
            DynamicMetaObject result = null;
            switch (binder.Operation)
            {
                case ExpressionType.Add:
                    result = MakeAdd(arg);
                    break;
                case ExpressionType.Subtract:
                    result = MakeSubtract(arg);
                    break;
                case ExpressionType.Multiply:
                    result = MakeMultiply(arg);
                    break;
                case ExpressionType.Divide:
                    result = MakeDivide(arg);
                    break;
                case ExpressionType.Modulo:
                    result = MakeModulo(arg);
                    break;
                case ExpressionType.GreaterThan:
                    result = MakeGreater(arg);
                    break;
                case ExpressionType.GreaterThanOrEqual:
                    result = MakeGreaterOrEqual(arg);
                    break;
                case ExpressionType.LessThan:
                    result = MakeLess(arg);
                    break;
                case ExpressionType.LessThanOrEqual:
                    result = MakeLessOrEqual(arg);
                    break;
                case ExpressionType.Equal:
                    result = MakeEquals(arg);
                    break;
                case ExpressionType.And:
                    result = MakeAnd(arg);
                    break;
                case ExpressionType.Or:
                    result = MakeOr(arg);
                    break;
                default:
                    return new DynamicMetaObject(BindingUtils.EnsureObjectResult(
                            Expression.Throw(
                                Expression.Constant(
                                    EngineExceptionFactory.ValuesOperationNotSupported(string.Format("{0}", binder.Operation))))),
                        Restrictions);
            }
            return result;
        }

        public override DynamicMetaObject BindUnaryOperation(UnaryOperationBinder binder)
        {
            DynamicMetaObject result = null;
            switch (binder.Operation)
            {
                case ExpressionType.Increment:
                    result = MakeIncrement();
                    break;
                case ExpressionType.Decrement:
                    result = MakeDecrement();
                    break;
                case ExpressionType.Not:
                // Not and OnesComplement both map to op_Not.
                case ExpressionType.OnesComplement:
                    result = MakeNot();
                    break;
                case ExpressionType.Negate:
                    result = MakeNegate();
                    break;

            }
            return result;
        }
        /// <summary>
        /// The named method is looked up on ScriptObject and called on the receiver with each
        /// argument's expression as it stands. Only the object's restrictions are attached, not the
        /// argument's.
        /// </summary>
        private DynamicMetaObject InvokeMember(string member, params DynamicMetaObject[] args)
        {
            return new DynamicMetaObject(BindingUtils.EnsureObjectResult(BindingUtils.GetLimitExpression(this).Call(typeof(ScriptObject).GetMethod(member), args.Select(arg => arg.Expression))),
                                         Restrictions);
        }
        protected DynamicMetaObject MakeAnd(DynamicMetaObject arg)
        {
            return InvokeMember("op_And", arg);
        }
        protected DynamicMetaObject MakeOr(DynamicMetaObject arg)
        {
            return InvokeMember("op_Or", arg);
        }
        protected DynamicMetaObject MakeNot()
        {
            return InvokeMember("op_Not");
        }
        protected DynamicMetaObject MakeNegate()
        {
            return InvokeMember("op_Negate");
        }
        protected DynamicMetaObject MakeEquals(DynamicMetaObject arg)
        {
            return InvokeMember("op_Equal", arg);
        }
        protected DynamicMetaObject MakeGreater(DynamicMetaObject arg)
        {
            return InvokeMember("op_Greater", arg);
        }
        protected DynamicMetaObject MakeGreaterOrEqual(DynamicMetaObject arg)
        {
            return InvokeMember("op_GreaterOrEqual", arg);
        }
        protected DynamicMetaObject MakeLess(DynamicMetaObject arg)
        {
            return InvokeMember("op_Less", arg);
        }
        protected DynamicMetaObject MakeLessOrEqual(DynamicMetaObject arg)
        {
            return InvokeMember("op_LessOrEqual", arg);
        }
        protected DynamicMetaObject MakeIncrement()
        {
            // Increment reuses op_Add with Int32Caster.One as the operand, so ScriptObject needs
            // no separate increment method. Decrement works the same way through op_Subtract.
            DynamicMetaObject one = new DynamicMetaObject(Int32Caster.One, BindingRestrictions.Empty);
            return MakeAdd(one);
        }
        protected DynamicMetaObject MakeDecrement()
        {
            DynamicMetaObject one = new DynamicMetaObject(Int32Caster.One, BindingRestrictions.Empty);
            return MakeSubtract(one);
        }
        protected DynamicMetaObject MakeAdd(DynamicMetaObject arg)
        {
            return InvokeMember("op_Add", arg);
        }
        protected DynamicMetaObject MakeSubtract(DynamicMetaObject arg)
        {
            return InvokeMember("op_Subtract", arg);
        }
        protected DynamicMetaObject MakeMultiply(DynamicMetaObject arg)
        {
            return InvokeMember("op_Multiply", arg);
        }
        protected DynamicMetaObject MakeDivide(DynamicMetaObject arg)
        {
            return InvokeMember("op_Divide", arg);
        }
        protected DynamicMetaObject MakeModulo(DynamicMetaObject arg)
        {
            // Modulo maps to the method named op_Mod, not op_Modulo.
            return InvokeMember("op_Mod", arg);
        }
    }
}
