/*
 * Data type contract: a name, a ValueClass and a boolean test for each type family. It also has
 * three try-getters that map the type to an XSD type, a protocol buffer scalar type or a runtime
 * state data type. Each returns a bool and hands its result through an out parameter, which every
 * implementation must assign even when it returns false.
 */
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Common.Xml.Schema;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.State.Serialization;

namespace IxbeLix.Repository.Infos
{
    internal interface IDataTypeInfo : IInfo
    {
        string Name { get; }
        ValueClass ValueClass { get; }
        bool IsBoolean { get; }
        bool IsDecimal { get; }
        bool IsInteger { get; }
        bool IsDate { get; }
        bool IsDateTime { get; }
        bool IsString { get; }
        bool IsPrimitive { get; }
        bool IsContainer { get; }
        bool IsCollection { get; }
        bool IsXmlDocument { get; }
        bool IsUnknownDataType { get; }
        bool IsEntity { get; }
        bool IsEntityCollection { get; }
        bool IsComplex { get; }
        bool IsComplexCollection { get; }
        IRuleApplicationInfo RuleApplicationInfo { get; }
        bool TryGetXsdDataType(out XsdDataType xsdDataType);
        bool TryGetScalerValueType(out IxbeLix.Repository.Utilities.ProtocolBuffers.ScalarValueType xsdDataType);
        bool TryGetIxbeLixDataType(out IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState.IxbeLixDataType xsdDataType);
    }
}
