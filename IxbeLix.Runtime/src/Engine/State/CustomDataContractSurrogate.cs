/*
 * Surrogate for DataContractSerializer whose only effect is on the contract type: a generic
 * IList<T> is mapped to List<T>. Every other hook returns its input unchanged or returns null, so
 * the objects being serialized are never swapped for others.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace IxbeLix.Runtime.Engine.State
{
    public class CustomDataContractSurrogate : IDataContractSurrogate
    {
        public Type GetDataContractType(Type targetType)
        {
            // An interface cannot be serialized, so a generic IList<T> is replaced
            // by the concrete List<T> with the same type argument.
            if (targetType.IsGenericType)
            {
                if (targetType.GetGenericTypeDefinition() == typeof(IList<>))
                {
                    // For example, IList<int> becomes List<int>; Single works because IList<> has
                    // exactly one type argument.
                    return typeof(List<>).MakeGenericType(targetType.GetGenericArguments().Single());
                }
            }

            // Every other type is returned as is, including non-generic IList and other generic
            // interfaces.
            return targetType;
        }

        /// <summary>
        /// The object is returned unchanged when serializing, and the same happens in
        /// GetDeserializedObject below.
        /// </summary>
        public object GetObjectToSerialize(object obj, Type targetType)
        {
            return obj;
        }

        public object GetDeserializedObject(object obj, Type targetType)
        {
            return obj;
        }

        public object GetCustomDataToExport(MemberInfo memberInfo, Type dataContractType)
        {
            return null;
        }

        public object GetCustomDataToExport(Type clrType, Type dataContractType)
        {
            return null;
        }

        public void GetKnownCustomDataTypes(Collection<Type> customDataTypes)
        {
            return;
        }

        public Type GetReferencedTypeOnImport(string typeName, string typeNamespace, object customData)
        {
            // Returning null means no referenced type is supplied on import.
            return null;
        }

        public CodeTypeDeclaration ProcessImportedType(CodeTypeDeclaration typeDeclaration, CodeCompileUnit compileUnit)
        {
            return typeDeclaration;
        }

        public void GetKnownCustomDataTypes(System.Collections.ObjectModel.Collection<Type> customDataTypes)
        {
            return;
        }
    }
}
