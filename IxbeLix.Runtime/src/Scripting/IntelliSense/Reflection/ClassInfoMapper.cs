/*
 * Fills a caller-supplied RSObjectInfo with property and method descriptions taken from one of two
 * repository sources. The source is either an EntityDef, read through its fields, or an
 * AssemblyDef ClassInfo, read through its included properties, fields and methods. A member whose
 * source marks it as a collection is typed as IList, and its member entity is looked up by name.
 * For properties and entity fields, a found member entity is mapped recursively by a fresh mapper.
 * A set shared down the recursion ensures each member entity is entered at most once, which stops
 * cycles between entities. Otherwise types come from the TypeResolver when one is given, else from
 * Type.GetType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IxbeLix.Runtime.Scripting.Reflection;
using RuleRepository = IxbeLix.Repository;

namespace IxbeLix.Runtime.Scripting.IntelliSense.Reflection
{
    internal class ClassInfoMapper
    {
        /// <summary>
        /// Target that Map writes into; it is supplied and kept by the caller.
        /// </summary>
        private readonly RSObjectInfo _objectInfo;
        /// <summary>
        /// Expected to be an EntityDef or a ClassInfo; any other object leaves the target
        /// untouched.
        /// </summary>
        private readonly object sourceInfo;
        /// <summary>
        /// May be null. Then no entity lookups or recursion happen, and entity fields that are not
        /// collections get a null type.
        /// </summary>
        private readonly TypeResolver _typeResolver;

        public ClassInfoMapper(RSObjectInfo objectInfo, object classInfo, TypeResolver typeResolver)
        {
            _objectInfo = objectInfo;
            sourceInfo = classInfo;
            _typeResolver = typeResolver;
        }

        public void Map()
        {
            // A fresh set per Map call, passed down the recursion. Example: entity A holds a
            // collection of B, and B holds a collection of A. Mapping A adds and maps B, B adds
            // and maps A, and that inner A finds B already in the set and stops.
            var checkList = new HashSet<object>();

            MapImpl(checkList);
        }

        private void MapImpl(HashSet<object> checkList)
        {
            var props = new List<RSPropertyInfo>();
            var entityInfo = sourceInfo as RuleRepository.EntityDef;
            if (!ReferenceEquals(entityInfo, null))
            {
                foreach (RuleRepository.FieldDef field in entityInfo.Fields)
                {
                    Type propType = null;
                    object collectionMemberType = null;
                    RSPropertyInfo prop;
                    // A field counts as a collection only when it also has a name.
                    if (!string.IsNullOrEmpty(field.Name) && 
                        field.IsCollection)
                    {
                        propType = typeof(System.Collections.IList);
                        if (_typeResolver != null)
                        {
                            // The member entity is looked up by the field's data type entity name.
                            collectionMemberType = _typeResolver.GetEntityInfo(field.DataTypeEntityName);
                            // Entities already in the set are skipped, so each member entity is
                            // mapped at most once per Map call.
                            if (collectionMemberType != null && false == checkList.Contains(collectionMemberType))
                            {
                                checkList.Add(collectionMemberType);
                                // The nested mapper writes into its own fresh RSObjectInfo and
                                // shares the same set.
                                var mapper = new ClassInfoMapper(new RSObjectInfo(), collectionMemberType, _typeResolver);
                                mapper.MapImpl(checkList);
                            }
                        }
                    }
                    else if (_typeResolver != null)
                    {
                        // The repository data type is first converted to a CLR type. The resolver
                        // then returns the type bound under that type's assembly full name and
                        // type full name.
                        Type type = Utilities.FunctionHelper.ConvertReposToType(field.DataType);
                        propType = _typeResolver.GetBoundAssemblyType(type.GetTypeInfo().Assembly.FullName, type.FullName);
                    }
                    // Every field yields exactly one entry, whatever branch was taken.
                    prop = new RSPropertyInfo
                    {
                        Name = field.Name,
                        PropertyType = propType,
                        CollectionMemberType = collectionMemberType
                    };
                    props.Add(prop);
                }
                // The collected entries are handed to the target in a single call after the loop.
                _objectInfo.SetProperties(props.ToArray());
            }
            else
            {
                var classInfo = sourceInfo as RuleRepository.EndPoints.AssemblyDef.ClassInfo;
                if (classInfo != null)
                {
                    foreach (var property in classInfo.Properties)
                    {
                        // Entries not flagged Include are skipped entirely.
                        if (property.Include)
                        {
                            Type propType = null;
                            RuleRepository.EntityDef collectionMemberType = null;
                            // A non-empty CollectionMemberTypeName makes the property a
                            // collection, whatever its FullTypeName says.
                            if (!string.IsNullOrEmpty(property.CollectionMemberTypeName))
                            {
                                propType = typeof(System.Collections.IList);
                                if (_typeResolver != null)
                                {
                                    collectionMemberType = _typeResolver.GetEntityInfo(property.CollectionMemberTypeName);
                                    if (false == ReferenceEquals(collectionMemberType, null) && 
                                        (false == checkList.Contains(collectionMemberType)))
                                    {
                                        checkList.Add(collectionMemberType);
                                        var mapper = new ClassInfoMapper(new RSObjectInfo(), collectionMemberType, _typeResolver);
                                        mapper.MapImpl(checkList);
                                    }
                                }
                            }
                            else if (_typeResolver != null)
                            {
                                propType = _typeResolver.GetBoundAssemblyType(property.AssemblyName, property.FullTypeName);
                            }
                            else
                            {
                                // Without a resolver, Type.GetType returns null for names it
                                // cannot find, so the property type may be null.
                                propType = Type.GetType(property.FullTypeName);
                            }
                            var prop = new RSPropertyInfo
                            {
                                Name = property.Name,
                                PropertyType = propType,
                                CollectionMemberType = collectionMemberType
                            };
                            props.Add(prop);
                        }
                    }
                    // Fields use ResolveType, which follows the same type rules as properties but
                    // never recurses into the member entity.
                    foreach (var field in classInfo.Fields)
                    {
                        if (field.Include)
                        {
                            RuleRepository.EntityDef collectionMemberType;
                            var propType = ResolveType(field, out collectionMemberType);
                            var prop = new RSPropertyInfo
                            {
                                Name = field.Name,
                                PropertyType = propType,
                                CollectionMemberType = collectionMemberType
                            };
                            props.Add(prop);
                        }
                    }
                    // Properties and fields end up in one property list, properties first, in
                    // source order.
                    _objectInfo.SetProperties(props.ToArray());

                    var methods = new List<RSMethodInfo>();
                    foreach (var method in classInfo.Methods)
                    {
                        RuleRepository.EntityDef collectionMemberType;
                        var returnType = ResolveType(method, out collectionMemberType);
                        var methodInfo = new RSMethodInfo
                        {
                            Name = method.Name,
                            ReturnType = returnType
                        };
                        methods.Add(methodInfo);

                        var arguments = new List<RSArgumentInfo>();
                        foreach (var parameter in method.Parameters)
                        {
                            // Parameter types are resolved only by Type.GetType, not through the
                            // resolver, so unresolvable names give null.
                            arguments.Add(new RSArgumentInfo
                            {
                                Name = parameter.Name,
                                ReflectedType = Type.GetType(parameter.FullTypeName)
                            });
                        }
                        methodInfo.SetArguments(arguments.ToArray());
                    }
                    _objectInfo.SetMethods(methods.ToArray());
                }
            }
        }

        /// <summary>
        /// Three-way choice. A collection gets IList plus an entity lookup when a resolver exists.
        /// Otherwise the resolver binds the type by assembly and full name, and without a resolver
        /// Type.GetType is used.
        /// </summary>
        private Type ResolveType(RuleRepository.EndPoints.AssemblyDef.ClassFieldInfo field, out RuleRepository.EntityDef collectionMemberType)
        {
            Type fieldType = null;
            collectionMemberType = null;
            if (!string.IsNullOrEmpty(field.CollectionMemberTypeName))
            {
                fieldType = typeof(System.Collections.IList);
                if (_typeResolver != null)
                {
                    collectionMemberType = _typeResolver.GetEntityInfo(field.CollectionMemberTypeName);
                }
            }
            else if (_typeResolver != null)
            {
                fieldType = _typeResolver.GetBoundAssemblyType(field.AssemblyName, field.FullTypeName);
            }
            else
            {
                fieldType = Type.GetType(field.FullTypeName);
            }
            return fieldType;
        }

        /// <summary>
        /// Same three-way choice as the field overload, applied to a method's return type.
        /// </summary>
        private Type ResolveType(RuleRepository.EndPoints.AssemblyDef.ClassMethodInfo method, out RuleRepository.EntityDef collectionMemberType)
        {
            collectionMemberType = null;
            Type methodType;
            if (!string.IsNullOrEmpty(method.CollectionMemberTypeName))
            {
                methodType = typeof(System.Collections.IList);
                if (_typeResolver != null)
                {
                    collectionMemberType = _typeResolver.GetEntityInfo(method.CollectionMemberTypeName);
                }
            }
            else if (_typeResolver != null)
            {
                methodType = _typeResolver.GetBoundAssemblyType(method.AssemblyName, method.FullTypeName);
            }
            else
            {
                methodType = Type.GetType(method.FullTypeName);
            }
            return methodType;
        }
    }
}
