/*
 * A dynamic binder that builds code copying an external object's members into an engine state
 * container by position. Bind first gives BindingUtils a chance to defer. It then takes the
 * container's non-system fields and counts the external object's members, from a ValueAccessor's
 * Count or from its public properties and fields. It throws if there are more members than fields.
 * Each position up to that count gets an OrdinalBasedValueMapping that maps inbound. The
 * restrictions on the result tie the cached rule to the target type, the external type, its null
 * state, a ValueAccessor's count and the container's info id.
 */
using System;
using System.Linq.Expressions;
using System.Dynamic;
using System.Reflection;
using FieldInfo = System.Reflection.FieldInfo;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Repository.Infos;
using System.Linq;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison;
using System.Collections.Generic;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
    internal class MapFromObjectBinder : DynamicMetaObjectBinder
    {
        public override Type ReturnType
        {
            get { return typeof (void); }
        }

        public override DynamicMetaObject Bind(DynamicMetaObject target, DynamicMetaObject[] args)
        {
            // A non-null result from DeferIfNecessary is returned as it is, and no mapping code is
            // built.
            var deferred = BindingUtils.DeferIfNecessary(Defer, target, args);
            if (deferred != null)
                return deferred;

            var container = (StateContainer)target.Value;
            var externalObjectArg = args[0];
            // System fields are left out, so position i of the external object maps to the i-th
            // user field.
            var internalFields = container.ContainerInfo.Fields.Where(f => !f.IsSystemField).ToArray();
            var targetFieldCount = 0;
            var targetMemberCount = 0;

            if (externalObjectArg.Value != null)
            {
                if (typeof(ValueAccessor).IsAssignableFrom(externalObjectArg.LimitType))
                {
                    targetFieldCount = ((ValueAccessor) externalObjectArg.Value).Count;
                }
                else
                {
                    // Type.GetMembers with no flags returns public members, and only properties
                    // and fields are counted.
                    targetFieldCount = externalObjectArg.LimitType.GetMembers().Count(m => m is PropertyInfo || m is FieldInfo);
                }
                // special case for XPathValueAccessor Index base-1 API that makes mapping ambiguous
                targetMemberCount = externalObjectArg.LimitType == typeof(XPathValueAccessor)
                    ? targetFieldCount - 1
                    : targetFieldCount;

                // Example: an XPathValueAccessor with Count 4 gives 3 members to map. With only 2
                // user fields this throws, reporting 4 and 2.
                if (targetMemberCount > internalFields.Length)
                {
                    throw EngineExceptionFactory.UnableToMapResultsByIndex(
                        targetFieldCount.ToString(), internalFields.Length.ToString());
                }
            }

            // args[0] is the external object, and the remaining arguments rebuild the compile
            // context used by the inbound mappings.
            var compileContext = DynamicCompileContext.MakeCompileContext(args.Skip(1).ToArray());
            var expressions = new List<Expression>();

            // A null external object leaves the count at 0, so no mapping expressions are built.
            for (var i = 0; i < targetMemberCount; i++)
            {
                var field = internalFields[i];
                // The first non-primitive field drops all mappings built so far. The body becomes
                // a single run-time throw naming the field and its 1-based position.
                if (!field.DataType.IsPrimitive)
                {
                    expressions.Clear();
                    expressions.Add(Expression.Throw(EngineException.ToExpression(compileContext,
                            RuntimeErrorMessageFactory.OrdinalBasedMappingNotSupported(field.Name, (i + 1).ToString()))));
                    break;
                }
                var mapping = new OrdinalBasedValueMapping(i, field);

                expressions.Add(mapping.MapInbound(BindingUtils.GetLimitExpression(externalObjectArg), compileContext, true));
            }

            var bodyExpr = expressions.Count > 0 ? (Expression)Expression.Block(expressions) : Expression.Empty();
            var restrictions = BindingUtils.GetTypeRestriction(target);
            if (externalObjectArg.Value != null)
            {
                restrictions = restrictions.Merge(BindingUtils.GetTypeRestriction(externalObjectArg));

                // For a ValueAccessor the cached rule stays valid only while its Count equals the
                // count seen here. Any other external object passes this test as true.
                restrictions = restrictions.Merge(
                    BindingRestrictions.GetExpressionRestriction(Expression.Condition(
                        Expression.TypeIs(externalObjectArg.Expression, typeof (ValueAccessor)),
                        new EqualToExpression(ValueAccessor.Expressions.Count(BindingUtils.GetLimitExpression(externalObjectArg)),
                            Expression.Constant(targetFieldCount)), Function.TrueExpression)));
            }
            else
            {
                // A null external object is bound with a null instance restriction, so a later
                // non-null object triggers a new bind.
                restrictions = restrictions.Merge(BindingRestrictions.GetInstanceRestriction(externalObjectArg.Expression, null));
            }


            // restriction based on data type
            restrictions = restrictions.Merge(
                BindingRestrictions.GetExpressionRestriction(
                    new EqualToExpression(StateContainer.Expressions.ContainerInfoInfoId(
                        StateContainer.Expressions.ContainerInfo(BindingUtils.GetLimitExpression(target))),
                        Expression.Constant(container.ContainerInfo.InfoId))));

            // The info-id restriction reuses this rule, built from one container's field list,
            // only for containers with the same container info id.
            return new DynamicMetaObject(bodyExpr, restrictions);
        }
    }
}
