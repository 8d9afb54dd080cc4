using System;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime
{
    internal sealed class AssemblyEndpoint: IDynamicMetaObjectProvider
    {
        public AssemblyEndpoint(Type targetType, Dictionary<string, string> methodMap)
        {
            TargetType = targetType;
            MethodMap = methodMap;
        }

        public Type TargetType { get; private set; }
        public Dictionary<string, string> MethodMap { get; private set; }

        public DynamicMetaObject GetMetaObject(Expression parameter)
        {
            return new AssemblyEndpointMetaObject(this, parameter);
        }

        #region Nested types

        private sealed class AssemblyEndpointMetaObject: DynamicMetaObject
        {
            /// <summary>
            /// The instance restriction means a cached binding is reused only for this exact
            /// endpoint object.
            /// </summary>
            public AssemblyEndpointMetaObject(AssemblyEndpoint endpoint, Expression expr)
                : base(expr, BindingRestrictions.GetInstanceRestriction(expr, endpoint), endpoint)
            {
            }

            public override DynamicMetaObject BindInvokeMember(InvokeMemberBinder binder, DynamicMetaObject[] args)
            {
                var endpoint = (AssemblyEndpoint)Value;

                // MethodMap keys are lowercase aliases, so the rule's name is lowercased for the
                // lookup and then swapped for the mapped CLR method name.
                var callName = binder.Name.ToLowerInvariant();
                if (!endpoint.MethodMap.ContainsKey(callName))
                    throw IntegrationExceptionFactory.NotACallableEndpointMethod(binder.Name);

                callName = endpoint.MethodMap[callName];

                // The overload is chosen from the arguments' runtime types. This is why each
                // argument's type is added to the restrictions below.
                var argTypes = args.Select(arg => arg.LimitType).ToArray();
                var candidateMethods = TypeUtils.GetPublicStaticMethods(endpoint.TargetType, callName).ToArray();
                var overload = TypeUtils.SelectBestMethodMatch(argTypes, candidateMethods);
                if (overload == null)
                    throw IntegrationExceptionFactory.NotACallableEndpointMethod(binder.Name);

                var parms = overload.GetParameters();
                if (parms.Any(parm => parm.IsOut))
                    throw IntegrationExceptionFactory.OutArgsNotSupportedForCLRMethodsInUdfs();

                // Parameters are indexed by argument position, so the chosen overload's parameters
                // must line up one to one with args.
                var argExprs = args.Select((arg, i) => BindingUtils.GetLimitExpression(arg).EnsureCastTo(parms[i].ParameterType));
                var methodCall = BindingUtils.EnsureObjectResult(ExpressionFactory.Call(overload, argExprs));

                // Without the per-argument type checks, a cached call would reuse this overload
                // for arguments of other types.
                var restrictions = Restrictions.Merge(BindingRestrictions.Combine(args.ToList()));
                restrictions = args.Aggregate(restrictions, (accumulated, arg) => accumulated.Merge(BindingUtils.GetTypeRestriction(arg)));
                return new DynamicMetaObject(methodCall, restrictions);
            }
        }

        #endregion
    }
}
