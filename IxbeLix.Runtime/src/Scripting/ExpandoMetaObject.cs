/*
 * Dynamic binders for script expressions that cover binary operations, indexing and member reads.
 * Each binder first lets BindingUtils defer binding when it asks to. It then either builds an
 * expression that throws when run, or wraps the target in InteropMetaObject and hands it to normal
 * binding. Every result passes through EnsureObjectResult, and the restrictions attached to each
 * result decide when the built rule may be reused.
 */
using System;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Exceptions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Shared;

namespace IxbeLix.Runtime.Scripting;

/// <summary>
/// Binary operators get no rules of their own here: the wrapped target binds the operation against
/// arg.
/// </summary>
internal class ScriptBinaryOperationBinder : BinaryOperationBinder
{
    public ScriptBinaryOperationBinder(ExpressionType operation) : base(operation) { }

    public override DynamicMetaObject FallbackBinaryOperation(DynamicMetaObject target, DynamicMetaObject arg, DynamicMetaObject errorSuggestion)
    {
        var deferred = BindingUtils.DeferIfNecessary(Defer, target, arg);
        if (deferred != null)
            return deferred;

        var result = TypeHelpers.CreateMetaObject(target, mo => new InteropMetaObject(mo.Expression, mo.Value))
            .BindBinaryOperation(this, arg);
        return BindingUtils.EnsureObjectResult(result);
    }
}

internal class ScriptGetIndexBinder : GetIndexBinder
{
    public ScriptGetIndexBinder() : base(new CallInfo(0))
    {
    }

    public override DynamicMetaObject FallbackGetIndex(DynamicMetaObject target, DynamicMetaObject[] indexes,
        DynamicMetaObject errorSuggestion)
    {
        var deferred = BindingUtils.DeferIfNecessary(Defer, target, indexes);
        if (deferred != null)
            return deferred;

        // A null target or first index yields code that throws NullReferenceException when run.
        // The rule is restricted to both operands' existing restrictions and types.
        if (TypeHelpers.IsNullValue(target) || TypeHelpers.IsNullValue(indexes[0]))
            return new DynamicMetaObject(
                BindingUtils.EnsureObjectResult(
                    Expression.Throw(Expression.New(typeof(NullReferenceException)))),
                target.Restrictions.Merge(BindingUtils.GetTypeRestriction(target))
                    .Merge(indexes[0].Restrictions).Merge(BindingUtils.GetTypeRestriction(indexes[0]))
            );

        var restrictions = BindingUtils.GetTypeRestriction(target);
        restrictions = restrictions.Merge(BindingUtils.GetTypeRestriction(indexes[0]));

        DynamicMetaObject result;
        // Only indexes[0] is used. The first choice is a public method named
        // ReflectedNames.GetIndexer, picked by best match against the index type, with the index
        // cast to that method's first parameter type.
        if (TypeHelpers.HasGetIndexer(target.LimitType, indexes[0].LimitType))
        {
            var methodInfo = TypeUtils.SelectBestMethodMatch(new Type[] {indexes[0].LimitType},
                target.LimitType.GetMethods()
                    .Where(m => m.IsPublic && m.Name == ReflectedNames.GetIndexer)
                    .ToArray());
            result = new DynamicMetaObject(ExpressionFactory.Call(BindingUtils.GetLimitExpression(target), methodInfo,
                new Expression[]
                {
                    indexes[0].Expression.EnsureCastTo(methodInfo.GetParameters()[0].ParameterType)
                }), restrictions);
        }
        else if (TypeHelpers.IsEngineEnumerable(target.LimitType) && TypeUtils.IsNumeric(indexes[0].LimitType))
        {
            // The second choice reads engine enumerables by position through EnumerableElementAt
            // when the index is numeric.
            result = new DynamicMetaObject(
                UdfFunctionExpressions.EnumerableElementAt<object>(MetaHelpers.ToEngineEnumerable(target.Expression),
                    indexes[0].Expression), restrictions);
        }
        else
        {
            // Otherwise the exception is created during binding and embedded as a constant, so
            // every run of this rule throws that same instance.
            return new DynamicMetaObject(
                BindingUtils.EnsureObjectResult(
                    Expression.Throw(Expression.Constant(new NotSupportedException(
                        RuntimeErrorMessageFactory.CannotFindGetIndexerForReferencedObject().ErrorMessage)))),
                restrictions);
        }

        return BindingUtils.EnsureObjectResult(result);
    }
}

internal class ScriptGetMemberBinder : GetMemberBinder
{
    public ScriptGetMemberBinder(string memberName) : base(memberName, false)
    {
    }

    public override DynamicMetaObject FallbackGetMember(DynamicMetaObject target, DynamicMetaObject errorSuggestion)
    {
        var deferred = BindingUtils.DeferIfNecessary(Defer, target);
        if (deferred != null)
            return deferred;

        if (TypeHelpers.IsNullValue(target))
        {
            return new DynamicMetaObject(
                BindingUtils.EnsureObjectResult(
                    Expression.Throw(Expression.New(typeof(NullReferenceException)))),
                target.Restrictions.Merge(BindingUtils.GetTypeRestriction(target))
            );
        }

        // Types whose namespace begins with "IxbeLix" (ordinal, case-sensitive) may be read only
        // through properties listed by GetAllowedMembersForUdfs. A field or method of that name,
        // or no match at all, produces code that throws MemberIsNotACallableProperty.
        if (target.LimitType.Namespace?.StartsWith("IxbeLix", StringComparison.Ordinal) == true)
        {
            var isProperty = IxbeLix.Shared.TypeUtils.GetAllowedMembersForUdfs(target.LimitType)
                .Where(mi => mi.Name == Name && mi.MemberType == MemberTypes.Property).Any();

            if (!isProperty)
            {
                var restrictionsAll = target.Restrictions.Merge(BindingUtils.GetTypeRestriction(target));
                return new DynamicMetaObject(
                    BindingUtils.EnsureObjectResult(
                        Expression.Throw(
                            Expression.Constant(EngineExceptionFactory.MemberIsNotACallableProperty(Name)))),
                    restrictionsAll
                );
            }
        }

        // All other targets, and allowed properties, go to regular member binding on the wrapped
        // target.
        return BindingUtils.EnsureObjectResult(TypeHelpers.CreateMetaObject(target, mo =>
                new InteropMetaObject(mo.Expression, mo.Value))
            .BindGetMember(this));
    }
}
