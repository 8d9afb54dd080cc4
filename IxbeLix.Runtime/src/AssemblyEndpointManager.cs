using System;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime
{
    internal sealed class AssemblyEndpointManager: IDynamicMetaObjectProvider
    {
        private readonly IRuleApplicationInfo _ruleAppInfo;

        public AssemblyEndpointManager(IRuleApplicationInfo ruleAppInfo)
        {
            _ruleAppInfo = ruleAppInfo;
        }

        public IExternalClassInfo GetClassInfo(string endpointName)
        {
            // The alias match ignores case. SingleOrDefault throws if two classes have aliases
            // that differ only by case.
            var classInfo = _ruleAppInfo.InfoDataProvider.GetInfos<IExternalClassInfo>().SingleOrDefault(i => i.Alias.ToLowerInvariant() == endpointName.ToLowerInvariant());
            if (classInfo == null)
                throw IntegrationExceptionFactory.CannotFindExternalAssemblyEndpoint(endpointName);

            return classInfo;
        }

        public Type GetTypeForEndpoint(string endpointName)
        {
            var classInfo = GetClassInfo(endpointName);
            // This builds an assembly-qualified name, for example "Ns.Tax, TaxLib". A null result
            // is handled by BindGetMember.
            return TypeUtils.GetType(string.Format("{0}, {1}", classInfo.FullName, classInfo.ExternalAssemblyInfo.AssemblyName));
        }

        public Dictionary<string, string> GetMethodMapForEndpoint(string endpointName)
        {
            var classInfo = _ruleAppInfo.InfoDataProvider.GetInfos<IExternalClassInfo>().SingleOrDefault(i => i.Alias.ToLowerInvariant() == endpointName.ToLowerInvariant());
            if (classInfo == null)
                throw IntegrationExceptionFactory.CannotFindExternalAssemblyEndpoint(endpointName);

            // Distinct removes repeated (alias, name) pairs, such as overloads that share an
            // alias. If one lowercased alias maps to two different names, ToDictionary throws.
            return classInfo.Methods
                .Select(method => Tuple.Create(method.MethodAlias.ToLowerInvariant(), method.Name))
                .Distinct()
                .ToDictionary(tuple => tuple.Item1, tuple => tuple.Item2);
        }

        public DynamicMetaObject GetMetaObject(Expression parameter)
        {
            return new AssemblyEndpointManagerMetaObject(this, parameter);
        }

        #region Nested types

        private class AssemblyEndpointManagerMetaObject : DynamicMetaObject
        {
            public AssemblyEndpointManagerMetaObject(AssemblyEndpointManager mgr, Expression expr)
                : base(expr, BindingUtils.GetTypeRestriction(expr, typeof(AssemblyEndpointManager), mgr), mgr)
            {
            }

            public override DynamicMetaObject BindGetMember(GetMemberBinder binder)
            {
                var endpoint = (AssemblyEndpointManager)Value;

                // A null type means the class or its assembly could not be resolved. The class
                // info is fetched again only to name both in the exception.
                var type = endpoint.GetTypeForEndpoint(binder.Name);
                if (type == null)
                {
                    var classInfo = endpoint.GetClassInfo(binder.Name);
                    throw IntegrationExceptionFactory.CannotFindExternalAssemblyForType(classInfo.ExternalAssemblyInfo.AssemblyName, classInfo.FullName);
                }
                // The endpoint is embedded as a constant, so a cached binding keeps using the type
                // and method map resolved here.
                var assemblyEndpoint = new AssemblyEndpoint(type, endpoint.GetMethodMapForEndpoint(binder.Name));

                return new DynamicMetaObject(Expression.Constant(assemblyEndpoint), this.Restrictions);
            }
        }
        #endregion
    }
}
