/*
 * Builds LINQ expression-tree nodes for the compiler, mostly member accesses and method calls. The
 * routing overloads at the end check whether a member's declaring type (or, for name lookups, the
 * instance's type) is a value type. If it is, they use the WithBlockCheck builders; otherwise they
 * call the matching Expression factory directly. A WithBlockCheck builder leaves parameters and
 * constants in place but assigns any other instance or argument to a fresh block variable, in
 * left-to-right order, and emits the access as the block's last, value-producing step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Runtime.Engine.Logic;

namespace IxbeLix.Runtime.Engine.Compiler
{
    internal static class ExpressionFactory
    {
        /// <summary>
        /// Name of Nullable&lt;T&gt;.HasValue, set once by the static constructor and used by
        /// IsNull to find that property on the concrete nullable type.
        /// </summary>
        private static readonly string _nullableHasValuePropertyName;

        // |\ Static Constructor
        static ExpressionFactory()
        {
            // The name comes from the member node of a lambda's expression tree rather than a
            // string literal, so it follows the real property.
            _nullableHasValuePropertyName = ((MemberExpression)TypeUtils.UnwrapConversionExpression(((Expression<Func<int?, bool>>)(value => value.HasValue)).Body)).Member.Name;
        }

        // |\ Dynamic Properties
        public static Expression Property<TExpr>(this Expression expr, Expression<Func<TExpr, object>> prop)
        {
            // The selector returns object, so a value-typed member appears under a Convert node;
            // the body goes through UnwrapConversionExpression first, and a body that is not a
            // member access makes this cast throw.
            var memberExpr = (MemberExpression)TypeUtils.UnwrapConversionExpression(prop.Body);
            // The instance is first converted to the member's declaring type, so callers may pass
            // an expression typed as object or a base type; properties then take the
            // value-type-aware Property overload.
            if (memberExpr.Member is PropertyInfo)
                return Property(Expression.Convert(expr, memberExpr.Member.DeclaringType), (PropertyInfo)memberExpr.Member);

            // Any member that is not a property is treated as a field and accessed with
            // Expression.Field directly.
            return Expression.Field(Expression.Convert(expr, memberExpr.Member.DeclaringType), (FieldInfo)memberExpr.Member);
        }

        // |\ Helper Extensions
        public static Expression Convert(this Expression value, Type type)
        {
            return Expression.Convert(value, type);
        }

        /// <summary>
        /// Yields a bool expression: for Nullable&lt;T&gt; the negation of HasValue, for other
        /// value types the shared false expression from Function, since they can't be null, and for
        /// reference types an equality test against a null constant of the same type.
        /// </summary>
        public static Expression IsNull(this Expression value)
        {
            var targetType = value.Type;

            // |\ If it's a value type
            if (targetType.IsValueType)
            {
                // |\ If it's a nullable, we can call HasValue
                if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Nullable<>))
                    return (Expression.Not(Property(value, targetType.GetProperty(_nullableHasValuePropertyName))));

                // |\ Otherwise, we have a primitive, so return false;
                return Function.FalseExpression;
            }

            // |\ It must be an object, so compare against null
            return Expression.Equal(value, Expression.Constant(null, value.Type));
        }
        /// <summary>
        /// Reading a parameter or constant node again does no extra work and has no side effects,
        /// so the block builders leave these as they are.
        /// </summary>
        public static bool IsVariableOrConstant(this Expression value) { return value.NodeType == ExpressionType.Parameter || value.NodeType == ExpressionType.Constant; }
        /// <summary>
        /// All returns true for an empty sequence, so calls with no arguments take the direct path
        /// when the instance qualifies.
        /// </summary>
        public static bool AreAllVariablesOrConstants(this IEnumerable<Expression> values) { return values.All(IsVariableOrConstant); }

        // |\ Standard method handling
        public static Expression CallWithBlockCheck(Expression instance, MethodInfo methodInfo)
        {
            // An instance that is already a parameter or constant needs no temporary, so a plain
            // call node is returned with no block.
            if (instance.IsVariableOrConstant())
                return Expression.Call(instance, methodInfo);

            var parms = new List<ParameterExpression>();
            var blockSteps = new List<Expression>();

            // The instance is assigned to a new block variable and the call is made on that
            // variable; the block's value is its last step, the call result.
            instance = CheckConvertToBlockParameter(instance, parms, blockSteps);
            blockSteps.Add(Expression.Call(instance, methodInfo));

            return Expression.Block(parms, blockSteps);
        }
        public static Expression CallWithBlockCheck(Expression instance, MethodInfo methodInfo, params Expression[] args)
        {
            // The plain call needs the instance and every argument to be variables or constants;
            // one complex argument is enough to build a block, though simple ones still pass
            // through unchanged.
            if (instance.IsVariableOrConstant() && args.AreAllVariablesOrConstants())
                return Expression.Call(instance, methodInfo, args);

            List<ParameterExpression> parms = new List<ParameterExpression>();
            List<Expression> blockSteps = new List<Expression>();
            List<Expression> methodArgs = new List<Expression>();

            instance = CheckConvertToBlockParameter(instance, parms, blockSteps);
            foreach (var arg in args)
            {
                // Temporaries are added in order, instance first and then arguments left to right.
                // Example: instance p and args (x, y + 1), with p, x and y parameters, gives Block
                // { t = y + 1; p.M(x, t) }.
                methodArgs.Add(CheckConvertToBlockParameter(arg, parms, blockSteps));
            }
            blockSteps.Add(Expression.Call(instance, methodInfo, methodArgs));

            return Expression.Block(parms, blockSteps);
        }

        // |\ Standard method handling
        public static Expression CallWithBlockCheck(MethodInfo methodInfo, params Expression[] args)
        {
            // Static form of the same pattern: only the arguments can be moved into variables.
            if (args.AreAllVariablesOrConstants())
                return Expression.Call(methodInfo, args);

            List<ParameterExpression> parms = new List<ParameterExpression>();
            List<Expression> blockSteps = new List<Expression>();
            List<Expression> methodArgs = new List<Expression>();

            foreach (var arg in args)
            {
                methodArgs.Add(CheckConvertToBlockParameter(arg, parms, blockSteps));
            }
            blockSteps.Add(Expression.Call(methodInfo, methodArgs));

            return Expression.Block(parms, blockSteps);
        }

        // |\ Property handling
        public static Expression PropertyWithBlockCheck(Expression instance, string propertyName)
        {
            if (instance.IsVariableOrConstant())
                return Expression.Property(instance, propertyName);

            var parms = new List<ParameterExpression>();
            var blockSteps = new List<Expression>();

            instance = CheckConvertToBlockParameter(instance, parms, blockSteps);
            blockSteps.Add(Expression.Property(instance, propertyName));

            return Expression.Block(parms, blockSteps);
        }
        public static Expression PropertyWithBlockCheck(Expression instance, PropertyInfo propertyInfo)
        {
            if (instance.IsVariableOrConstant())
                return Expression.Property(instance, propertyInfo);

            var parms = new List<ParameterExpression>();
            var blockSteps = new List<Expression>();

            instance = CheckConvertToBlockParameter(instance, parms, blockSteps);
            blockSteps.Add(Expression.Property(instance, propertyInfo));

            return Expression.Block(parms, blockSteps);
        }

        // |\ Property Or Field handling
        public static Expression PropertyOrFieldWithBlockCheck(Expression instance, string propertyName)
        {
            if (instance.IsVariableOrConstant())
                return Expression.PropertyOrField(instance, propertyName);

            var parms = new List<ParameterExpression>();
            var blockSteps = new List<Expression>();

            instance = CheckConvertToBlockParameter(instance, parms, blockSteps);
            blockSteps.Add(Expression.PropertyOrField(instance, propertyName));

            return Expression.Block(parms, blockSteps);
        }

        // |\ Property handling
        public static Expression PropertyWithBlockCheck(Expression instance, PropertyInfo indexer, Expression[] args)
        {
            // Indexer access: the instance and each complex index argument are assigned to
            // variables in order, as for instance calls.
            if (instance.IsVariableOrConstant() && args.AreAllVariablesOrConstants())
                return Expression.Property(instance, indexer, args);

            var parms = new List<ParameterExpression>();
            var blockSteps = new List<Expression>();
            var propArgs = new List<Expression>();

            instance = CheckConvertToBlockParameter(instance, parms, blockSteps);

            foreach (var arg in args)
            {
                propArgs.Add(CheckConvertToBlockParameter(arg, parms, blockSteps));
            }
            blockSteps.Add(Expression.Property(instance, indexer, propArgs));

            return Expression.Block(parms, blockSteps);
        }


        // |\ Helpers
        private static Expression CheckConvertToBlockParameter(Expression sourceExpression, List<ParameterExpression> parmList, List<Expression> blockStepList)
        {
            // Only complex expressions get a temporary; parameters and constants come back
            // unchanged and add nothing to the block.
            if (sourceExpression.IsVariableOrConstant()) return sourceExpression;
            return ConvertToBlockParameter(sourceExpression, parmList, blockStepList);
        }
        private static Expression ConvertToBlockParameter(Expression sourceExpression, List<ParameterExpression> parmList, List<Expression> blockStepList)
        {
            // The variable is typed exactly as the source expression, so members resolve on it as
            // they would on the original.
            var tempVariable = Expression.Variable(sourceExpression.Type);
            parmList.Add(tempVariable);
            // The assignment goes onto the shared step list before the caller appends the final
            // access, which keeps it ahead of that access; listing the variable in parmList makes
            // the block declare it.
            blockStepList.Add(Expression.Assign(tempVariable, sourceExpression));
            return tempVariable;
        }



        // |\ Overloads to choose the correct implementation
        internal static Expression Call(this Expression instanceExpr, MethodInfo methodInfo, params Expression[] args)
        {
            // Calls on members of value types go through the block builder; all others use
            // Expression.Call on the original expressions.
            if (methodInfo.DeclaringType.IsValueType)
                return CallWithBlockCheck(instanceExpr, methodInfo, args);

            return Expression.Call(instanceExpr, methodInfo, args);
        }

        // |\ Overloads to choose the correct implementation
        internal static Expression Call(MethodInfo methodInfo, params Expression[] args)
        {
            // The test is on the declaring type even for static methods, so a static struct method
            // with complex arguments is also built as a block.
            if (methodInfo.DeclaringType.IsValueType)
                return CallWithBlockCheck(methodInfo, args);

            return Expression.Call(methodInfo, args);
        }

        // |\ Overloads to choose the correct implementation
        internal static Expression Call(MethodInfo methodInfo, IEnumerable<Expression> args)
        {
            // The sequence is copied to an array only on the value-type path; the other path
            // passes it to Expression.Call as is.
            if (methodInfo.DeclaringType.IsValueType)
                return CallWithBlockCheck(methodInfo, args.ToArray());

            return Expression.Call(methodInfo, args);
        }

        // |\ Overloads to choose the correct implementation
        internal static Expression Call(this Expression instanceExpr, MethodInfo methodInfo, IEnumerable<Expression> args)
        {
            if (methodInfo.DeclaringType.IsValueType)
                return CallWithBlockCheck(instanceExpr, methodInfo, args.ToArray());

            return Expression.Call(instanceExpr, methodInfo, args);
        }

        // |\ Overloads to choose the correct implementation
        internal static Expression Property(this Expression expression, string propertyName)
        {
            // This name-based overload tests the instance expression's own type, since no member
            // has been resolved yet.
            if (expression.Type.IsValueType)
                return PropertyWithBlockCheck(expression, propertyName);

            return Expression.Property(expression, propertyName);
        }

        // |\ Overloads to choose the correct implementation
        internal static Expression Property(this Expression expression, PropertyInfo property)
        {
            if (property.DeclaringType.IsValueType)
                return PropertyWithBlockCheck(expression, property);

            return Expression.Property(expression, property);
        }

        // |\ Overloads to choose the correct implementation
        internal static Expression Field(Expression expression, FieldInfo field)
        {
            // A value-type field goes through PropertyOrFieldWithBlockCheck by name, so the name
            // is resolved again against the instance expression's type instead of using the given
            // FieldInfo.
            if (field.DeclaringType.IsValueType)
                return PropertyOrFieldWithBlockCheck(expression, field.Name);

            return Expression.Field(expression, field);
        }

        // |\ Overloads to choose the correct implementation
        internal static Expression PropertyOrField(this Expression expression, string propertyName)
        {
            if (expression.Type.IsValueType)
                return PropertyOrFieldWithBlockCheck(expression, propertyName);

            return Expression.PropertyOrField(expression, propertyName);
        }

        // |\ Overloads to choose the correct implementation
        internal static Expression Property(Expression instance, PropertyInfo indexer, params Expression[] arguments)
        {
            if (indexer.DeclaringType.IsValueType)
                return PropertyWithBlockCheck(instance, indexer, arguments);

            return Expression.Property(instance, indexer, arguments);
        }
    }
}
