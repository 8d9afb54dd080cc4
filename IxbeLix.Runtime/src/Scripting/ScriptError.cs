/*
 * Wraps an exception so that dynamic script code can read it as an error value. GetMetaObject
 * gives the runtime a meta-object that binds reads of FromScript, Value and Class on the wrapper,
 * and passes any other member name to MetaObjectBase. Each of these bindings keeps the ScriptError
 * type restriction, so a cached rule is reused only for ScriptError instances.
 */
namespace IxbeLix.Runtime.Scripting
{
    using System;
    using System.Dynamic;
    using System.Linq.Expressions;

    using IxbeLix.Runtime.Engine.Compiler;


    [Serializable]
    internal class ScriptError : IDynamicMetaObjectProvider
    {
        public ScriptError(Exception ex)
        {
            // A null ex is kept as given, and then FromScript is false and Value evaluates to
            // null.
            this.Ex = ex;
        }

        public Exception Ex { get; private set; }

        public bool FromScript
        {
            // True only when the wrapped exception is a ScriptRuntimeException, meaning the script
            // raised it.
            get { return this.Ex as ScriptRuntimeException != null; }
        }

        public DynamicMetaObject GetMetaObject(Expression parameter)
        {
            return new ScriptErrorMetaObject(this, parameter);
        }

        [System.Reflection.Obfuscation]
        private class ScriptErrorMetaObject : MetaObjectBase
        {
            public ScriptErrorMetaObject(ScriptError error, Expression expr)
                : base(expr, BindingUtils.GetTypeRestriction(expr, typeof(ScriptError), error), error)
            {
            }

            public override DynamicMetaObject BindGetMember(GetMemberBinder binder)
            {
                // Names are compared case-sensitively, so a read of "fromScript" goes on to the
                // base binding.
                if (binder.Name == "FromScript")
                    return new DynamicMetaObject(BindingUtils.EnsureObjectResult(BindingUtils.GetLimitExpression(this).Property("FromScript")), this.Restrictions);
                else if (binder.Name == "Value")
                {
                    // Value returns the value the script raised when FromScript is true, and
                    // otherwise the exception itself.
                    return new DynamicMetaObject(Expression.Condition(BindingUtils.GetLimitExpression(this).Property("FromScript"),
                        Expression.Convert(BindingUtils.GetLimitExpression(this).Property("Ex"), typeof(ScriptRuntimeException)).Property("Value"),
                        Expression.Convert(BindingUtils.GetLimitExpression(this).Property("Ex"), typeof(object))), this.Restrictions);
                }
                else if (binder.Name == "Class")
                {
                    // Class is the fixed string "ScriptError", whatever the wrapped exception's
                    // type is.
                    return new DynamicMetaObject(Expression.Constant("ScriptError"), this.Restrictions);
                }
                return base.BindGetMember(binder);
            }
        }
    }
}
