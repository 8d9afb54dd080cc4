/*
 * Dynamic binding for everything scripts touch besides plain engine values. CreateInstanceHelper
 * and StaticInteropHelper are placeholders that scripts call or read; their meta objects turn
 * those uses into constructor calls by type name, or into static field, property and method access
 * on a fixed Type. InteropMetaObject binds ordinary .NET values: getters and setters by get_ and
 * set_ names, method calls by best match with a C# runtime binder fallback, and binary operators
 * through the C# binder. ScriptObject is the engine's keyed object with a prototype chain and
 * change events; its dynamic binding is given to ScriptObjectMetaObject.
 */
namespace IxbeLix.Runtime.Scripting
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Dynamic;
    using System.Linq;
    using System.Linq.Expressions;

    using IxbeLix.Runtime.Engine.Compiler;
    using IxbeLix.Runtime.Engine.ImplicitCasting;
    using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison;

    #region Helpers

    /// <summary>
    /// Helper to allow for creation of new object instances through script.
    /// </summary>
    internal class CreateInstanceHelper : IDynamicMetaObjectProvider
    {
        public CreateInstanceHelper()
        {
        }

        public DynamicMetaObject GetMetaObject(Expression parameter)
        {
            return new _MetaObject(parameter, this);
        }

        /// <summary>
        /// Only invoke is overridden. Any other operation on New uses DynamicMetaObject's default
        /// binding.
        /// </summary>
        private class _MetaObject : DynamicMetaObject
        {
            public _MetaObject(Expression expr, CreateInstanceHelper obj)
                : base(expr, BindingRestrictions.Empty, obj)
            {
            }

            public override DynamicMetaObject BindInvoke(InvokeBinder binder, DynamicMetaObject[] args)
            {
                // args[1] carries the type name and is cast to its runtime type. args[0] is not
                // read here.
                var LimitExpression = BindingUtils.GetLimitExpression(args[1]);
                // The remaining arguments are boxed into an object[] for the constructor. With
                // four call arguments, args[2] and args[3] become a two-element array.
                var newArgs = Expression.NewArrayInit(typeof(object), args.Skip(2).Select(arg => BindingUtils.EnsureObjectResult(arg.Expression)));
                var newExpression = TypeUtils.Expressions.CreateInstanceFromTypeName(LimitExpression, newArgs);
                // The only restriction is equality of the type-name value, so the rule is reused
                // whenever the same name is passed, whatever the types of the constructor
                // arguments.
                var restrictions = BindingRestrictions.GetExpressionRestriction(new EqualToExpression(LimitExpression, Expression.Constant(args[1].Value)));
                return new DynamicMetaObject(newExpression, restrictions);
            }
        }
    }

    /// <summary>
    /// Helper to allow support for interacting with static objects while under script.
    /// </summary>
    internal class StaticInteropHelper : IDynamicMetaObjectProvider
    {
        public StaticInteropHelper(Type type)
        {
            TargetType = type;
        }

        /// <summary>
        /// Fixed at construction, and it is the only state the meta object reads.
        /// </summary>
        public Type TargetType { get; private set; }

        public DynamicMetaObject GetMetaObject(Expression parameter)
        {
            return new SIHMetaObject(parameter, this);
        }

        private class SIHMetaObject : MetaObjectBase
        {
            /// <summary>
            /// The restriction checks both that the value is a StaticInteropHelper and that it has
            /// this TargetType, so Util.Math and Util.String share one class but never share a
            /// cached rule.
            /// </summary>
            public SIHMetaObject(Expression expr, StaticInteropHelper obj)
                : base(expr,
                    BindingRestrictions.GetExpressionRestriction(
                        Expression.AndAlso(
                            Expression.TypeIs(expr, typeof(StaticInteropHelper)),
                            new EqualToExpression(
                                ExpressionFactory.Property<StaticInteropHelper>(Expression.Convert(expr, typeof(StaticInteropHelper)), sih => sih.TargetType),
                                Expression.Constant(obj.TargetType))
                            )
                        ),
                    obj)
            {
            }

            public override DynamicMetaObject BindGetMember(GetMemberBinder binder)
            {
                // A public static field is tried first; enum constants and TypeInterop.EmptyTypes
                // are found here.
                var fi = (Value as StaticInteropHelper).TargetType.GetField(binder.Name);
                if (fi != null)
                    return new DynamicMetaObject(BindingUtils.EnsureObjectResult(Expression.Field(null, fi).EnsureCastTo(fi.FieldType)), this.Restrictions);
                else
                {
                    // Otherwise the member is read through the first public static get_ method, so
                    // a static property works. First throws InvalidOperationException when no such
                    // getter exists, for example for an unknown name.
                    var method = TypeUtils.GetPublicStaticMethods((Value as StaticInteropHelper).TargetType, string.Format("get_{0}", binder.Name)).First();
                    return new DynamicMetaObject(BindingUtils.EnsureObjectResult(ExpressionFactory.Call(method).EnsureCastTo(method.ReturnType)), this.Restrictions);
                }
            }

            public override DynamicMetaObject BindSetMember(SetMemberBinder binder, DynamicMetaObject value)
            {
                // Assignment calls the static set_ method. The value's type is added to the
                // restrictions, so a value of another type rebinds.
                var expr = BindingUtils.EnsureObjectResult(TypeUtils.CallStaticMethod((Value as StaticInteropHelper).TargetType, string.Format("set_{0}", binder.Name), value.Expression));
                var restrictions = this.Restrictions.Merge(value.Restrictions);
                restrictions = restrictions.Merge(BindingUtils.GetTypeRestriction(value));
                return new DynamicMetaObject(expr, restrictions);
            }

            public override DynamicMetaObject BindInvokeMember(InvokeMemberBinder binder, DynamicMetaObject[] args)
            {
                Type targetType = (Value as StaticInteropHelper).TargetType;
                // Only static methods are considered, and names are compared case-insensitively,
                // so Util.Math.max and Util.Math.Max reach the same overload set.
                // SelectBestMethodMatch picks among them by the arguments' runtime types.
                var methodInfo = TypeUtils.SelectBestMethodMatch(args.Select(arg => arg.LimitType).ToArray(), targetType.GetMethods().Where(m => m.IsStatic && m.Name.ToLowerInvariant() == binder.Name.ToLowerInvariant()).ToArray());
                if (methodInfo == null)
                    return BindingUtils.InvokeStaticMethodWithCSharpBinder(targetType, binder.Name, args);


                var expression = BindingUtils.EnsureObjectResult(TypeUtils.CallMethod(methodInfo, null, args.Select(arg => BindingUtils.GetLimitExpression(arg)).ToArray()));

                // The restrictions combine the helper's own, every argument's, and each argument's
                // type, so a call with different argument types rebinds.
                var restrictions = this.Restrictions.Merge(BindingRestrictions.Combine(args));
                Array.ForEach(args, arg => restrictions = restrictions.Merge(BindingUtils.GetTypeRestriction(arg)));

                return new DynamicMetaObject(expression, restrictions);
            }
        }
    }

    #endregion Helpers

    /// <summary>
    /// Base class for all interop objects universally implementing the default logic of invoking engine operations on the interop value.
    /// </summary>
    [System.Reflection.Obfuscation]
    internal class InteropMetaObject : DynamicMetaObject
    {
        /// <summary>
        /// The restriction comes from the value's runtime type. A null value throws
        /// NullReferenceException here, because GetType is called on it.
        /// </summary>
        public InteropMetaObject(Expression expr, object value)
            : base(expr, BindingUtils.GetTypeRestriction(expr, value.GetType(), value), value)
        {
        }

        public InteropMetaObject(Expression expr, BindingRestrictions restrictions, object value)
            : base(expr, restrictions, value)
        {
        }

        public override DynamicMetaObject BindGetMember(GetMemberBinder binder)
        {
            // Class is answered from the runtime type's FullName (for example "System.DateTime"),
            // and it shadows any real property named Class.
            if (binder.Name == "Class")
            {
                return new DynamicMetaObject(
                   ExpressionFactory.Call(Expression, typeof(object).GetMethod("GetType")).Property("FullName"), Restrictions);
            }

            // The getter is looked up by its get_ name on the runtime type, case-sensitively. An
            // overloaded get_ name, such as several indexers, makes GetMethod throw
            // AmbiguousMatchException.
            var method = Value.GetType().GetMethod(string.Format("get_{0}", binder.Name));
            if (method == null)
            {
                // A missing getter binds to an expression that throws, so the error appears when
                // the rule runs rather than while binding.
                return new DynamicMetaObject
                (
                    BindingUtils.EnsureObjectResult(Expression.Throw(Expression.Constant(EngineExceptionFactory.ValuesUnableToResolveGetterForMemberOnType(binder.Name, Value.GetType().FullName)))),
                   Restrictions
                );
            }

            return new DynamicMetaObject(BindingUtils.EnsureObjectResult(ExpressionFactory.Call(BindingUtils.GetLimitExpression(this), method).EnsureCastTo(method.ReturnType)), Restrictions);
        }

        public override DynamicMetaObject BindSetMember(SetMemberBinder binder, DynamicMetaObject value)
        {
            // Setters follow the same rules as getters: a set_ name, and a throwing expression
            // when none is found.
            var method = Value.GetType().GetMethod(string.Format("set_{0}", binder.Name));
            if (method == null)
            {
                return new DynamicMetaObject
                (
                    BindingUtils.EnsureObjectResult(Expression.Throw(Expression.Constant(EngineExceptionFactory.ValuesUnableToResolveSetterForMemberOnType(binder.Name, Value.GetType().FullName)))),
                   Restrictions
                );
            }

            var restrictions = Restrictions.Merge(value.Restrictions);
            // A null value is restricted on being null and a non-null value on its type, so the
            // rule is not reused across that change.
            if (TypeHelpers.IsNullValue(value))
                restrictions = restrictions.Merge(BindingUtils.GetNullableExpressionRestriction(value.Expression));
            else
                restrictions = restrictions.Merge(BindingUtils.GetTypeRestriction(value));

            // The value is cast to the setter's single parameter type before the call.
            return new DynamicMetaObject(BindingUtils.EnsureObjectResult(ExpressionFactory.Call(BindingUtils.GetLimitExpression(this), method, value.Expression.EnsureCastTo(method.GetParameters()[0].ParameterType))), restrictions);
        }

        /// <summary>
        /// Unary operators an interop value does not bind itself give the same not-supported
        /// error as MetaObjectBase.
        /// </summary>
        public override DynamicMetaObject BindUnaryOperation(UnaryOperationBinder binder)
        {
            return new DynamicMetaObject(BindingUtils.EnsureObjectResult(Expression.Throw(Expression.Constant(EngineExceptionFactory.ValuesOperationIsNotSupportedInThisContext(string.Format("{0}", binder.Operation))))), Restrictions);
        }

        /// <summary>
        /// The base class passes the operand through unchanged; derived classes can override this
        /// to convert operands when the two operand types differ.
        /// </summary>
        protected virtual Expression CastImplicitlyToNumeric(Expression operand)
        {
            return operand;
        }

        public override DynamicMetaObject BindBinaryOperation(BinaryOperationBinder binder, DynamicMetaObject arg)
        {
            var argInfos = new Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo[2];
            var args = new Expression[2];

            argInfos[0] = Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo.Create(Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags.None, null);
            // The hook runs only when the operand types differ: long + decimal sends both operands
            // through it, while long + long sends neither.
            args[0] = LimitType != arg.LimitType ? CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(this)) : BindingUtils.GetLimitExpression(this);

            argInfos[1] = Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfo.Create(Microsoft.CSharp.RuntimeBinder.CSharpArgumentInfoFlags.None, null);
            args[1] = arg.LimitType != LimitType ? CastImplicitlyToNumeric(BindingUtils.GetLimitExpression(arg)) : BindingUtils.GetLimitExpression(arg);

            // The operation itself is left to the C# runtime binder, with LimitType as the
            // context, so C# operator rules decide the result, which is boxed to object.
            var expr = Expression.Dynamic(Microsoft.CSharp.RuntimeBinder.Binder.BinaryOperation(Microsoft.CSharp.RuntimeBinder.CSharpBinderFlags.ResultDiscarded, binder.Operation, LimitType, argInfos), typeof(object), args);
            var restrictions = BindingUtils.GetTypeRestriction(this);
            // The argument is restricted on being null or on its type, next to this value's type
            // restriction.
            restrictions = restrictions.Merge(TypeHelpers.IsNullValue(arg) ? BindingRestrictions.GetExpressionRestriction(ExpressionFactory.IsNull(arg.Expression)) : BindingUtils.GetTypeRestriction(arg));
            return new DynamicMetaObject(expr, restrictions);
        }

        public override DynamicMetaObject BindInvokeMember(InvokeMemberBinder binder, DynamicMetaObject[] args)
        {
            // Unlike the static helper, both instance and static methods are candidates, again
            // matched case-insensitively by name.
            var methodInfo = TypeUtils.SelectBestMethodMatch(args.Select(arg => arg.LimitType).ToArray(), LimitType.GetMethods().Where(m => m.Name.ToLowerInvariant() == binder.Name.ToLowerInvariant()).ToArray());
            if (methodInfo == null)
                return BindingUtils.InvokeInstanceMethodWithCSharpBinder(this, binder.Name, args);

            var expression = BindingUtils.EnsureObjectResult(TypeUtils.CallMethod(methodInfo, BindingUtils.GetLimitExpression(this), args.Select(arg => BindingUtils.GetLimitExpression(arg)).ToArray()));
            var restrictions = BindingUtils.GetTypeRestriction(this);

            // Each argument adds either a null check or a type check, so a rule bound for a null
            // argument is not reused for a non-null one.
            foreach (var arg in args)
            {
                BindingRestrictions restriction = null;
                if (TypeHelpers.IsNullValue(arg))
                    restriction = BindingRestrictions.GetExpressionRestriction(ExpressionFactory.IsNull(arg.Expression));
                else
                    restriction = BindingUtils.GetTypeRestriction(arg);
                restrictions = restrictions.Merge(restriction);
            }

            return new DynamicMetaObject(expression, restrictions);
        }
    }

    /// <summary>
    /// Script object made by object literals: keyed members, a Class name and a prototype chain
    /// that member reads fall back to. Operators on it call the script's own op_* members.
    /// </summary>
    internal class ScriptObject : IScriptObject, IDynamicMetaObjectProvider, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds this object's own members only; members found through Prototype stay on the
        /// prototype.
        /// </summary>
        private readonly Dictionary<string, object> _members = new Dictionary<string, object>();

        /// <summary>
        /// Raised by Set and RemoveMember with ExtendedPropertyChangedEventArgs. Copy raises
        /// nothing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returned by ToString, which gives null if Class was never set.
        /// </summary>
        public string Class { get; set; }

        public ScriptObject Prototype { get; set; }

        IScriptObject IScriptObject.Prototype
        {
            get { return Prototype; }
        }

        /// <summary>
        /// Reading goes through Get, so a missing name throws MissingMemberException. Writing goes
        /// through Set and only changes this object.
        /// </summary>
        public object this[string key]
        {
            get { return Get(key); }
            set { Set(key, value); }
        }

        public IEnumerable<string> Members
        {
            // Snapshots the own keys into a new list, so callers can change the object while
            // enumerating the result. Prototype members are not included.
            get { return _members.Keys.ToList(); }
        }

        public IEnumerable<string> Properties
        {
            // A null value counts as a property, because IsMethod only accepts a ScriptFunction or
            // a Delegate.
            get { return _members.Where(m => !IsMethod(m.Value)).Select(m => m.Key).ToList(); }
        }

        public IEnumerable<string> Methods
        {
            get { return _members.Where(m => IsMethod(m.Value)).Select(m => m.Key).ToList(); }
        }

        private static bool IsMethod(object value)
        {
            return value is ScriptFunction || value is Delegate;
        }

        /// <summary>
        /// Reads a member of this object or, failing that, of its prototype chain; a name found
        /// nowhere throws MissingMemberException.
        /// </summary>
        public object Get(string name)
        {
            // Walks this object, then its prototype, then that prototype's prototype, and the
            // first hit wins, so an own member shadows an inherited one. A stored null counts as
            // found. The chain must not loop back on itself, or a missing name never ends the
            // walk.
            for (var so = this; so != null; so = so.Prototype)
            {
                object value;
                if (so._members.TryGetValue(name, out value))
                    return value;
            }
            throw new MissingMemberException(RuntimeErrorMessageFactory.ValueMemberNotFoundOnScriptObject(name).ErrorMessage);
        }

        /// <summary>
        /// Sets a member on this object only (never on the prototype) and returns the value.
        /// </summary>
        public object Set(string name, object value)
        {
            object oldValue;
            // Whether the name already exists on this object decides the event kind: Set("a",1)
            // then Set("a",2) raises Added, then Modified from 1 to 2. A name that exists only on
            // the prototype counts as Added.
            var exists = _members.TryGetValue(name, out oldValue);
            // The store happens before the event, so handlers already see the new value.
            _members[name] = value;
            OnPropertyChanged(exists
                ? ExtendedPropertyChangedEventArgs.MakeModified(name, oldValue, value)
                : ExtendedPropertyChangedEventArgs.MakeAdded(name, value));
            return value;
        }

        public bool HasMember(string name)
        {
            // Uses the same prototype walk as Get, so it is true exactly when Get would not throw.
            for (var so = this; so != null; so = so.Prototype)
            {
                if (so._members.ContainsKey(name))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only removes an own member. A member with the same name on the prototype stays visible
        /// through Get afterwards.
        /// </summary>
        public bool RemoveMember(string name)
        {
            object oldValue;
            if (!_members.TryGetValue(name, out oldValue))
                return false;
            _members.Remove(name);
            OnPropertyChanged(ExtendedPropertyChangedEventArgs.MakeRemoved(name, oldValue));
            return true;
        }

        /// <summary>
        /// A new object with the same Class, Prototype and own members (values are not copied).
        /// </summary>
        public ScriptObject Copy()
        {
            // A shallow copy: the Prototype object and the member values are shared, and no change
            // events are raised for the copied members.
            var copy = new ScriptObject { Class = Class, Prototype = Prototype };
            foreach (var member in _members)
                copy._members.Add(member.Key, member.Value);
            return copy;
        }

        IScriptObject IScriptObject.Copy()
        {
            return Copy();
        }

        /// <summary>
        /// Calls a method member with this object as its "this".
        /// </summary>
        public object Invoke(string method, params dynamic[] args)
        {
            // Get walks the prototype chain, so inherited methods can be called, and a missing
            // name throws MissingMemberException.
            var member = Get(method);
            var function = member as ScriptFunction;
            if (function != null)
                return function.Invoke(new object[] { this }.Concat(args).ToArray());
            var @delegate = member as Delegate;
            if (@delegate == null)
                throw EngineExceptionFactory.MemberIsNotAcallableMethod(method);
            // A Delegate, such as the Util entries made by Interop.Make, gets the arguments
            // without this. DynamicInvoke wraps exceptions the delegate throws in
            // TargetInvocationException.
            return @delegate.DynamicInvoke(args);
        }

        public override string ToString()
        {
            return Class;
        }

        private void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            // Copying the handler to a local first means an unsubscribe between the check and the
            // call cannot leave a null to invoke.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, args);
        }

        public DynamicMetaObject GetMetaObject(Expression parameter)
        {
            // A new meta object is created for every binding request, and it captures this
            // instance.
            return new ScriptObjectMetaObject(this, parameter);
        }

        #region Operators

        // Operators are found by name by ScriptObjectMetaObject and run the script member of the
        // same name with this object first.
        public object op_And(object arg) { return Invoke("op_And", arg); }
        public object op_Or(object arg) { return Invoke("op_Or", arg); }
        /// <summary>
        /// The unary operators pass no argument. Every op_ method looks up the script member of the
        /// same name, so an operator the script never defined throws MissingMemberException.
        /// </summary>
        public object op_Not() { return Invoke("op_Not"); }
        public object op_Negate() { return Invoke("op_Negate"); }
        public object op_Equal(object arg) { return Invoke("op_Equal", arg); }
        public object op_Greater(object arg) { return Invoke("op_Greater", arg); }
        public object op_GreaterOrEqual(object arg) { return Invoke("op_GreaterOrEqual", arg); }
        public object op_Less(object arg) { return Invoke("op_Less", arg); }
        public object op_LessOrEqual(object arg) { return Invoke("op_LessOrEqual", arg); }
        /// <summary>
        /// The arithmetic operators forward their single argument the same way; op_Mod is the
        /// member for the modulo operator.
        /// </summary>
        public object op_Add(object arg) { return Invoke("op_Add", arg); }
        public object op_Subtract(object arg) { return Invoke("op_Subtract", arg); }
        public object op_Multiply(object arg) { return Invoke("op_Multiply", arg); }
        public object op_Divide(object arg) { return Invoke("op_Divide", arg); }
        public object op_Mod(object arg) { return Invoke("op_Mod", arg); }

        #endregion

        public static class Expressions
        {
            /// <summary>
            /// Builds a call to ScriptObject.Get with a constant name, so it follows the same
            /// prototype walk and the same missing-member error. The cast throws
            /// InvalidCastException if the expression is not a ScriptObject.
            /// </summary>
            public static Expression Get(Expression scriptObject, string name)
            {
                return Expression.Call(Expression.Convert(scriptObject, typeof(ScriptObject)), typeof(ScriptObject).GetMethod("Get"), Expression.Constant(name));
            }
        }
    }
}
