/*
 * Data type contract for collections. It exposes the member data type, which is itself an
 * IDataTypeInfo and so can be another collection, and whether the collection maps to a primitive
 * collection.
 */
using IxbeLix.Repository;
using IxbeLix.Common;
using IxbeLix.Repository.Data;
using IxbeLix.Common.Utilities;
using System.Reflection.Emit;
using IxbeLix.Repository.Serialization;
using IxbeLix.Common;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime;
using IxbeLix.Common;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.DecisionTables;
using System.Xml.Schema;

namespace IxbeLix.Repository.Infos
{
    internal interface ICollectionInfo : IDataTypeInfo, IInfo
    {
        IDataTypeInfo MemberDataType { get; }
        bool MapsToPrimitiveCollection { get; }
    }
}
