/*
 * Builds LINQ expression trees that copy values between engine values, produced by the mapping
 * info's internal value expression, and external .NET objects. Members are matched by name, or by
 * position through the base class when an index is set. MapToObject creates a new instance of the
 * target type and fills it in one of two ways: through a dynamic binder call when auto mapping is
 * on, or with one child mapping per entry in ChildMappings, which recurses for nested collections
 * and containers. MapFromObject runs the inbound direction the same two ways. External members are
 * reached as a typed property or field, through the ValueAccessor string indexer, or, when the
 * static type is object, at run time through DynamicGetValue and DynamicSetValue.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using FieldInfo = System.Reflection.FieldInfo;
using Expression = System.Linq.Expressions.Expression;
using IxbeLix.Repository;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Repository.Infos;
using System.Collections;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
    internal sealed class InfoBasedValueMapping : OrdinalBasedValueMapping
    {
        public InfoBasedValueMapping(IValueMappingInfo info)
            : base(info)
        {
        }

        /// <summary>
        /// _index comes from the base class. A value of zero or more selects position-based
        /// mapping, and a negative value selects name-based mapping through ExternalValueName.
        /// </summary>
        private bool UseOrdinalMapping
        {
            get { return _index >= 0; }
        }

        protected override IContainerInfo GetMemberDataType()
        {
            // Both casts assume the result type is a collection whose members are containers; any
            // other result type throws InvalidCastException here.
            return (IContainerInfo)((ICollectionInfo)MappingInfo.InternalValueEval.ResultDataType).MemberDataType;
        }

        public override bool IsCollection()
        {
            return MappingInfo.InternalValueEval.ResultDataType is ICollectionInfo;
        }

        public override bool IsPrimitiveCollection()
        {
            // IsCollection is checked first, so the cast to ICollectionInfo only runs when it is
            // known to succeed.
            return IsCollection() &&
                   ((ICollectionInfo)MappingInfo.InternalValueEval.ResultDataType).MapsToPrimitiveCollection;

        }

        public override bool IsContainer()
        {
            return MappingInfo.InternalValueEval.ResultDataType.IsContainer;
        }

        public override bool IsPrimitive()
        {
            return MappingInfo.InternalValueEval.ResultDataType.IsPrimitive;
        }

        public override bool IsNull()
        {
            return MappingInfo.InternalValueEval.ResultDataType.ValueClass == ValueClass.Null;
        }

        protected override Expression MapToObject(Expression internalSourceExpr, Type targetType,
            FunctionCompileContext compileContext)
        {
            Expression expression;

            // In auto mapping, the binder receives the new target object, the internal source and
            // the compile context's invocation arguments. Its call returns void, so the block ends
            // with the variable to make the new object the block's value.
            if (MappingInfo.AutoMap)
            {
                var expressions = new List<Expression>();

                var externalTargetExpr = Expression.Variable(targetType, "targetObject");

                expressions.Add(Expression.Assign(externalTargetExpr, Expression.New(targetType)));

                IEnumerable<Expression> invocationArgs = new[] { externalTargetExpr, internalSourceExpr }.Concat(compileContext.ToDynamicInvocationArgs());

                expressions.Add(BindingUtils.MakeDynamicExpression(compileContext, compileContext.DelegateCache.GetMapToObjectBinder(), typeof(void), invocationArgs.ToArray()));
                expressions.Add(externalTargetExpr);

                expression = Expression.Block(new[] { externalTargetExpr }, expressions);
            }
            else
            {
                var expressions = new List<Expression>();

                var externalTargetExpr = Expression.Variable(targetType, "targetObject");

                expressions.Add(Expression.Assign(externalTargetExpr, Expression.New(targetType)));

                // Each child is compiled inside a scope built from the source expression and the
                // current frame id, so the child's internal value expression is compiled against
                // that scope's context.
                foreach (var childMapping in MappingInfo.ChildMappings)
                {
                    var innerMapping = new InfoBasedValueMapping(childMapping);
                    expressions.Add(
                        compileContext.MakeScopeWithNewContext(internalSourceExpr, compileContext.FrameIdExpr,
                            new Func<FunctionCompileContext, Expression>(cc => {
                            var internalValueExpression = innerMapping.GetInternalValueExpression(cc);

                            var externalValueType = innerMapping.GetExternalMemberType(externalTargetExpr.Type);
                            var externalMemberAssignmentFactory = innerMapping.GetExternalMemberAssignmentFactory(externalTargetExpr);

                            // Collection is tested before container. A collection result is
                            // converted with MapToCollection, a container result by a recursive
                            // MapToObject, and a primitive is assigned as it is after the cast.
                            if (innerMapping.IsCollection())
                            {
                                internalValueExpression = innerMapping.MapToCollection(internalValueExpression, externalValueType, cc);
                            }
                            else if (innerMapping.IsContainer())
                            {
                                internalValueExpression = innerMapping.MapToObject(internalValueExpression, externalValueType, cc);
                            }

                            // EnsureCastTo brings the value to the external member's declared type
                            // before the assignment factory stores it.
                            return externalMemberAssignmentFactory(internalValueExpression.EnsureCastTo(externalValueType));
                        })));
                }

                expressions.Add(externalTargetExpr);

                expression = Expression.Block(new[] { externalTargetExpr }, expressions);
            }

            // A null source yields the target type's default value instead of a new, empty object,
            // so a null nested container becomes a null member on the external side.
            return Expression.Condition(
                IxbeLix.Runtime.Engine.Compiler.ExpressionFactory.IsNull(internalSourceExpr),
                new DefaultValueExpression(targetType),
                expression);
        }

        protected override Expression MapFromObject(Expression externalSourceExpr, Expression internalTargetExpr,
            FunctionCompileContext compileContext)
        {
            Expression result;
            // The auto-map scope uses the internal target as its context. The binder gets the
            // target, the external source and the scope's invocation arguments, in that order.
            if (MappingInfo.AutoMap)
            {
                result = compileContext.MakeScopeWithNewContext(internalTargetExpr, compileContext.FrameIdExpr,
                    new Func<FunctionCompileContext, Expression>(cc => {
                    IEnumerable<Expression> invocationArgs = new[] { internalTargetExpr, externalSourceExpr }.Concat(cc.ToDynamicInvocationArgs());
                    return BindingUtils.MakeDynamicExpression(compileContext, compileContext.DelegateCache.GetMapFromObjectBinder(), typeof(void), invocationArgs.ToArray());
                }));
            }
            else
            {
                var expr = new List<Expression>();
                foreach (var childMapping in MappingInfo.ChildMappings)
                {
                    var innerMapping = new InfoBasedValueMapping(childMapping);
                    expr.Add(
                        compileContext.MakeScopeWithNewContext(internalTargetExpr, compileContext.FrameIdExpr,
                            new Func<FunctionCompileContext, Expression>(cc => {
                                var inboundExpr = innerMapping.MapInbound(externalSourceExpr, cc, true);
                                return inboundExpr;
                            })));
                }
                // Expression.Block needs at least one expression, so a mapping with no child
                // mappings compiles to Expression.Empty.
                result = expr.Count > 0 ? Expression.Block(expr) : Expression.Empty();
            }

            return result;
        }

        protected override bool AppendToCollection
        {
            get { return MappingInfo.AppendToExistingCollection; }
        }

        protected override string GetExternalValueDescription()
        {
            return MappingInfo.ExternalValueName;
        }

        protected override Type GetExternalMemberType(Type externalObjectType)
        {
            if (UseOrdinalMapping)
                return base.GetExternalMemberType(externalObjectType);

            var member = TypeUtils.GetMember(externalObjectType, MappingInfo.ExternalValueName);
            // The member is treated as a property when it is a PropertyInfo and as a field
            // otherwise.
            return member is PropertyInfo ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType;
        }

        protected override Func<Expression, Expression> GetExternalMemberAssignmentFactory(Expression externalObjectExpr)
        {
            if (UseOrdinalMapping)
                return base.GetExternalMemberAssignmentFactory(externalObjectExpr);

            // With a static type of object the member cannot be resolved while compiling, so the
            // store is deferred to DynamicSetValue, which looks the name up on the runtime object.
            if (externalObjectExpr.Type == typeof(object))
            {
                return valueExpr => Expressions.SetValue(externalObjectExpr, MappingInfo.ExternalValueName, valueExpr);
            }

            // For a typed object the assignment targets whatever GetExternalMemberValueExpression
            // returns: the ValueAccessor indexer or a property or field access.
            return valueExpr => Expression.Assign(GetExternalMemberValueExpression(externalObjectExpr), valueExpr);
        }

        protected override Expression GetExternalMemberValueExpression(Expression externalObjectExpr)
        {
            if (UseOrdinalMapping)
                return base.GetExternalMemberValueExpression(externalObjectExpr);

            Expression expr;
            if (externalObjectExpr.Type == typeof(object))
            {
                expr = Expressions.GetValue(externalObjectExpr, MappingInfo.ExternalValueName);
            }
            else if (typeof(ValueAccessor).IsAssignableFrom(externalObjectExpr.Type)) // support accessors where object type not known, but based on accessor
            {
                // C# indexers are exposed through reflection as a property named "Item". Selecting
                // the overload with one string parameter gives the by-name indexer.
                var indexerPropertyInfo = typeof(ValueAccessor).GetProperty("Item", new[] { typeof(string) });
                expr = Expression.MakeIndex(externalObjectExpr, indexerPropertyInfo, new[] { Expression.Constant(MappingInfo.ExternalValueName) });
            }
            else
            {
                expr = ExpressionFactory.PropertyOrField(externalObjectExpr, MappingInfo.ExternalValueName);
            }
            return expr;
        }

        protected override string GetInternalValueDescription()
        {
            return MappingInfo.InternalValueEval.FunctionSyntax;
        }

        protected override Expression GetInternalValueExpression(FunctionCompileContext compileContext)
        {
            // In name-based mapping the value comes from compiling the info's internal value
            // expression as a function argument. In ordinal mapping the base class resolves it by
            // index.
            if (!UseOrdinalMapping)
                return ExpressionBuilder.BuildFunctionArgument(compileContext, MappingInfo.InternalValueEval);
            return base.GetInternalValueExpression(compileContext);
        }

        protected override Expression GetInternalValueAssignmentTargetExpression(FunctionCompileContext compileContext)
        {
            // This is the writable counterpart of GetInternalValueExpression, used when inbound
            // mapping stores into the internal value.
            if (!UseOrdinalMapping)
                return ExpressionBuilder.BuildFunctionArgumentAssignmentTarget(compileContext,
                    MappingInfo.InternalValueEval);
            return base.GetInternalValueAssignmentTargetExpression(compileContext);
        }

        /// <summary>
        /// Each call wraps the object in a new ObjectValueAccessor and writes through its string
        /// indexer. Compiled trees call it through Expressions.SetValue.
        /// </summary>
        public static void DynamicSetValue(object obj, string name, object value)
        {
            var accessor = new ObjectValueAccessor(obj);
            accessor[name] = value;
        }

        public static object DynamicGetValue(object obj, string name)
        {
            var accessor = new ObjectValueAccessor(obj);
            return accessor[name];
        }

        private static class Expressions
        {
            /// <summary>
            /// The MethodInfo of each static helper is taken once from a delegate, so each tree
            /// built by SetValue or GetValue only embeds a call to it.
            /// </summary>
            private readonly static MethodInfo _dynamicSetValueMethodInfo = ((Action<object, string, object>)DynamicSetValue).Method;
            private readonly static MethodInfo _dynamicGetValueMethodInfo = ((Func<object, string, object>)DynamicGetValue).Method;

            public static Expression SetValue(Expression obj, string name, Expression value)
            {
                return IxbeLix.Runtime.Engine.Compiler.ExpressionFactory.Call(_dynamicSetValueMethodInfo, new[] { obj, Expression.Constant(name), value });
            }

            public static Expression GetValue(Expression obj, string name)
            {
                return IxbeLix.Runtime.Engine.Compiler.ExpressionFactory.Call(_dynamicGetValueMethodInfo, new[] { obj, Expression.Constant(name) });
            }
        }

    }
}
